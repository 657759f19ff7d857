/*
 * Pairs an order id with its report data as one string, under explicit JSON names.
 */
namespace TalroVia.Models
{
    using System.Text.Json.Serialization;

    public class OrderDetailReport
    {
        [JsonPropertyName("id")]
        public string id { get; set; }

        [JsonPropertyName("reportData")]
        public string reportData { get; set; }
    }
}
