/*
 * Exposes notification endpoints that forward each request to the injected notifications service
 * and return that service's response object. The read and status-change actions pass the caller
 * parameters from GetTaskParam. Where the path carries an id, it is added under the key "id"
 * first. SendNotification passes only the request body. Every action catches exceptions and turns
 * them into a response of its own type with Result false and a single message. An NtMblException
 * keeps its own Code and Message, and any other exception becomes code 500.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalroVia.Interfaces;
using TalroVia.Models;
using System.Threading.Tasks;
namespace TalroVia.Controllers
{
    public class NotificationsController : BaseController
    { 
        /// <summary>
        /// Set once through constructor injection; every action delegates its work to this service
        /// and adds only routing and error wrapping.
        /// </summary>
        private readonly INotificationsService _NotificationsService;
        public NotificationsController(INotificationsService NotificationsService)
        { 
            _NotificationsService = NotificationsService;

        }

        #region HttpGet -----
        /// <summary>
        /// Lists notifications for the caller; the service receives only the GetTaskParam values,
        /// with no route data added.
        /// </summary>
        [HttpGet]
        [Authorize] 
        public async Task<ActionResult<NotificationsGetResponse>> Get()
        {

            try
            {
                return await _NotificationsService.Get(GetTaskParam);
            }
            catch (NtMblException ntex)
            {
                // The error is returned as a normal response object rather than an error result,
                // so ASP.NET Core sends it with status 200. Clients must read Result and Messages
                // to detect the failure.
                var r = new NotificationsGetResponse();
                r.Result = false;
                r.Messages = new ResponseMessage[] { new ResponseMessage{ Code = ntex.Code, Message = ntex.Message  } };
                return r;
            }
            catch (System.Exception ex)
            {
                // Any exception other than NtMblException is reported with the fixed code 500 and
                // the raw ex.Message text.
                var r = new NotificationsGetResponse();
                r.Result = false;
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code= 500, Message = ex.Message } };
                return r;
            }
        }


        [HttpGet("{notificationId}")]
        [Authorize] 
        public async Task<ActionResult<NotificationsDetailResponse>> Get(string notificationId)
        {
            try
            {
                var param = GetTaskParam;
                // The route value notificationId is stored under the key "id", the same key the
                // other detail actions use, so the service looks it up by that name and not by the
                // route parameter's name.
                param.Add("id", notificationId);
                return await _NotificationsService.GetNotificationsDetail(param);
            }
            catch (NtMblException ntex)
            {
                var r = new NotificationsDetailResponse();
                r.Result = false;
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = ntex.Code, Message = ntex.Message } };
                return r;
            }
            catch (System.Exception ex)
            {
                var r = new NotificationsDetailResponse();
                r.Result = false;
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = 500, Message = ex.Message } };
                return r;
            }
        }

        /// <summary>
        /// Report for a single notification: a GET to {Id}/report adds Id under "id" and calls
        /// GetNotificationsDetailReport, with the same error wrapping as the other actions.
        /// </summary>
        [HttpGet("{Id}/report")]
        [Authorize]
        public async Task<ActionResult<NotificationsDetailReportResponse>> GetDetailReport(string Id)
        {
            try
            {
                var param = GetTaskParam;
                param.Add("id", Id);
                return await _NotificationsService.GetNotificationsDetailReport(param);
            }
            catch (NtMblException ntex)
            {
                var r = new NotificationsDetailReportResponse();
                r.Result = false;
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = ntex.Code, Message = ntex.Message } };
                return r;
            }
            catch (System.Exception ex)
            {
                var r = new NotificationsDetailReportResponse();
                r.Result = false;
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = 500, Message = ex.Message } };
                return r;
            }
        }

        #endregion

        #region HttpPost ----- 

        /// <summary>
        /// Changes notification status using both the caller parameters and the
        /// NotificationsChangeStatusRequest body; the service decides what the change means.
        /// </summary>
        [HttpPost("changeStatus")]
        [Authorize]
        public async Task<ActionResult<NotificationsChangeStatusResponse>> ChangeStatus([FromBody] NotificationsChangeStatusRequest request)
        {
            try
            { 
                return await _NotificationsService.ChangeStatus(GetTaskParam, request);
            }
            catch (NtMblException ntex)
            {
                var r = new NotificationsChangeStatusResponse();
                r.Result = false;
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = ntex.Code, Message = ntex.Message } };
                return r;
            }
            catch (System.Exception ex)
            {
                var r = new NotificationsChangeStatusResponse();
                r.Result = false;
                // Unlike the Get actions, unexpected errors here take their text from
                // GetExceptionMessage instead of ex.Message.
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = 500, Message = GetExceptionMessage(ex) } };
                return r;
            }
        }


        /// <summary>
        /// AllowAnonymous lets this run without an authenticated user. No GetTaskParam values are
        /// passed, so the service works from the request body alone.
        /// </summary>
        [HttpPost("sendNotification")]
        [AllowAnonymous]
        public async Task<ActionResult<NotificationsSendResponse>> SendNotification([FromBody] NotificationsSendRequest request)
        {
            try
            {
                return await _NotificationsService.SendNotification(request);
            }
            catch (NtMblException ntex)
            {
                var r = new NotificationsSendResponse();
                r.Result = false;
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = ntex.Code, Message = ntex.Message } };
                return r;
            }
            catch (System.Exception ex)
            {
                var r = new NotificationsSendResponse();
                r.Result = false;
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = 500, Message = GetExceptionMessage(ex) } };
                return r;
            }
        }
        #endregion
    }
}
