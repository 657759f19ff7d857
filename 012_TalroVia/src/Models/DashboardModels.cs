/*
 * Dashboard periods from Daily to Yearly and the ten dashboard kinds. Both are numbered implicitly
 * in declared order, so Daily is 0 and Payments is 9.
 */
using System.ComponentModel.DataAnnotations;

namespace TalroVia.Models
{
    public enum DashboardPeriod
    {
        Daily,

        Weekly,

        Monthly,

        Yearly
    }

    public enum DashboardType
    {
        HighestSalesPrice,

        HighestPurchasePrice,

        CustomersMostSales,

        SuppliersMostPurchases,

        GeneralConditionCase,

        GeneralConditionBank,

        TotalSalesOrders,

        TotalPurchaseOrders,

        Collections,

        Payments
    }
}
