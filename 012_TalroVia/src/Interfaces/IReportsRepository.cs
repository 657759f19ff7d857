/*
 * Report data access with one string-returning member for each ReportDetailType other than None,
 * and each one is built from the detail request.
 */
using TalroVia.Models;

namespace TalroVia.Interfaces
{
    public interface IReportsRepository : IGenericRepository<Report>, IBaseRepository
    {
        string GetCustomerTransactionReportTable(ReportDetailRequest request);

        string GetStockTransactionReportTable(ReportDetailRequest request);

        string GetSalesOrderReportTable(ReportDetailRequest request);

        string GetPurchaseOrderReportTable(ReportDetailRequest request);
    }
}
