/*
 * Serves customer data to authorized callers through three overloads of Get: the list, one
 * customer's detail by id, and that customer's transactions for a named period. Each overload
 * builds TaskParams from the session and query string, adds the route values under fixed keys and
 * hands them to ICustomersService. Failures return Result false: an NtMblException keeps its code,
 * and any other exception gets code 500 with only ex.Message, so inner exception text is left out
 * here.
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
    /// <summary>
    /// Without its own Route attribute the controller takes the inherited template, giving
    /// api/v{version}/Customers, /Customers/{Id} and /Customers/{Id}/transactions/{Period}.
    /// </summary>
    public class CustomersController : BaseController
    {

        private readonly ICustomersService _CustomersService;

        public CustomersController(ICustomersService CustomerService)
        {
            _CustomersService = CustomerService;
        }


        [HttpGet()]
        [Authorize]
        public async Task<ActionResult<CustomersGetResponse>> Get()
        {
            try
            {
                return await _CustomersService.Get(GetTaskParam);
            }
            catch (NtMblException nex)
            {

                return new CustomersGetResponse() { Result = false, Messages = new ResponseMessage[] { new ResponseMessage() { Code = nex.Code, Message = nex.Message } } };
            }
            catch (Exception ex)
            {
                return new CustomersGetResponse() { Result = false, Messages = new ResponseMessage[] { new ResponseMessage() { Code = 500, Message = ex.Message } } };
            }
        }

        [HttpGet("{Id}")]
        [Authorize]
        public async Task<ActionResult<CustomersDetailResponse>> Get(string Id)
        {
            try
            {
                // GetTaskParam builds a fresh bag on every read, so it is read once into a local.
                // Adding "id" to a second read would leave the bag that is passed on without it.
                var taskParams = GetTaskParam;
                taskParams.Add("id", Id);
                return await _CustomersService.GetCustomersDetail(taskParams);
            }
            catch (NtMblException nex)
            {

                return new CustomersDetailResponse() { Result = false, Messages = new ResponseMessage[] { new ResponseMessage() { Code = nex.Code, Message = nex.Message } } };
            }
            catch (Exception ex)
            {
                return new CustomersDetailResponse() { Result = false, Messages = new ResponseMessage[] { new ResponseMessage() { Code = 500, Message = ex.Message } } };
            }
        }

        [HttpGet("{Id}/transactions/{Period}")]
        [Authorize]
        public async Task<ActionResult<CustomersTransactionsResponse>> Get(string Id, string Period)
        {
            try
            {
                var taskParams = GetTaskParam;
                taskParams.Add("id", Id);
                // Period goes on as raw route text under the key CustomersTransactionsPeriod; no
                // parsing or validation happens here.
                taskParams.Add("CustomersTransactionsPeriod", Period);
                return await _CustomersService.GetCustomersTransactions(taskParams);
            }
            catch (NtMblException nex)
            {

                return new CustomersTransactionsResponse() { Result = false, Messages = new ResponseMessage[] { new ResponseMessage() { Code = nex.Code, Message = nex.Message } } };
            }
            catch (Exception ex)
            {
                return new CustomersTransactionsResponse() { Result = false, Messages = new ResponseMessage[] { new ResponseMessage() { Code = 500, Message = ex.Message } } };
            }
        }
    }
}
