/*
 * How an order's status is shown: a color, an action and a description, all as strings under JSON
 * names.
 */
namespace TalroVia.Models
{
    using System.Text.Json.Serialization;

    public class OrderStatus
    {
        [JsonPropertyName("color")]
        public string ORDERSTATUS_COLOR { get; set; }

        [JsonPropertyName("action")]
        public string ORDERSTATUS_ACTION { get; set; }

        [JsonPropertyName("description")]
        public string ORDERSTATUS_DESCRIPTION { get; set; }
    }
}
