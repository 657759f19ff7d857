/*
 * Names a currency by name, type and sign; Customer, CustomerDetail, CustomerTransaction and Order
 * each embed one.
 */
namespace TalroVia.Models
{
    using System.Text.Json.Serialization;

    public class Currency
    {
        [JsonPropertyName("name")]
        public string? CURRENCY_NAME { get; set; }

        [JsonPropertyName("type")]
        public string? CURRENCY_TYPE { get; set; }

        [JsonPropertyName("sign")]
        public string? CURRENCY_SIGN { get; set; }
    }
}
