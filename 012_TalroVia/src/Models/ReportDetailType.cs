/*
 * Report detail kinds: None is 0 and the four report kinds follow as 1 to 4.
 */
using System.ComponentModel.DataAnnotations;

namespace TalroVia.Models
{
    public enum ReportDetailType
    {
        None,

        CustomerTransactions,

        StockTransactions,

        SalesOrder,

        PurchaseOrder
    }
}
