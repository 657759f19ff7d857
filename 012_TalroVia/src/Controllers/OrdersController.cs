/*
 * Serves order data: a list, a single order and an order detail report, each delegated to the
 * injected orders service. The detail actions add the route Id to the GetTaskParam parameters
 * under "id" before the call. Failures come back as a response of the action's own type with
 * Result false and one message. That message uses the NtMblException code, or 500 for anything
 * else.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalroVia.Interfaces;
using TalroVia.Models;
using System.Threading.Tasks;
namespace TalroVia.Controllers
{
    public class OrdersController : BaseController
    { 
        /// <summary>
        /// Orders service from dependency injection, shared by all three actions.
        /// </summary>
        private readonly IOrdersService _OrdersService;
        public OrdersController(IOrdersService OrderService)
        { 
            _OrdersService = OrderService;
             
        }
        #region [Httpget]

        [HttpGet]
        [Authorize] 
        public async Task<ActionResult<OrdersGetResponse>> Get()
        {
            try
            {
                return await _OrdersService.Get(GetTaskParam);
            }
            catch (NtMblException ntex)
            {
                var r = new OrdersGetResponse();
                r.Result = false;
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = ntex.Code, Message = ntex.Message } };
                return r;
            }
            catch (System.Exception ex)
            {
                var r = new OrdersGetResponse();
                r.Result = false;
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = 500, Message = ex.Message } };
                return r;
            }
        }

        /// <summary>
        /// Both Get overloads share a name; the {Id} route template is what separates this one from
        /// the list action.
        /// </summary>
        [HttpGet("{Id}")]
        [Authorize] 
        public async Task<ActionResult<OrdersDetailResponse>> Get(string Id)
        {
            try
            {
                var param = GetTaskParam;
                // For a request to 15, the service receives id "15" as a string; no parsing or
                // validation happens in the controller.
                param.Add("id", Id);
                return await _OrdersService.GetOrdersDetail(param);
            }
            catch (NtMblException ntex)
            {
                var r = new OrdersDetailResponse();
                r.Result = false;
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = ntex.Code, Message = ntex.Message } };
                return r;
            }
            catch (System.Exception ex)
            {
                var r = new OrdersDetailResponse();
                r.Result = false;
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = 500, Message = ex.Message } };
                return r;
            }
            
        }


        /// <summary>
        /// Detail report for one order, reached by GET {Id}/detailReport, with Id stored under "id"
        /// as in the detail action.
        /// </summary>
        [HttpGet("{Id}/detailReport")]
        [Authorize]
        public async Task<ActionResult<OrdersDetailReportResponse>> GetDetailReport(string Id)
        {
            try
            {
                var param = GetTaskParam;
                param.Add("id", Id);
                return await _OrdersService.GetOrderDetailReport(param);
            }
            catch (NtMblException ntex)
            {
                var r = new OrdersDetailReportResponse();
                r.Result = false;
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = ntex.Code, Message = ntex.Message } };
                return r;
            }
            catch (System.Exception ex)
            {
                // Generic failures use code 500 with ex.Message, matching the other order actions.
                var r = new OrdersDetailReportResponse();
                r.Result = false;
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = 500, Message = ex.Message } };
                return r;
            }

        }

        #endregion
    }
}
