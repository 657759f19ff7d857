/*
 * Returns a daily summary of the kind named in the path, delegating to the injected summary
 * service and wrapping failures in a SummaryDailyResponse with Result false.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalroVia.Interfaces;
using TalroVia.Models;
using System.Threading.Tasks;

namespace TalroVia.Controllers
{
    public class SummaryController : BaseController
    { 
        private readonly ISummaryService _SummaryService;
        public SummaryController(ISummaryService SummaryService)
        {
            _SummaryService = SummaryService;

        }

        #region [HttpGet]

        [HttpGet("daily/{type}")]
        [Authorize]
        public async Task<ActionResult<SummaryDailyResponse>> Daily(string type)
        {
            try
            {
                var param = GetTaskParam; 
                // The type segment is stored under the key "id", not "type". A request to daily/x
                // reaches the service with id "x".
                param.Add("id", type);
                return await _SummaryService.Daily(param);
            }
            catch (NtMblException ntex)
            {
                var r = new SummaryDailyResponse();
                r.Result = false;
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = ntex.Code, Message = ntex.Message } };
                return r;
            }
            catch (System.Exception ex)
            {
                var r = new SummaryDailyResponse();
                r.Result = false;
                // Unexpected errors carry code 500 and ex.Message.
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = 500, Message = ex.Message } };
                return r;
            }
        }

        #endregion
    }
}
