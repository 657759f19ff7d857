/*
 * Stock data access. String-returning members take a stock id, plus a period for transactions, and
 * the Get members take a query string.
 */
using TalroVia.Models;

namespace TalroVia.Interfaces
{
    public interface IStocksRepository : IGenericRepository<Stock>, IBaseRepository
    {
        string GetDetailTable(string Id);

        IEnumerable<StockDetail> GetStocksDetail(string query);

        string GetTransactionsTable(string Id, TransactionsPeriod PeriodType);


        IEnumerable<StockTransaction> GetStocksTransactions(string query);
    }
}
