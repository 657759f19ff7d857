/*
 * One warehouse stock entry with id, code, name, quantity and unit, exposed in JSON under short
 * lowercase names.
 */
using System.Text.Json.Serialization;

namespace TalroVia.Models
{
    public class WareHouse
    {
        [JsonPropertyName("id")]
        public string WAREHOUSE_ID { get; set; }

        [JsonPropertyName("code")]
        public string WAREHOUSE_CODE { get; set; }

        [JsonPropertyName("name")]
        public string WAREHOUSE_NAME { get; set; }

        /// <summary>
        /// Nullable, so a missing quantity stays null rather than reading as 0.
        /// </summary>
        [JsonPropertyName("quantity")]
        public double? WAREHOUSE_QUANTITY { get; set; }

        [JsonPropertyName("unit")]
        public string WAREHOUSE_UNIT { get; set; }

        public WareHouse()
        {
        }
    }
}
