/*
 * Builds a PDF table of customer transactions and returns it as a Base64 string. The repository
 * first supplies SQL text for the request and then runs it. Each returned row becomes one line of
 * a fifteen-column table whose headings come from localized strings. When the result is not
 * assigned, an empty string comes back instead of a document.
 */
using TalroVia.Helpers;
using TalroVia.Interfaces;


namespace TalroVia.Models.Reports
{
    public class CustomerTransactionsReportExecuter : IReportExecuter
    {
        private readonly IReportsRepository _ReportRepository;
        private readonly OAuthItem _oAuthItem;
        /// <summary>
        /// Both dependencies are set once here and only read afterwards by Execute and GetQuery.
        /// </summary>
        public CustomerTransactionsReportExecuter(IReportsRepository reportRepository, OAuthItem oAuthItem) => (_ReportRepository, _oAuthItem) = (reportRepository, oAuthItem);

        public string Execute(ReportDetailRequest request)
        {
            // The query text comes from the repository and is handed back to the same repository
            // to run.
            var Query = GetQuery(request);

            var queryResult = _ReportRepository.ExecuteCustomSQL(Query);
            
            // When isAssigned does not return true, no PDF is built and Execute falls through to
            // the empty-string return.
            if (queryResult.isAssigned() == true)
            {
                // Fifteen headings, each of width 15. Their order must match the fifteen values
                // added per row below, or values land under the wrong heading.
                var columns = new List<PdfTableColumn>{
                new PdfTableColumn(_oAuthItem.GetLang(1051,TemelsetModule.nmCari), 15),
                new PdfTableColumn(_oAuthItem.GetLang(305,TemelsetModule.nmCari), 15),
                new PdfTableColumn(_oAuthItem.GetLang(365,TemelsetModule.nmCari), 15),
                new PdfTableColumn(_oAuthItem.GetLang(362,TemelsetModule.nmCari), 15),
                new PdfTableColumn(_oAuthItem.GetLang(366,TemelsetModule.nmCari), 15),
                new PdfTableColumn(_oAuthItem.GetLang(364,TemelsetModule.nmCari), 15),
                new PdfTableColumn(_oAuthItem.GetLang(363,TemelsetModule.nmCari), 15),
                new PdfTableColumn(_oAuthItem.GetLang(367,TemelsetModule.nmCari), 15),
                new PdfTableColumn(_oAuthItem.GetLang(368,TemelsetModule.nmCari), 15),
                new PdfTableColumn(_oAuthItem.GetLang(320,TemelsetModule.nmCari), 15),
                new PdfTableColumn(_oAuthItem.GetLang(381,TemelsetModule.nmCari), 15),
                new PdfTableColumn(_oAuthItem.GetLang(396,TemelsetModule.nmCari), 15),
                new PdfTableColumn(_oAuthItem.GetLang(372,TemelsetModule.nmCari), 15),
                new PdfTableColumn(_oAuthItem.GetLang(1052,TemelsetModule.nmCari), 15),
                new PdfTableColumn(_oAuthItem.GetLang(371,TemelsetModule.nmCari), 15),
                };


                var doc = PDFHelper.PrepareTableAndColumns(columns, 7);
                var isChanged = false;
                foreach (dynamic item in queryResult)
                {
                    // The flag flips before each row, so the first row passes true, the second
                    // false, the third true, and so on.
                    isChanged = !isChanged;
                    // Values are read by name from each dynamic row, so these names must match the
                    // columns the query returns.
                    PDFHelper.AddRow(doc, new object[] { item.SUBE_KODU,
                    item.CARI_KOD,
                    item.ACIKLAMA,
                    item.TARIH,
                    item.VADE_TARIHI,
                    item.BELGE_NO,
                    item.TIP,
                    item.BORC,
                    item.ALACAK,
                    item.DOVIZ_TURU,
                    item.DOVIZ_TUTAR,
                    item.KAPATILMIS_TUTAR,
                    item.MIKTAR,
                    item.PROJE_KODU,
                    item.PLASIYER_KODU
                   }, isChanged);
                }
                return PDFHelper.SaveAsBase64(doc);
            }

            return "";

        }
        /// <summary>
        /// Only delegates to the repository, which builds the SQL from the request.
        /// </summary>
        private string GetQuery(ReportDetailRequest request) { 
         return  _ReportRepository.GetCustomerTransactionReportTable(request);
        }
        

    }
   

}
