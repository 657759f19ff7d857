/*
 * Response envelope typed on bool; it adds no members.
 */
namespace TalroVia.Models
{
    public class NotificationsSendResponse : BaseMobileERPResponse<bool>
    {
    }
}
