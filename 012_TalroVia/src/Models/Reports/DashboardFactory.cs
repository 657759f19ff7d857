using TalroVia.Interfaces;
using TalroVia.Models.Dashboard;

namespace TalroVia.Models.Reports
{
    /// <summary>
    /// Maps each DashboardType value to the executer class that builds that dashboard. Callers pass
    /// in the type, the repository the executer reads from, and the auth item. The factory keeps no
    /// state, and every call constructs a fresh executer around those two objects.
    /// </summary>
    public static class DashboardFactory
    {
        public static IDashboardExecuter GetDashboardExecuter(DashboardType type, IDashboardRepository dashboardRepository, OAuthItem oAuthItem)
        {
            switch (type)
            {
                // The default label shares this branch, so a value with no case of its own, such
                // as an int cast to DashboardType, gets the highest-sales-price executer instead
                // of an exception.
                default:
                case DashboardType.HighestSalesPrice:
                    return new HighestSalesPriceExecuter(dashboardRepository, oAuthItem);
                case DashboardType.HighestPurchasePrice:
                    return new HighestPurchasePriceExecuter(dashboardRepository, oAuthItem);
                case DashboardType.CustomersMostSales:
                    return new CustomersMostSalesExecuter(dashboardRepository, oAuthItem);
                case DashboardType.SuppliersMostPurchases:
                    return new SuppliersMostPurchasesExecuter(dashboardRepository, oAuthItem);
                case DashboardType.GeneralConditionCase:
                    return new GeneralConditionCaseExecuter(dashboardRepository, oAuthItem);
                case DashboardType.GeneralConditionBank:
                    return new GeneralConditionBankExecuter(dashboardRepository, oAuthItem);
                case DashboardType.TotalSalesOrders:
                    return new TotalSalesOrdersExecuter(dashboardRepository, oAuthItem);
                case DashboardType.TotalPurchaseOrders:
                    return new TotalPurchaseOrdersExecuter(dashboardRepository, oAuthItem);
                case DashboardType.Collections:
                    return new CollectionsExecuter(dashboardRepository, oAuthItem);
                case DashboardType.Payments:
                    return new PaymentsExecuter(dashboardRepository, oAuthItem);
            }
        }
    }
}
