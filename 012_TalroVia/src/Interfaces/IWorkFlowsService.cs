/*
 * Workflow service backing the workflow controller. The list returns its response directly, while
 * detail, detail report and status change wrap theirs in ActionResult.
 */
using Microsoft.AspNetCore.Mvc;
using TalroVia.Models;

namespace TalroVia.Interfaces
{
    public interface IWorkFlowsService : IBaseService
    {
        Task<WorkFlowsGetResponse> Get(TaskParams taskParams);

        Task<ActionResult<WorkFlowsDetailResponse>> GetWorkFlowsDetail(TaskParams taskParams);

        Task<ActionResult<WorkFlowsDetailReportResponse>> GetWorkFlowsDetailReport(TaskParams taskParams);

        Task<ActionResult<WorkFlowsChangeStatusResponse>> ChangeStatus(TaskParams taskParams, WorkFlowsChangeStatusRequest request);
    }
}
