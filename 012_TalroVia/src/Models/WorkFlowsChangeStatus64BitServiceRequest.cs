/*
 * Builds the request sent to the status-change service from a client's
 * WorkFlowsChangeStatusRequest. The request's Id becomes the table key, Message becomes the
 * description, and the approval status is translated into a process type.
 */
namespace TalroVia.Models
{
    public class WorkFlowsChangeStatus64BitServiceRequest
    {
        /// <summary>
        /// Oturum açmak için gerekli olan bilgiler
        /// </summary>
        public string NetSessionInfoJson { get; set; }

        /// <summary>
        /// Onay akış tablosunun iç numarası
        /// </summary>
        public int WorkFlowTraInckeyno { get; set; }

        /// <summary>
        /// İşlem tipi
        /// </summary>
        public WorkflowsProcessType ProcessType { get; set; }

        /// <summary>
        /// Red nedeni
        /// </summary>
        public string Description { get; set; }

        public WorkFlowsChangeStatus64BitServiceRequest()
        {
            // With no input, the key is 0 and the process type is none.
            WorkFlowTraInckeyno = 0;
            ProcessType = WorkflowsProcessType.wf64ProNone;
        }

        public WorkFlowsChangeStatus64BitServiceRequest(string pNetSessionInfoJson, WorkFlowsChangeStatusRequest pPrm)
        {
            this.NetSessionInfoJson = pNetSessionInfoJson;
            // Reads pPrm directly, so a null pPrm throws NullReferenceException here.
            this.WorkFlowTraInckeyno = pPrm.Id;
            this.Description = pPrm.Message;

            // Waiting maps to none, Approved to Onay and Denied to Red. Any other status leaves
            // ProcessType at the enum's zero value, because this constructor does not chain to the
            // parameterless one.
            switch (pPrm.Status)
            {
                default:
                    break;
                case WorkflowsApprovalStatus.Waiting:
                    this.ProcessType = WorkflowsProcessType.wf64ProNone;
                    break;
                case WorkflowsApprovalStatus.Approved:
                    this.ProcessType = WorkflowsProcessType.wf64ProOnay;
                    break;
                case WorkflowsApprovalStatus.Denied:
                    this.ProcessType = WorkflowsProcessType.wf64ProRed;
                    break;
            }
        }

    }
}
