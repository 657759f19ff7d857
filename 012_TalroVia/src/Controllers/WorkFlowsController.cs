/*
 * Serves four authorized workflow endpoints that pass the caller's task parameters to the injected
 * workflow service and return its response. The two endpoints that take a route id add it to those
 * parameters under the key "id" before the call. Each endpoint turns any exception into a response
 * of its own type with Result false and a single message. An NtMblException keeps its own code and
 * message, and any other exception gets code 500.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalroVia.Helpers;
using TalroVia.Interfaces;
using TalroVia.Models;

namespace TalroVia.Controllers
{
    public class WorkFlowsController : BaseController
    {
        /// <summary>
        /// Set once through the constructor; every action goes through it.
        /// </summary>
        private readonly IWorkFlowsService _WorkFlowsService;

        public WorkFlowsController(IWorkFlowsService WorkFlowsService)
        {
            _WorkFlowsService = WorkFlowsService;
        }

        [HttpGet]
        [Authorize]
        public async Task<ActionResult<WorkFlowsGetResponse>> Get()
        {
            try
            {
                // The service's response converts implicitly to the action result.
                return await _WorkFlowsService.Get(GetTaskParam);
            }
            catch (NtMblException ex)
            {
                // The failure goes back in the response body with Result false; no HTTP error
                // status is set here.
                return new WorkFlowsGetResponse
                {
                    Result = false,
                    Messages = new[] { new ResponseMessage { Code = ex.Code, Message = ex.Message } }
                };
            }
            catch (Exception ex)
            {
                // Any other exception is reported as code 500 with its raw message.
                return new WorkFlowsGetResponse
                {
                    Result = false,
                    Messages = new[] { new ResponseMessage { Code = 500, Message = ex.Message } }
                };
            }
        }

        /// <summary>
        /// A GET with a workflow id returns that workflow's detail; the GET without one returns the
        /// list.
        /// </summary>
        [HttpGet("{workflowId}")]
        [Authorize]
        public async Task<ActionResult<WorkFlowsDetailResponse>> Get(string workflowId)
        {
            try
            {
                TaskParams taskParams = GetTaskParam;
                // The route value travels inside the parameter set, not as a separate service
                // argument.
                taskParams.Add("id", workflowId);

                return await _WorkFlowsService.GetWorkFlowsDetail(taskParams);
            }
            catch (NtMblException ex)
            {
                return new WorkFlowsDetailResponse
                {
                    Result = false,
                    Messages = new[] { new ResponseMessage { Code = ex.Code, Message = ex.Message } }
                };
            }
            catch (Exception ex)
            {
                return new WorkFlowsDetailResponse
                {
                    Result = false,
                    Messages = new[] { new ResponseMessage { Code = 500, Message = ex.Message } }
                };
            }
        }

        /// <summary>
        /// The Id route segment binds to the Id parameter by name.
        /// </summary>
        [HttpGet("{Id}/report")]
        [Authorize]
        public async Task<ActionResult<WorkFlowsDetailReportResponse>> GetDetailReport(string Id)
        {
            try
            {
                TaskParams taskParams = GetTaskParam;
                taskParams.Add("id", Id);

                return await _WorkFlowsService.GetWorkFlowsDetailReport(taskParams);
            }
            catch (NtMblException ex)
            {
                return new WorkFlowsDetailReportResponse
                {
                    Result = false,
                    Messages = new[] { new ResponseMessage { Code = ex.Code, Message = ex.Message } }
                };
            }
            catch (Exception ex)
            {
                return new WorkFlowsDetailReportResponse
                {
                    Result = false,
                    Messages = new[] { new ResponseMessage { Code = 500, Message = ex.Message } }
                };
            }
        }

        [HttpPost("changeStatus")]
        [Authorize]
        public async Task<ActionResult<WorkFlowsChangeStatusResponse>> ChangeStatus([FromBody] WorkFlowsChangeStatusRequest request)
        {
            try
            {
                // The request body is passed on unchanged, alongside the task parameters.
                return await _WorkFlowsService.ChangeStatus(GetTaskParam, request);
            }
            catch (NtMblException ex)
            {
                return new WorkFlowsChangeStatusResponse
                {
                    Result = false,
                    Messages = new[] { new ResponseMessage { Code = ex.Code, Message = ex.Message } }
                };
            }
            catch (Exception ex)
            {
                // Unlike the other actions, the message text here comes from GetExceptionMessage
                // rather than from ex.Message.
                return new WorkFlowsChangeStatusResponse
                {
                    Result = false,
                    Messages = new[] { new ResponseMessage { Code = 500, Message = GetExceptionMessage(ex) } }
                };
            }
        }

    }
}
