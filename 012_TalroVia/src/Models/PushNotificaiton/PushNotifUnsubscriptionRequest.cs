/*
 * Asks the push service to stop delivery to one user's device, identified by app, client, device
 * and user.
 */
namespace TalroVia.Models.PushNotificaiton
{
    public class PushNotifUnsubscriptionRequest
    {
        public string AppId { get; set; }
        public string ClientId { get; set; }

        /// <summary>
        /// Cihaz bilgisi
        /// </summary>
        public string DeviceId { get; set; }

        /// <summary>
        /// Push gönderilecek kullanıcı bilgisi
        /// </summary>
        public string UserId { get; set; }

        public PushNotifUnsubscriptionRequest()
        {
            // AppId starts with a fixed string, and a caller that doesn't overwrite it sends that
            // string as is.
            AppId = "YOUR_PUSH_APP_ID";
        }
    }
}
