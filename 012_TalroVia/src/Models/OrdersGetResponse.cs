/*
 * Response envelope typed on Order; it adds no members.
 */
namespace TalroVia.Models
{
    public class OrdersGetResponse : BaseMobileERPResponse<Order>
    {
    }
}
