/*
 * Device subscribe and unsubscribe calls, each taking task parameters and its own request.
 */
using Microsoft.AspNetCore.Mvc;
using TalroVia.Models;

namespace TalroVia.Interfaces
{
    public interface ISubscriptionService
    {
        Task<ActionResult<SubscribeResponse>> SubscribeDevice(TaskParams taskParams, SubscribeRequest request);

        Task<ActionResult<UnsubscribeResponse>> UnsubscribeDevice(TaskParams taskParams, UnsubscribeRequest request);
    }
}
