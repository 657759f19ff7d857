/*
 * Response envelope typed on OrderDetail; it adds no members.
 */
namespace TalroVia.Models
{
    public class OrdersDetailResponse : BaseMobileERPResponse<OrderDetail>
    {
    }
}
