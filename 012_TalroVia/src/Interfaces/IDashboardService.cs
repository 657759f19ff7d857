/*
 * Dashboard service whose single call returns its response directly.
 */
using TalroVia.Models;

namespace TalroVia.Interfaces
{
    public interface IDashboardService : IBaseService
    {
        Task<DashboardGetResponse> Get(TaskParams taskParams);
    }
}
