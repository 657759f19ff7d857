/*
 * Picks the id for a push data map: Workflow gives Document's id, or empty without a document,
 * Custom gives the notification ID, and others give empty.
 */
using TalroVia.Helpers;

namespace TalroVia.Models
{
    public class NotificationsSendRequest : Notification
    {
        internal string GetDataMapIdForPushNotifDataMap()
        {
            if (NOTIF_TYPE == NotificationType.Workflow)
            {
                return Document.isAssigned() ? Document.DOCUMENT_ID : "";
            }
            else if (NOTIF_TYPE == NotificationType.Custom)
            {
                return ID;
            }
            return "";
        }
    }
}
