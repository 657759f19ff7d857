/*
 * Result of an unsubscribe call: a raw data string, service messages and a success flag.
 */
namespace TalroVia.Models.PushNotificaiton
{
    public class PushNotifUnsubscriptionResponse
    {
        public string Data { get; set; }
        public List<PushNotifResponseMessage> Message { get; set; }
        public bool Success { get; set; }
    }
}
