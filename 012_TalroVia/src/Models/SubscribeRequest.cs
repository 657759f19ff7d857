/*
 * Wraps the device to subscribe under the JSON name "device".
 */
using System.Text.Json.Serialization;

namespace TalroVia.Models
{
    public class SubscribeRequest
    {
        [JsonPropertyName("device")]
        public Subscription Device { get; set; }
    }
}
