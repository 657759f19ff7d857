using TalroVia.Interfaces;

namespace TalroVia.Models.Reports
{
    /// <summary>
    /// The purchase order lines, laid out as the sales ones, with the quantity received.
    /// </summary>
    public class PurchaseOrderReportExecuter : SalesOrderReportExecuter
    {
        public PurchaseOrderReportExecuter(IReportsRepository reportRepository, OAuthItem oAuthItem) : base(reportRepository, oAuthItem)
        {
        }

        /// <summary>Heading of the received quantity: what came into the stock.</summary>
        protected override int DeliveredQuantityLangId => 1065;

        protected override string GetQuery(ReportDetailRequest request) => _ReportRepository.GetPurchaseOrderReportTable(request);
    }
}
