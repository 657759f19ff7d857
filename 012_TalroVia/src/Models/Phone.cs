/*
 * Wraps one phone number, which may be null, under the JSON name "number".
 */
using TalroVia.Helpers;
using System.Text.Json.Serialization;

namespace TalroVia.Models
{
    public class Phone
    {
        [JsonPropertyName("number")]
        public string? PHONES_NUMBER { get; set; }
    }
}
