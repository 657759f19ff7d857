/*
 * Defines the payload that PushNotifNotificationRequest sends as Content: badge count, title and
 * body, plus a typed DataMap carrying notification type, priority, an id and its own title and
 * body.
 */
using System.Text.Json.Serialization;

namespace TalroVia.Models.PushNotificaiton
{
    public class PushNotifSubscriptionRequestContent
    {
        public int Badge { get; set; }

        public string Body { get; set; }

        public PushNotifSubscriptionRequestContentData DataMap { get; set; }

        public string Title { get; set; }
    }

    public class PushNotifSubscriptionRequestContentData
    {
        public NotificationType NotificationType { get; set; }
        public NotificationPriorty Priority { get; set; }
        public string Id { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
    }
}
