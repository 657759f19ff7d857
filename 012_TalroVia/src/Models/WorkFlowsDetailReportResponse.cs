/*
 * Response envelope carrying one WorkFlowDetailReport as its payload.
 */
namespace TalroVia.Models
{
    public class WorkFlowsDetailReportResponse : BaseMobileERPResponse<WorkFlowDetailReport>
    {
    }
}
