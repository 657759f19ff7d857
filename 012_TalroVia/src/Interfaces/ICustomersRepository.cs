/*
 * Customer data access. String-returning members take a customer id, plus a period for
 * transactions, and the Get members take a query string and return customers, details or
 * transactions.
 */
using TalroVia.Models;

namespace TalroVia.Interfaces
{
    public interface ICustomersRepository : IGenericRepository<Customer>, IBaseRepository
    {
        IEnumerable<Customer> GetCustomers(string query);

        string GetDetailTable(string Id);

        IEnumerable<CustomerDetail> GetCustomersDetail(string query);

        string GetTransactionsTable(string Id, TransactionsPeriod PeriodType);


        IEnumerable<CustomerTransaction> GetCustomersTransactions(string query);
    }
}
