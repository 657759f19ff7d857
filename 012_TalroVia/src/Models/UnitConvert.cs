/*
 * Describes how one unit converts: a unit name with up to two pairs of a factor and a target unit,
 * each under a camel-case JSON name.
 */
using System.Text.Json.Serialization;

namespace TalroVia.Models
{
    public class UnitConvert
    {
        [JsonPropertyName("unitName")]
        public string UNITCONVERTS_UNITNAME { get; set; }

        [JsonPropertyName("convertValue1")]
        public double UNITCONVERTS_CONVERTVALUE1 { get; set; }

        [JsonPropertyName("convertUnit1")]
        public string UNITCONVERTS_CONVERTUNIT1 { get; set; }

        [JsonPropertyName("convertValue2")]
        public double UNITCONVERTS_CONVERTVALUE2 { get; set; }

        [JsonPropertyName("convertUnit2")]
        public string UNITCONVERTS_CONVERTUNIT2 { get; set; }

    }
}
