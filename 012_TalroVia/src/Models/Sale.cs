/*
 * Holds the sale side of a summary line: a quantity, a price and a unit name, each under a short
 * JSON name.
 */
using TalroVia.Helpers;
using System.Text.Json.Serialization;

namespace TalroVia.Models
{
    public class Sale
    {
        [JsonPropertyName("quantity")]
        public double SALE_QUANTITY { get; set; }

        [JsonPropertyName("price")]
        public double SALE_PRICE { get; set; }

        [JsonPropertyName("unit")]
        public string SALE_UNIT { get; set; }

    }
}
