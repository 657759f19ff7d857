/*
 * Builds a stock-transactions report as a Base64-encoded PDF. Execute gets SQL text through
 * GetQuery and runs it with ExecuteCustomSQL. If the result passes isAssigned, it lays out a
 * sixteen-column table with localized headers and adds one row per record, flipping an alternating
 * flag on each row. It then returns the saved document as Base64; otherwise it returns an empty
 * string.
 */
using MigraDoc.DocumentObjectModel;
using MigraDoc.DocumentObjectModel.Tables;
using TalroVia.Helpers;
using TalroVia.Interfaces;

namespace TalroVia.Models.Reports
{
    public class StockTransactionsReportExecuter : IReportExecuter
    {
        private readonly IReportsRepository _ReportRepository;
        private readonly OAuthItem _oAuthItem;

        public StockTransactionsReportExecuter(IReportsRepository reportRepository, OAuthItem oAuthItem)
        {
            _ReportRepository = reportRepository;
            _oAuthItem = oAuthItem;
        }

        public string Execute(ReportDetailRequest request)
        {
            // The repository builds the SQL text from the request, so this class never composes
            // SQL itself.
            var sqlQuery = GetQuery(request);

            var tableData = _ReportRepository.ExecuteCustomSQL(sqlQuery);
            // When the result fails isAssigned, no PDF is built and the empty string at the end is
            // returned instead.
            if (tableData.isAssigned())
            {
                // Header order must match the value order passed to AddRow below, because headers
                // and cells are paired by position; the fourth column has width 18 and the rest
                // have 15.
                List<PdfTableColumn> tablecols = new()
                {
                    new PdfTableColumn(_oAuthItem.GetLang(1588, TemelsetModule.nmStok), width: 15),
                    new PdfTableColumn(_oAuthItem.GetLang(506, TemelsetModule.nmStok), width: 15),
                    new PdfTableColumn(_oAuthItem.GetLang(1878, TemelsetModule.nmDorlevel), width: 15),

                    new PdfTableColumn(_oAuthItem.GetLang(1879, TemelsetModule.nmDorlevel), width: 18),

                    new PdfTableColumn(_oAuthItem.GetLang(588, TemelsetModule.nmStok), width: 15),
                    new PdfTableColumn(_oAuthItem.GetLang(589, TemelsetModule.nmStok), width: 15),
                    new PdfTableColumn(_oAuthItem.GetLang(590, TemelsetModule.nmStok), width: 15),
                    new PdfTableColumn(_oAuthItem.GetLang(591, TemelsetModule.nmStok), width: 15),
                    new PdfTableColumn(_oAuthItem.GetLang(1065, TemelsetModule.nmStok), width: 15),
                    new PdfTableColumn(_oAuthItem.GetLang(558, TemelsetModule.nmStok), width: 15),
                    new PdfTableColumn(_oAuthItem.GetLang(597, TemelsetModule.nmStok), width: 15),
                    new PdfTableColumn(_oAuthItem.GetLang(592, TemelsetModule.nmStok), width: 15),
                    new PdfTableColumn(_oAuthItem.GetLang(603, TemelsetModule.nmStok), width: 15),
                    new PdfTableColumn(_oAuthItem.GetLang(604, TemelsetModule.nmStok), width: 15),
                    new PdfTableColumn(_oAuthItem.GetLang(1154, TemelsetModule.nmStok), width: 15),
                    new PdfTableColumn(_oAuthItem.GetLang(593, TemelsetModule.nmStok), width: 15)
                };


                // The table is set up with these columns at font size 7 before any row is added.
                Document doc = PDFHelper.PrepareTableAndColumns(tablecols, fontSize: 7);

                var isAlt = false;
                foreach (var item in tableData)
                {//Her Satır İçin Döngü
                    // isAlt flips before each row is added, so the first row gets true, the second
                    // false, the third true, and so on.
                    isAlt = !isAlt;
                    PDFHelper.AddRow(doc, new object[] {
                      item.SUBE_KODU,
                        item.STOK_KODU,
                        item.YAPKOD,
                        item.YAP_ACIKLAMA,
                        item.TARIH,
                        item.FISNO,
                        item.TIP,
                        item.FIYAT,
                        item.GIRIS_MIKTAR,
                        item.CIKIS_MIKTAR,
                        item.DEPO_KODU,
                        item.CLC_ACIKLAMA,
                        item.STHAR_DOVTIP,
                        item.STHAR_DOVFIAT,
                        item.PROJE_KODU,
                        item.PLASIYER_KODU
                    }, isAlt);
                }
                // The finished document is returned as Base64 text rather than as raw bytes.
                return PDFHelper.SaveAsBase64(doc);
            }
            return "";
        }

        private string GetQuery(ReportDetailRequest request)
        {
            return _ReportRepository.GetStockTransactionReportTable(request);
        }
    }
}
