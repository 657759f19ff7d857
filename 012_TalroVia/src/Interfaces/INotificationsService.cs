/*
 * Notification service. The list, detail, detail report and status change calls are keyed by task
 * parameters, and the status change also takes a request body. Sending takes only its request,
 * with no task parameters.
 */
using Microsoft.AspNetCore.Mvc;
using TalroVia.Models;

namespace TalroVia.Interfaces
{
    public interface INotificationsService : IBaseService
    {
        Task<NotificationsGetResponse> Get(TaskParams taskParams);

        Task<ActionResult<NotificationsDetailResponse>> GetNotificationsDetail(TaskParams taskParams);

        Task<ActionResult<NotificationsDetailReportResponse>> GetNotificationsDetailReport(TaskParams taskParams);

        Task<ActionResult<NotificationsChangeStatusResponse>> ChangeStatus(TaskParams taskParams, NotificationsChangeStatusRequest request);

        Task<ActionResult<NotificationsSendResponse>> SendNotification(NotificationsSendRequest request);
    }
}
