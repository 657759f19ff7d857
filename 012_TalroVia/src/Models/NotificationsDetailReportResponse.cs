/*
 * Response envelope typed on NotificationDetailReport; it adds no members.
 */
namespace TalroVia.Models
{
    public class NotificationsDetailReportResponse : BaseMobileERPResponse<NotificationDetailReport>
    {
    }
}
