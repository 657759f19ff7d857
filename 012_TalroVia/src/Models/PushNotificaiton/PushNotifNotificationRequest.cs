namespace TalroVia.Models.PushNotificaiton
{
    public class PushNotifNotificationRequest
    {
        public string AppId { get; set; }
        public string ClientId { get; set; }

        /// <summary>
        /// Content reuses the subscription content type, including its typed DataMap.
        /// </summary>
        public PushNotifSubscriptionRequestContent Content { get; set; }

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


        public PushNotifNotificationRequest()
        {
            // Every new request starts with this AppId until the caller assigns another.
            AppId = "YOUR_PUSH_APP_ID";
        }
    }
}
