/*
 * Lists reports and returns one report's detail through the injected reports service. The detail
 * action is a POST that combines two inputs: the route Id, stored under "id" in the GetTaskParam
 * parameters, and a ReportDetailRequest body. Exceptions become a failed response carrying the
 * NtMblException code, or 500 for any other error.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalroVia.Interfaces;
using TalroVia.Models;
using System.Threading.Tasks;
namespace TalroVia.Controllers
{
    public class ReportsController : BaseController
    { 
        private readonly IReportsService _ReportsService;
        public ReportsController(IReportsService ReportService)
        { 
            _ReportsService = ReportService;
          
             
        }

        #region HttpPost

        /// <summary>
        /// Report list; only the caller parameters reach the service.
        /// </summary>
        [HttpGet]
        [Authorize] 
        public async Task<ActionResult<ReportsGetResponse>> Get()
        {
            try
            {
                return await _ReportsService.Get(GetTaskParam);
            }
            catch (NtMblException ntex)
            {
                var r = new ReportsGetResponse();
                r.Result = false;
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = ntex.Code, Message = ntex.Message } };
                return r;
            }
            catch (System.Exception ex)
            {
                var r = new ReportsGetResponse();
                r.Result = false;
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = 500, Message = ex.Message } };
                return r;
            }
        }

        /// <summary>
        /// Detail uses POST, which lets the ReportDetailRequest body travel alongside the Id from
        /// the path; GetReportsDetail receives both together.
        /// </summary>
        [HttpPost("{Id}")]
        [Authorize]
        public async Task<ActionResult<ReportsDetailResponse>> Post(string Id, [FromBody] ReportDetailRequest request)
        {
            try
            {
                var param = GetTaskParam;
                param.Add("id", Id);
                return await _ReportsService.GetReportsDetail(param, request);
            }
            catch (NtMblException ntex)
            {
                var r = new ReportsDetailResponse();
                r.Result = false;
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = ntex.Code, Message = ntex.Message } };
                return r;
            }
            catch (System.Exception ex)
            {
                var r = new ReportsDetailResponse();
                r.Result = false;
                // Other exceptions are returned with code 500 and ex.Message, in the same response
                // shape the service uses.
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = 500, Message = ex.Message } };
                return r;
            }
        }
         
        #endregion
    }
}
