/*
 * Workflow data access. The detail report takes a user id, company and id directly instead of a
 * query string.
 */
using TalroVia.Models;

namespace TalroVia.Interfaces
{
    public interface IWorkFlowsRepository : IGenericRepository<WorkFlow>, IBaseRepository
    {
        IEnumerable<WorkFlow> GetWorkFlows(string query);

        string GetDetailTable(string Id);

        IEnumerable<WorkFlowDetail> GetWorkFlowsDetail(string query);

        WorkFlowDetailReport GetWorkFlowsDetailReport(int pSSOUserId, string pCompany, string Id);
    }
}
