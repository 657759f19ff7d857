/*
 * Response envelope carrying the status-change request as its payload.
 */
namespace TalroVia.Models
{
    public class WorkFlowsChangeStatusResponse : BaseMobileERPResponse<WorkFlowsChangeStatusRequest>
    {
    }
}
