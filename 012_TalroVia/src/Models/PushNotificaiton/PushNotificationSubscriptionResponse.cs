namespace TalroVia.Models.PushNotificaiton
{
    public class PushNotifSubscriptionResponse
    {
        public PushNotifSubscriptionResponseData Data { get; set; }
        /// <summary>
        /// A list that stays null when the reply has no Message key.
        /// </summary>
        public List<PushNotifResponseMessage> Message { get; set; }
        public bool Success { get; set; }

        public PushNotifSubscriptionResponse()
        {
        }
    }
    /// <summary>
    /// Same device and user fields as PushNotifSubscriptionRequest, so a reply can be read with the
    /// request's names.
    /// </summary>
    public class PushNotifSubscriptionResponseData
    {
        public string AppId { get; set; }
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
    }
}
