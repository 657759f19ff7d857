/*
 * Identifies the document a customer transaction belongs to by id, number and type;
 * CustomerTransaction embeds one.
 */
namespace TalroVia.Models
{
    using System.Text.Json.Serialization;

    public class NetDocument
    {
        [JsonPropertyName("id")]
        public string? DOCUMENT_ID { get; set; }

        [JsonPropertyName("no")]
        public string? DOCUMENT_NO { get; set; }

        [JsonPropertyName("type")]
        public string? DOCUMENT_TYPE { get; set; }
    }
}
