using TalroVia.Helpers;
using TalroVia.Interfaces;

namespace TalroVia.Models.Reports
{
    /// <summary>
    /// Renders the sales order lines of a report request, each with the quantity delivered
    /// against it, as a Base64 PDF table; an empty string when nothing is assigned.
    /// </summary>
    public class SalesOrderReportExecuter : IReportExecuter
    {
        protected readonly IReportsRepository _ReportRepository;
        private readonly OAuthItem _oAuthItem;

        public SalesOrderReportExecuter(IReportsRepository reportRepository, OAuthItem oAuthItem) => (_ReportRepository, _oAuthItem) = (reportRepository, oAuthItem);

        public string Execute(ReportDetailRequest request) => Render(_ReportRepository.ExecuteCustomSQL(GetQuery(request)));

        /// <summary>
        /// The PDF of order lines as the sales and purchase order queries return them; an order's
        /// detail report renders its lines the same way.
        /// </summary>
        public string Render(IEnumerable<dynamic> queryResult)
        {
            if (queryResult.isAssigned())
            {
                // Headers and row values are matched by position, as in the other executers.
                var columns = new List<PdfTableColumn>
                {
                    new PdfTableColumn(_oAuthItem.GetLang(1588, TemelsetModule.nmStok), 12),
                    new PdfTableColumn(_oAuthItem.GetLang(589, TemelsetModule.nmStok), 15),
                    new PdfTableColumn(_oAuthItem.GetLang(590, TemelsetModule.nmStok), 12),
                    new PdfTableColumn(_oAuthItem.GetLang(305, TemelsetModule.nmCari), 15),
                    new PdfTableColumn(_oAuthItem.GetLang(588, TemelsetModule.nmStok), 15),
                    new PdfTableColumn(_oAuthItem.GetLang(366, TemelsetModule.nmCari), 15),
                    new PdfTableColumn(_oAuthItem.GetLang(506, TemelsetModule.nmStok), 15),
                    new PdfTableColumn(_oAuthItem.GetLang(1878, TemelsetModule.nmDorlevel), 15),
                    new PdfTableColumn(_oAuthItem.GetLang(1879, TemelsetModule.nmDorlevel), 18),
                    new PdfTableColumn(_oAuthItem.GetLang(597, TemelsetModule.nmStok), 12),
                    new PdfTableColumn(_oAuthItem.GetLang(372, TemelsetModule.nmCari), 12),
                    new PdfTableColumn(_oAuthItem.GetLang(DeliveredQuantityLangId, TemelsetModule.nmStok), 12),
                    new PdfTableColumn(_oAuthItem.GetLang(591, TemelsetModule.nmStok), 12),
                    new PdfTableColumn(_oAuthItem.GetLang(603, TemelsetModule.nmStok), 12),
                    new PdfTableColumn(_oAuthItem.GetLang(604, TemelsetModule.nmStok), 12),
                    new PdfTableColumn(_oAuthItem.GetLang(1154, TemelsetModule.nmStok), 15),
                    new PdfTableColumn(_oAuthItem.GetLang(593, TemelsetModule.nmStok), 15)
                };

                var doc = PDFHelper.PrepareTableAndColumns(columns, fontSize: 7);
                var isAlt = false;
                foreach (var item in queryResult)
                {
                    isAlt = !isAlt;
                    PDFHelper.AddRow(doc, new object[] {
                        item.SUBE_KODU,
                        item.FISNO,
                        item.TIP,
                        item.CARI_KODU,
                        item.STHAR_TARIH,
                        item.VADE_TARIHI,
                        item.STOK_KODU,
                        item.YAPKOD,
                        item.YAPACIK,
                        item.DEPO_KODU,
                        item.STHAR_GCMIK,
                        item.TESLIM_MIK,
                        item.STHAR_NF,
                        item.STHAR_DOVTIP,
                        item.STHAR_DOVFIAT,
                        item.SATIR_PROJE_KODU,
                        item.SATIR_PLASIYER_KODU
                    }, isAlt);
                }
                return PDFHelper.SaveAsBase64(doc);
            }
            return "";
        }

        /// <summary>Heading of the delivered quantity: what left the stock for a sale.</summary>
        protected virtual int DeliveredQuantityLangId => 558;

        protected virtual string GetQuery(ReportDetailRequest request) => _ReportRepository.GetSalesOrderReportTable(request);
    }
}
