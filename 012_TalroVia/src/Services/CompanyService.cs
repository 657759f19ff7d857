/*
 * Serves company data for the caller through a repository. Each public entry point first calls
 * InitService, which passes the caller's language and network context from Auth to the repository
 * before any query runs. GetCompanies runs the repository's list SQL and groups the rows into
 * companies with branches. CompanyInfo returns the rows of the repository's info table.
 */
using Microsoft.AspNetCore.Mvc;
using TalroVia.Helpers;
using TalroVia.Interfaces;
using TalroVia.Models;
using System.Data;

namespace TalroVia.Services
{
    public class CompanyService : BaseService, ICompanyService
    {
        readonly ICompanyRepository _companyRepository;

        public CompanyService(ICompanyRepository companyRepository)
        {
            _companyRepository = companyRepository;
        }
        
        /// <summary>
        /// Runs base initialization before reading Auth, then gives its language and network
        /// context to the repository so that later queries use them.
        /// </summary>
        public override void InitService(TaskParams taskParams)
        {
            base.InitService(taskParams);
            _companyRepository.SetLangPack(Auth.Lang);
            _companyRepository.SetNetSession(Auth.NetContextInfo);
        }

        public async Task<ActionResult<GetCompaniesResponse>> GetCompanies(TaskParams taskParams)
        {
            InitService(taskParams);

            var response = new GetCompaniesResponse();

            if (Auth.isAssigned())
            {
                response.Data = GetCompanyList(Auth!.SSOUserId)?.ToArray();
                response.Result = true;
            }
            else
            {
                // Without an assigned Auth, Data stays unset and only Result reports the failure.
                response.Result = false;
            }

            return response;
        }

        /// <summary>
        /// Groups only consecutive rows with equal SIRKET, so the query must return them ordered by
        /// SIRKET. For rows A/1, A/2, B/3 it yields company A with branches 1 and 2 and company B
        /// with branch 3. Returns null rather than an empty list when no row comes back.
        /// </summary>
        public List<Company>? GetCompanyList(int pSSOUserId)
        {
            List<Company> _companies = new List<Company>();

            var _table = _companyRepository.ExecuteCustomSQL(_companyRepository.GetCompanyListSql(pSSOUserId));
            string _company_name = "";
            Company _company = null;
            
            foreach(var company in _table)
            {
                if (company.SIRKET != _company_name)
                {
                    _company_name = company.SIRKET;

                    _company = new Company()
                    {
                        Id = company.SIRKET,
                        Name = company.SIRKET
                    };

                    var branches = _company.Branches;

                    var branch = new Branch()
                    {
                        Id = company.SUBE_KODU.ToString(),
                        Name = company.UNVAN
                    };

                    branches.Add(branch);

                    _companies.Add(_company);
                }
                else
                {
                    // This row has the same SIRKET as the previous one, so its branch goes to the
                    // company created last.
                    var branches = _company.Branches;

                    var branch = new Branch()
                    {
                        Id = company.SUBE_KODU.ToString(),
                        Name = company.UNVAN
                    };

                    branches.Add(branch);
                }
            }

            if (_companies.Count > 0) { return _companies; } else { return null; }
        }

        public async Task<CompanyInfoResponse> CompanyInfo(TaskParams taskParams)
        {
            InitService(taskParams);

            string _companyInfoTable = _companyRepository.GetCompanyInfoTable();

            CompanyInfoResponse _response = new CompanyInfoResponse() 
            { 
                Result = true, 
                Data = _companyRepository.GetCompanyInfo(_companyInfoTable).ToArray() 
            };
            
            // Count is filled only when the query's qpm.Count flag is set and Data exists.
            if (Query.qpm.Count && _response.Data.isAssigned())
                _response.Count = _response.Data.Length;

            return _response;
        }
    }
}
