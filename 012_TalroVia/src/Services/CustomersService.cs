/*
 * Serves customer list, customer detail and customer transaction requests by building SQL with the
 * Query helper and running it through the customer repository. Each public method first calls
 * InitService so that Query, Params and Auth hold this request's state and the repository has its
 * language pack and session. It then builds a select query for a table source that the repository
 * supplies and returns the mapped rows. The list and transaction methods can also run a second
 * count query.
 */
using Dapper;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using TalroVia.Helpers;
using TalroVia.Interfaces;
using TalroVia.Models;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Threading.Tasks;

namespace TalroVia.Services
{
    public class CustomersService : BaseService, ICustomersService
    {
        private readonly ICustomersRepository _CustomerRepository;
        public CustomersService(ICustomersRepository CustomerRepository)
        {
            _CustomerRepository = CustomerRepository;
        }

        /// <summary>
        /// This must run before any query is built, because the later steps read Query, Params and
        /// Auth and the repository needs the language and session before it executes SQL.
        /// </summary>
        public override void InitService(TaskParams taskParams)
        {
            base.InitService(taskParams);
            _CustomerRepository.SetLangPack(Auth.Lang);
            _CustomerRepository.SetNetSession(Auth.NetContextInfo);
        }
        public async Task<CustomersGetResponse> Get(TaskParams taskParams)
        {
            InitService(taskParams);
            // When the request gives no sort, ascending ID is added, so the list has a fixed
            // order; a sort that the caller supplies is left as it is.
            if (Query.qpm.Sort.Count == 0)
            {
                Query.qpm.Sort.Add(new SortParam()
                {
                    Column = "ID",
                    SortType = SortParamType.ASC,
                    CheckFromProperty = true
                });
            }
            var query = Query.GenerateSelectQuery(typeof(Customer), _CustomerRepository.GetTableName());
            CustomersGetResponse response = new CustomersGetResponse()
            {
                Result = true,
                Data = _CustomerRepository.GetCustomers(query).ToArray()
            };
            // The count query runs only when the request asks for a count and the data is
            // assigned; otherwise Count keeps its default.
            if (Query.qpm.Count && response.Data.isAssigned())
            {
                query = Query.GenerateCountQuery(typeof(Customer), _CustomerRepository.GetTableName(), true);
                var countResult = _CustomerRepository.ExecuteCustomSQL(query);
                // Only the _COUNT field of the first returned row is read.
                if (countResult.isAssigned() && countResult.Count() > 0)
                    response.Count = countResult.First()._COUNT;
            }
            return response;
        }

        public async Task<ActionResult<CustomersDetailResponse>> GetCustomersDetail(TaskParams taskParams)
        {
            InitService(taskParams);
            // The table source is the repository's detail table for the request's "id" parameter.
            var query = Query.GenerateSelectQuery(typeof(Customer), _CustomerRepository.GetDetailTable(Params.Get("id")), false);
            return new CustomersDetailResponse()
            {
                Result = true,
                Data = _CustomerRepository.GetCustomersDetail(query).ToArray()
            };
        }

        public async Task<ActionResult<CustomersTransactionsResponse>> GetCustomersTransactions(TaskParams taskParams)
        {
            InitService(taskParams);
            // The table source depends on both "id" and the "CustomersTransactionsPeriod"
            // parameter, which GetTransactionsPeriodType maps to a period type.
            var query = Query.GenerateSelectQuery(typeof(CustomerTransaction), _CustomerRepository.GetTransactionsTable(Params.Get("id"), UtilityExtentions.GetTransactionsPeriodType(Params.Get("CustomersTransactionsPeriod"))), false);
            CustomersTransactionsResponse Result = new CustomersTransactionsResponse()
            {
                Result = true,
                Data = _CustomerRepository.GetCustomersTransactions(query).ToArray()
            };

            if (Query.qpm.Count && Result.Data.isAssigned())
            {
                // The count uses the same table source as the select above, so both queries cover
                // the same rows.
                query = Query.GenerateCountQuery(typeof(CustomerTransaction), _CustomerRepository.GetTransactionsTable(Params.Get("id"), UtilityExtentions.GetTransactionsPeriodType(Params.Get("CustomersTransactionsPeriod"))));
                IEnumerable<dynamic> countResult = _CustomerRepository.ExecuteCustomSQL(query);
                if (countResult.isAssigned() && countResult.Count() > 0)
                    Result.Count = countResult.First()._COUNT;
            }

            return Result;
        }
    }
}
