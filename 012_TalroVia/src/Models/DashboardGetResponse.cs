/*
 * Response envelope typed on object, so its payload has no fixed shape.
 */
namespace TalroVia.Models
{
    public class DashboardGetResponse : BaseMobileERPResponse<object>
    {
    }
}
