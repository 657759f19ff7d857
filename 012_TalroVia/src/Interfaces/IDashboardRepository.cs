/*
 * Dashboard data access with one string-returning member for each of the ten DashboardType values,
 * and each member takes the period. The generic base is typed as object, so its entity members
 * return no specific type.
 */
using TalroVia.Models;

namespace TalroVia.Interfaces
{
    public interface IDashboardRepository : IGenericRepository<object>, IBaseRepository
    {
        string GetHighestSalesPriceTable(DashboardPeriod pPrediod);

        string GetHighestPurchasePriceTable(DashboardPeriod pPrediod);

        string GetCustomersMostSalesTable(DashboardPeriod pPrediod);

        string GetSuppliersMostPurchasesTable(DashboardPeriod pPrediod);

        string GetGeneralConditionCaseTable(DashboardPeriod pPrediod);

        string GetGeneralConditionBankTable(DashboardPeriod pPrediod);

        string GetTotalSalesOrdersTable(DashboardPeriod pPrediod);

        string GetTotalPurchaseOrdersTable(DashboardPeriod pPrediod);

        string GetCollectionsTable(DashboardPeriod pPrediod);

        string GetPaymentsTable(DashboardPeriod pPrediod);
    }
}
