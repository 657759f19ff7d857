/*
 * Serves stock lists, detail and transactions by building SQL with the Query helper and running it
 * on the injected stocks repository. Each public method calls InitService first, so the repository
 * has the caller's language and network session before any query runs. Get and
 * GetStocksTransactions read rows, then may run a second count query against the same table and
 * copy its _COUNT into the response. GetStocksDetail only reads rows, from a table chosen by the
 * "id" parameter.
 */
using Microsoft.AspNetCore.Mvc;
using TalroVia.Helpers;
using TalroVia.Interfaces;
using TalroVia.Models;

namespace TalroVia.Services
{
  public class StocksService : BaseService, IStocksService
  {
    private readonly IStocksRepository _stockRepository;
        
    public StocksService(
        IStocksRepository stockRepository)
    {
      _stockRepository = stockRepository;   
    }

    public override void InitService(TaskParams taskParams)
    {
        base.InitService(taskParams);

        // The repository is set up again from Auth on every call, so each request's language and
        // session reach its queries.
        _stockRepository.SetLangPack(this.Auth.Lang);
        _stockRepository.SetNetSession(this.Auth.NetContextInfo);
    }

    public async Task<StocksGetResponse> Get(TaskParams taskParams)
    {
      InitService(taskParams);

             
      string query = Query.GenerateSelectQuery(typeof(Stock), _stockRepository.GetTableName(), false);
      
      StocksGetResponse ret = new StocksGetResponse()
      {
        Result = true,
        Data = _stockRepository.GetRecordsByQuery(query).ToArray()
      };

      // Count is left unset when the qpm.Count flag is off or Data is not assigned, and only the
      // first result row's _COUNT is used.
      if (Query.qpm.Count && ret.Data.isAssigned())
      {
        query = Query.GenerateCountQuery(typeof(Stock), _stockRepository.GetTableName());

        var res = _stockRepository.ExecuteCustomSQL(query);
        if (res.isAssigned() && res.Count() > 0)
          ret.Count = res.First()._COUNT;
      }
      return ret;
    }

    public async Task<ActionResult<StocksDetailResponse>> GetStocksDetail(TaskParams taskParams)
    {
      InitService(taskParams);
      var query = Query.GenerateSelectQuery(typeof(Stock), _stockRepository.GetDetailTable(Params.Get("id")), false);
      return new StocksDetailResponse()
      {
        Result = true,
        Data = _stockRepository.GetStocksDetail(query).ToArray()
      };
    }

    public async Task<ActionResult<StocksTransactionsResponse>> GetStocksTransactions(TaskParams taskParams)
    {
      InitService(taskParams);
      // The "StocksTransactionsPeriod" parameter becomes a period type, and both it and "id"
      // choose the transactions table.
      var query = Query.GenerateSelectQuery(typeof(StockTransaction),
       _stockRepository.GetTransactionsTable(Params.Get("id"), UtilityExtentions.GetTransactionsPeriodType(Params.Get("StocksTransactionsPeriod"))), false);

      StocksTransactionsResponse ret = new StocksTransactionsResponse()
      {
        Result = true,
        Data = _stockRepository.GetStocksTransactions(query).ToArray()
      };      

      if (Query.qpm.Count && ret.Data.isAssigned())
      {
        // The count query is built from the same id and period as the row query, so both read the
        // same table.
        query = Query.GenerateCountQuery(typeof(StockTransaction), _stockRepository.GetTransactionsTable(Params.Get("id"), UtilityExtentions.GetTransactionsPeriodType(Params.Get("StocksTransactionsPeriod"))));

        IEnumerable<dynamic> res = _stockRepository.ExecuteCustomSQL(query);
        if (res.isAssigned() && res.Count() > 0)
          ret.Count = res.First()._COUNT;
      }

      return ret;
    }

  }
}
