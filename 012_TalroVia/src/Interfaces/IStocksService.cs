/*
 * Stock service. The list returns its response directly, while detail and transactions wrap theirs
 * in ActionResult.
 */
using Microsoft.AspNetCore.Mvc;
using TalroVia.Models;

namespace TalroVia.Interfaces
{
    public interface IStocksService : IBaseService
    {
        Task<StocksGetResponse> Get(TaskParams taskParams);

        Task<ActionResult<StocksDetailResponse>> GetStocksDetail(TaskParams taskParams);

        Task<ActionResult<StocksTransactionsResponse>> GetStocksTransactions(TaskParams taskParams);
    }
}
