/*
 * Serves one dashboard report per request. Authorized callers name the report and the period in
 * the route api/v{version}/Dashboard/{reportName}/{period}, and both strings are added to the
 * TaskParams that IDashboardService receives. Errors return Result false: an NtMblException keeps
 * its own code, and any other exception becomes 500 with ex.Message.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalroVia.Interfaces;
using TalroVia.Helpers;
using TalroVia.Models;

namespace TalroVia.Controllers
{
    public class DashboardController : BaseController
    {

        private readonly IDashboardService _DashboardService;

        public DashboardController(IDashboardService DashboardService)
        {
            _DashboardService = DashboardService;
        }


        [HttpGet("{reportName}/{period}")]
        [Authorize]
        public async Task<ActionResult<DashboardGetResponse>> Get(string reportName, string period)
        {
            try
            {
                // The bag is read once and kept in a local because each read of GetTaskParam
                // creates a new one.
                var taskParams = GetTaskParam;
                taskParams.Add("reportName", reportName);
                taskParams.Add("period", period);
                return await _DashboardService.Get(taskParams);
            }
            catch (NtMblException nex)
            {

                return new DashboardGetResponse() { Result = false, Messages = new ResponseMessage[] { new ResponseMessage() { Code = nex.Code, Message = nex.Message } } };
            }
            catch (Exception ex)
            {
                return new DashboardGetResponse() { Result = false, Messages = new ResponseMessage[] { new ResponseMessage() { Code = 500, Message = ex.Message } } };
            }
        }
    }
}
