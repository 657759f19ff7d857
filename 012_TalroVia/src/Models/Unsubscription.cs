/*
 * Names the device to unsubscribe by an id that may be null, or by its token.
 */
using System.Text.Json.Serialization;

namespace TalroVia.Models
{
    public class Unsubscription
    {
        [JsonPropertyName("id")]
        public string? ID { get; set; }

        [JsonPropertyName("token")]
        public string TOKEN { get; set; }

        /// <summary>
        /// Kept out of JSON and settable only within the assembly.
        /// </summary>
        [JsonIgnore]
        public int SSOUSERID { get; internal set; }
    }
}
