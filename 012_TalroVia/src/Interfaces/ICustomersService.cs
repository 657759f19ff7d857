/*
 * Customer service whose list, detail and transaction calls all take task parameters. The list
 * returns its response directly, while the other two wrap theirs in ActionResult.
 */
using Microsoft.AspNetCore.Mvc;
using TalroVia.Models;

namespace TalroVia.Interfaces
{
    public interface ICustomersService : IBaseService
    {
        Task<CustomersGetResponse> Get(TaskParams taskParams);

        Task<ActionResult<CustomersDetailResponse>> GetCustomersDetail(TaskParams taskParams);

        Task<ActionResult<CustomersTransactionsResponse>> GetCustomersTransactions(TaskParams taskParams);
    }
}
