/*
 * Response envelope carrying a WorkFlow as its payload.
 */
namespace TalroVia.Models
{
    public class WorkFlowsGetResponse : BaseMobileERPResponse<WorkFlow>
    {
    }
}
