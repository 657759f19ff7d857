/*
 * Response envelope typed on NotificationsChangeStatus; it adds no members.
 */
namespace TalroVia.Models
{
    public class NotificationsChangeStatusResponse : BaseMobileERPResponse<NotificationsChangeStatus>
    {
    }
}
