using TalroVia.Models;

namespace TalroVia.Interfaces
{
    /// <summary>
    /// Order data access: list and detail lookups that take a query string, plus string-returning
    /// members keyed by an order id.
    /// </summary>
    public interface IOrdersRepository : IGenericRepository<Order>, IBaseRepository
    {
        IEnumerable<Order> GetOrders(string query);

        string GetDetailTable(string Id);
        IEnumerable<OrderDetail> GetOrdersDetail(string query);


        string GetDetailReportTable(string Id);
    }
}
