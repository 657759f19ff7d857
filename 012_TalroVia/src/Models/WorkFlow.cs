using TalroVia.Attributes;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace TalroVia.Models
{
    /// <summary>
    /// Onay Akış Bean
    /// </summary>
    [NtMblTableAttribute(".", "ID", new string[] { "DESCRIPTION", "ASSIGNMENTDATE", "TRANSACTIONDATE" })]
    public class WorkFlow
    {
        /// <summary>
        /// Onay Akış ID
        /// </summary>
        [Key]
        [JsonPropertyName("id")]
        public string ID { get; set; }

        /// <summary>
        /// Açıklama
        /// </summary>
        [JsonPropertyName("description")]
        public string DESCRIPTION { get; set; }

        /// <summary>
        /// Durum
        /// </summary>
        [JsonPropertyName("approvalStatus")]
        public WorkflowsApprovalStatus APPROVALSTATUS { get; set; }

        /// <summary>
        /// Atama Tarihi
        /// </summary>
        [JsonPropertyName("assignmentDate")]
        public DateTime ASSIGNMENTDATE { get; set; }

        /// <summary>
        /// İşlem Tarihi
        /// </summary>
        [JsonPropertyName("transactionDate")]
        public DateTime TRANSACTIONDATE { get; set; }

        /// <summary>
        /// Elektronik imza
        /// </summary>
        [JsonPropertyName("eSign")]
        public bool ESign { get; set; }

        /// <summary>
        /// Onay akış dökümanı
        /// </summary>
        [JsonPropertyName("document")]
        public WorkFlowDocument Document { get; set; }
    }
}
