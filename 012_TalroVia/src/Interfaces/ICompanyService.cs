/*
 * Company operations: a synchronous list by user id, plus async listing and info calls driven by
 * task parameters.
 */
using Microsoft.AspNetCore.Mvc;
using TalroVia.Models;

namespace TalroVia.Interfaces
{
    public interface ICompanyService
    {
        List<Company> GetCompanyList(int pSSOUserId);

        Task<ActionResult<GetCompaniesResponse>> GetCompanies(TaskParams taskParams);

        Task<CompanyInfoResponse> CompanyInfo(TaskParams taskParams);
    }
}
