/*
 * Response envelope carrying one WorkFlowDetail as its payload.
 */
namespace TalroVia.Models
{
    public class WorkFlowsDetailResponse : BaseMobileERPResponse<WorkFlowDetail>
    {
    }
}
