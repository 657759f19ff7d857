/*
 * Serves stock lists, single-stock detail and per-period transactions through the injected stocks
 * service. All three actions are named Get and differ only by route template: none, {Id}, and
 * {Id}/transactions/{Period}. Route values are added as strings to the GetTaskParam parameters
 * before the service call. Any exception is returned as a failed response of the action's type.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalroVia.Interfaces;
using TalroVia.Models;
using System.Threading.Tasks;
namespace TalroVia.Controllers
{
    public class StocksController : BaseController
    {
        /// <summary>
        /// Stocks service from dependency injection, used by every action.
        /// </summary>
        private readonly IStocksService _stocksService;
        public StocksController(IStocksService stockService)
        { 
            _stocksService = stockService;
        }

        #region [HttpGet]

        [HttpGet]
        [Authorize]
        public async Task<ActionResult<StocksGetResponse>> Get()
        {
            try
            {
                return await _stocksService.Get(GetTaskParam);
            }
            catch (NtMblException ntex)
            {
                // An NtMblException keeps its own code and message in the failed response.
                var r = new  StocksGetResponse();
                r.Result = false;
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = ntex.Code, Message = ntex.Message } };
                return r;
            }
            catch (System.Exception ex)
            {
                var r = new StocksGetResponse();
                r.Result = false;
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = 500, Message = ex.Message } };
                return r;
            }
        }

        [HttpGet("{Id}")]
        [Authorize] 
        public async Task<ActionResult<StocksDetailResponse>> Get(string Id)
        {
            try
            {
                var param = GetTaskParam;
                // Id goes under "id", the key the service reads to pick the stock.
                param.Add("id", Id);
                return await _stocksService.GetStocksDetail(param);
            }
            catch (NtMblException ntex)
            {
                var r = new StocksDetailResponse();
                r.Result = false;
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = ntex.Code, Message = ntex.Message } };
                return r;
            }
            catch (System.Exception ex)
            {
                var r = new StocksDetailResponse();
                r.Result = false;
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = 500, Message = ex.Message } };
                return r;
            }
        }

        [HttpGet("{Id}/transactions/{Period}")]
        [Authorize] 
        public async Task<ActionResult<StocksTransactionsResponse>> Get(string Id, string Period)
        {
            try
            {
                var param = GetTaskParam; 
                param.Add("id", Id);
                // Period gets its own key. A request to 42/transactions/30 gives id "42" and
                // StocksTransactionsPeriod "30", both passed on unparsed.
                param.Add("StocksTransactionsPeriod", Period);

                return await _stocksService.GetStocksTransactions(param);
            }
            catch (NtMblException ntex)
            {
                var r = new StocksTransactionsResponse();
                r.Result = false;
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = ntex.Code, Message = ntex.Message } };
                return r;
            }
            catch (System.Exception ex)
            {
                // Any other exception becomes code 500 with ex.Message, the same shape as the
                // other stock actions' errors.
                var r = new StocksTransactionsResponse();
                r.Result = false;
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = 500, Message = ex.Message } };
                return r;
            }
        }


        #endregion
    }
}
