using TalroVia.Interfaces;

namespace TalroVia.Models.Reports
{
    public static class ReportsDetailFactory
    {
        /// <summary>
        /// Each call builds a new executer for the requested type and passes it the same repository
        /// and OAuth item; callers must check the result for null.
        /// </summary>
        public static IReportExecuter GetReportExecuter(ReportDetailType type, IReportsRepository reportsRepository, OAuthItem oAuthItem)
        {
            switch (type)
            {
                case ReportDetailType.CustomerTransactions:
                    return new CustomerTransactionsReportExecuter(reportsRepository, oAuthItem);
                case ReportDetailType.StockTransactions:
                    return new StockTransactionsReportExecuter(reportsRepository, oAuthItem);
                case ReportDetailType.SalesOrder:
                    return new SalesOrderReportExecuter(reportsRepository, oAuthItem);
                case ReportDetailType.PurchaseOrder:
                    return new PurchaseOrderReportExecuter(reportsRepository, oAuthItem);

                // Any ReportDetailType value with no case above, including an integer cast to the
                // enum, returns null here instead of throwing.
                default:
                    return null;
            }
        }
    }
}
