/*
 * Holds one shipping address: its id, its type, a description, and a latitude and longitude as
 * doubles.
 */
using System.Text.Json.Serialization;

namespace TalroVia.Models
{
    public class ShippingAddress
    {
        [JsonPropertyName("id")]
        public string SHIPPINGADDRESS_ID { get; set; }

        [JsonPropertyName("type")]
        public string SHIPPINGADDRESS_TYPE { get; set; }

        [JsonPropertyName("latitude")]
        public double SHIPPINGADDRESS_LATITUDE { get; set; }

        [JsonPropertyName("longitude")]
        public double SHIPPINGADDRESS_LONGITUDE { get; set; }

        [JsonPropertyName("description")]
        public string SHIPPINGADDRESS_DESCRIPTION { get; set; }
    }
}
