/*
 * Response envelope typed on object; it adds no members.
 */
namespace TalroVia.Models
{
    public class LogoutResponse : BaseMobileERPResponse<object>
    {
    }
}
