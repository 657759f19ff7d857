/*
 * Response envelope typed on OrderDetailReport; it adds no members.
 */
namespace TalroVia.Models
{
    public class OrdersDetailReportResponse : BaseMobileERPResponse<OrderDetailReport>
    {
    }
}
