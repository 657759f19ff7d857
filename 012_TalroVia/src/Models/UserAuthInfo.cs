/*
 * Gives a user's create, read, update and delete rights on one module, with the module named by a
 * string.
 */
using System.Text.Json.Serialization;

namespace TalroVia.Models
{
    public class UserAuthInfo
    {
        [JsonPropertyName("moduleName")]
        public string ModuleName { get; set; }

        [JsonPropertyName("create")]
        public bool Create { get; set; }

        [JsonPropertyName("read")]
        public bool Read { get; set; }

        [JsonPropertyName("update")]
        public bool Update { get; set; }

        [JsonPropertyName("delete")]
        public bool Delete { get; set; }
    }
}
