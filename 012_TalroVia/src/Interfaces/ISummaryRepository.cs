/*
 * Summary data access: a string for a type, and daily rows from a query.
 */
using TalroVia.Models;

namespace TalroVia.Interfaces
{
    public interface ISummaryRepository : IGenericRepository<SummaryInfo>, IBaseRepository
    {
        string GetDailyTable(string Type);

        IEnumerable<SummaryInfo> SummaryDaily(string query);
    }
}
