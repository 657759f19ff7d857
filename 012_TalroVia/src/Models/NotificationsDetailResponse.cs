/*
 * Response envelope typed on NotificationDetail; it adds no members.
 */
namespace TalroVia.Models
{
    public class NotificationsDetailResponse : BaseMobileERPResponse<NotificationDetail>
    {
    }
}
