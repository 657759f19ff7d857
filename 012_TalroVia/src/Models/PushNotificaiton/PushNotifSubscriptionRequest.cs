namespace TalroVia.Models.PushNotificaiton
{
    public class PushNotifSubscriptionRequest
    {
        public string AppId { get; set; }
        /// <summary>
        /// AppId and ClientId go out together with the device fields below.
        /// </summary>
        public string ClientId { get; set; }

        /// <summary>
        /// Cihaz bilgisi
        /// </summary>
        public string DeviceId { get; set; }

        /// <summary>
        /// Cihaz model
        /// </summary>
        public string DeviceModel { get; set; }

        /// <summary>
        /// Cihaz os Type
        /// </summary>
        public string DeviceOSType { get; set; }

        /// <summary>
        /// Push token code
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// Push gönderilecek kullanıcı bilgisi
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// Idm User
        /// </summary>
        public bool IdmUser { get; set; }

        public PushNotifSubscriptionRequest()
        {
            // Each new subscription starts with this AppId until the caller sets the property.
            AppId = "YOUR_PUSH_APP_ID";
        }
    }
}
