/*
 * Holds a sales representative's id, code, first name and surname, each under a JSON name.
 */
using TalroVia.Helpers;
using System.Text.Json.Serialization;

namespace TalroVia.Models
{
    public class SalesRep
    {
        [JsonPropertyName("id")]
        public string SALESREP_ID { get; set; }

        [JsonPropertyName("code")]
        public string SALESREP_CODE { get; set; }

        [JsonPropertyName("name")]
        public string SALESREP_NAME { get; set; }

        [JsonPropertyName("surName")]
        public string SALESREP_SURNAME { get; set; }
    }
}
