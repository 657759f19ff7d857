/*
 * Identifies the document behind a notification; unlike NetDocument its fields are non-nullable
 * strings and DOCUMENT_ID is marked as Key.
 */
namespace TalroVia.Models
{
    using System.ComponentModel.DataAnnotations;
    using System.Text.Json.Serialization;

    public class NotificationDocument
    {
        [Key]
        [JsonPropertyName("id")]
        public string DOCUMENT_ID { get; set; }

        [JsonPropertyName("no")]
        public string DOCUMENT_NO { get; set; }

        [JsonPropertyName("type")]
        public string DOCUMENT_TYPE { get; set; }
    }
}
