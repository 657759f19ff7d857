/*
 * Registers and removes device subscriptions through the injected subscription service. Each call
 * passes the caller parameters from GetTaskParam together with the request body. Errors are
 * returned as failed responses carrying the NtMblException code, or 500 with text from
 * GetExceptionMessage.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalroVia.Interfaces;
using TalroVia.Models; 
using System.Threading.Tasks;

namespace TalroVia.Controllers
{
    /// <summary>
    /// The class route puts subscribeDevice and unsubscribeDevice directly under api/v{version}/.
    /// </summary>
    [Route("api/v{version:apiVersion}")]
    public class SubscriptionController : BaseController
    { 
        private readonly ISubscriptionService _SubscriptionService;
        public SubscriptionController(ISubscriptionService subscriptionService)
        { 
            _SubscriptionService = subscriptionService; 
        }

       

        /// <summary>
        /// Subscribing requires an authenticated caller; the SubscribeRequest body and caller
        /// parameters go to the service together.
        /// </summary>
        [HttpPost("subscribeDevice")]
        [Authorize]
        public async Task<ActionResult<SubscribeResponse>> SubscribeDevice([FromBody] SubscribeRequest request)
        {
            try
            {
                return await _SubscriptionService.SubscribeDevice(GetTaskParam, request);
            }
            catch (NtMblException ntex)
            {
                var r = new SubscribeResponse();
                r.Result = false;
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = ntex.Code, Message = ntex.Message } };
                return r;
            }
            catch (System.Exception ex)
            {
                var r = new SubscribeResponse();
                r.Result = false;
                // GetExceptionMessage supplies the text here instead of ex.Message.
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = 500, Message = GetExceptionMessage(ex) } };
                return r;
            }
        }

        /// <summary>
        /// Unsubscribe sends the same caller parameters plus an UnsubscribeRequest body, and wraps
        /// errors the same way.
        /// </summary>
        [HttpPost("unsubscribeDevice")]
        public async Task<ActionResult<UnsubscribeResponse>> UnsubscribeDevice([FromBody] UnsubscribeRequest request)
        {
            try
            {
                return await _SubscriptionService.UnsubscribeDevice(GetTaskParam, request);
            }
            catch(NtMblException ntex)
            {
                var r = new UnsubscribeResponse();
                r.Result = false;
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = ntex.Code, Message = ntex.Message } };
                return r;
            }
            catch (System.Exception ex)
            {
                var r = new UnsubscribeResponse();
                r.Result = false;
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = 500, Message = GetExceptionMessage(ex) } };
                return r;
            }
        } 
    }
}
