/*
 * Order service. The list returns its response directly, while detail and detail report wrap
 * theirs in ActionResult.
 */
using Microsoft.AspNetCore.Mvc;
using TalroVia.Models;

namespace TalroVia.Interfaces
{
    public interface IOrdersService : IBaseService
    {
        Task<OrdersGetResponse> Get(TaskParams taskParams);

        Task<ActionResult<OrdersDetailResponse>> GetOrdersDetail(TaskParams taskParams);



        Task<ActionResult<OrdersDetailReportResponse>> GetOrderDetailReport(TaskParams taskParams);
    }
}
