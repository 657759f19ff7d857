/*
 * Envelope returned after a notification is sent. Data holds the stored notification: app, client,
 * tenant, token, user, creation time, a status code and a Content block with badge, title, body
 * and a free-form data map. Message and Success carry the service's outcome.
 */
using System.Text.Json;

namespace TalroVia.Models.PushNotificaiton
{
    public class PushNotifNotificationResponse
    {
        public PushNotifNotificationResponseData Data { get; set; }
        public List<PushNotifResponseMessage> Message { get; set; }
        public bool Success { get; set; }

        public PushNotifNotificationResponse()
        {
        }
    }
    
    /// <summary>
    /// Unlike the request content, DataMap here is an open dictionary rather than a typed object.
    /// </summary>
    public class PushNotifNotificationResponseContent
    {
        public int Badge { get; set; }
        public string Body { get; set; }
        /// <summary>
        /// If this is read with System.Text.Json, the object values arrive as JsonElement and must
        /// be converted by the reader.
        /// </summary>
        public Dictionary<string,object> DataMap { get; set; }
        public string Title { get; set; }
    }
    
    public class PushNotifNotificationResponseData
    {
        public string AppId { get; set; }
        public string ClientId { get; set; }
        public PushNotifNotificationResponseContent Content { get; set; }
        /// <summary>
        /// Non-nullable, so a missing date reads as DateTime.MinValue.
        /// </summary>
        public DateTime CreatedDate { get; set; }
        public string FirebaseMessageId { get; set; }
        public int Status { get; set; }

        /// <summary>
        /// Firma kodu
        /// </summary>
        public string TenantId { get; set; }

        /// <summary>
        /// Push token code
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// Push gönderilecek kullanıcı bilgisi
        /// </summary>
        public string UserId { get; set; }
    }
}
