/*
 * Response envelope typed on Notification; it adds no members.
 */
namespace TalroVia.Models
{
    public class NotificationsGetResponse : BaseMobileERPResponse<Notification>
    {
    }
}
