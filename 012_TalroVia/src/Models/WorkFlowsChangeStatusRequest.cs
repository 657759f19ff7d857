namespace TalroVia.Models
{
    /// <summary>
    /// Onay akış durum değiştirme isteği
    /// </summary>
    public class WorkFlowsChangeStatusRequest
    {
        /// <summary>
        /// Onay Akış ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Durum
        /// </summary>
        public WorkflowsApprovalStatus Status { get; set; }

        /// <summary>
        /// Mesaj
        /// </summary>
        public string Message { get; set; }
    }
}
