/*
 * Company repository whose two string-returning members sit beside GetCompanyInfo, which takes a
 * query and yields CompanyInfo rows.
 */
using TalroVia.Models;

namespace TalroVia.Interfaces
{
    public interface ICompanyRepository : IGenericRepository<Company>, IBaseRepository
    {
        string GetCompanyListSql(int pSSOUserId);

        string GetCompanyInfoTable();

        IEnumerable<CompanyInfo> GetCompanyInfo(string query);
    }
}
