/*
 * Wraps the device to unsubscribe under the JSON name "device".
 */
using System.Text.Json.Serialization;

namespace TalroVia.Models
{
    public class UnsubscribeRequest
    {
        [JsonPropertyName("device")]
        public Unsubscription Device { get; set; }
    }
}
