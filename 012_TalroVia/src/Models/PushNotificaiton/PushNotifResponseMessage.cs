/*
 * Holds one message entry from the push service. The JSON field "Message" is read into
 * MessageText.
 */
using System.Text.Json.Serialization;

namespace TalroVia.Models.PushNotificaiton
{
    public class PushNotifResponseMessage
    {
        public string Code { get; set; }

        [JsonPropertyName("Message")]
        public string MessageText { get; set; }
        public string Type { get; set; }
        public string UId { get; set; }
    }
}
