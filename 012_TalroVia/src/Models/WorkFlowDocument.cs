using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace TalroVia.Models
{
    /// <summary>
    /// Onay Akış dökümanı Bean
    /// </summary>
    public class WorkFlowDocument
    {
        /// <summary>
        /// Belge Keyindex
        /// </summary>
        [Key]
        [JsonPropertyName("id")]
        public string DOCUMENT_ID { get; set; }

        /// <summary>
        /// Belge Numarası
        /// </summary>
        [JsonPropertyName("no")]
        public string DOCUMENT_NO { get; set; }

        /// <summary>
        /// Belge Türü
        /// </summary>
        [JsonPropertyName("type")]
        public string DOCUMENT_TYPE { get; set; }
    }
}
