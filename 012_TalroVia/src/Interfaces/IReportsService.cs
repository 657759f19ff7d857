/*
 * Report service: a list keyed by task parameters, and a detail call that also takes a request.
 */
using Microsoft.AspNetCore.Mvc;
using TalroVia.Models;

namespace TalroVia.Interfaces
{
    public interface IReportsService : IBaseService
    {
        Task<ReportsGetResponse> Get(TaskParams taskParams);

        Task<ActionResult<ReportsDetailResponse>> GetReportsDetail(TaskParams taskParams, ReportDetailRequest request);
    }
}
