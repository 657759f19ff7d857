/*
 * Holds the purchase side of a summary line: a quantity, a price and a unit name, each under a
 * short JSON name.
 */
using TalroVia.Helpers;
using System.Text.Json.Serialization;

namespace TalroVia.Models
{
    public class Purchasing
    {
        [JsonPropertyName("quantity")]
        public double PURCHASING_QUANTITY { get; set; }

        [JsonPropertyName("price")]
        public double PURCHASING_PRICE { get; set; }

        [JsonPropertyName("unit")]
        public string PURCHASING_UNIT { get; set; }

    }
}
