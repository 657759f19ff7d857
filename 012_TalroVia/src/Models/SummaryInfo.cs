/*
 * Holds one daily summary line: its type, its currency, and sale and purchase figures that may be
 * null.
 */
using System.Text.Json.Serialization;

namespace TalroVia.Models
{
    public class SummaryInfo
    {
        [JsonPropertyName("type")]
        public string TYPE { get; set; }

        [JsonPropertyName("sale")]
        public Sale? Sale { get; set; }

        [JsonPropertyName("purchasing")]
        public Purchasing? Purchasing { get; set; }

        [JsonPropertyName("currency")]
        public Currency Currency { get; set; }
    }
}
