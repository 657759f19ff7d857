/*
 * Serves the company list and the current company's details to authorized callers, passing each
 * request's TaskParams to ICompanyService. A failure comes back as a response with Result false.
 * An NtMblException keeps its code and message, and any other exception gets code 500 with the
 * text from GetExceptionMessage.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using TalroVia.Helpers;
using TalroVia.Interfaces;
using TalroVia.Models;
using TalroVia.Services;

namespace TalroVia.Controllers
{
    /// <summary>
    /// With this route the list is at api/v{version}/Companies, because "[controller]" in the
    /// action template expands to the controller name, and the details are at
    /// api/v{version}/CompanyInfo.
    /// </summary>
    [Route("api/v{version:apiVersion}")]
    public class CompaniesController : BaseController
    {
        private readonly ICompanyService _companyService;

        public CompaniesController(ICompanyService companyService)
        {
            _companyService = companyService;
        }

        [HttpGet("[controller]")]
        [Authorize]
        public async Task<ActionResult<GetCompaniesResponse>> Get()
        {
            try
            {
                return await _companyService.GetCompanies(GetTaskParam);
            }
            catch (NtMblException nex)
            {

                return new GetCompaniesResponse() { Result = false, Messages = new ResponseMessage[] { new ResponseMessage() { Code = nex.Code, Message = nex.Message } } };
            }
            catch (Exception ex)
            {
                return new GetCompaniesResponse() { Result = false, Messages = new ResponseMessage[] { new ResponseMessage() { Code = 500, Message = GetExceptionMessage(ex) } } };
            }
        }


        [HttpGet("CompanyInfo")]
        [Authorize]
        public async Task<ActionResult<CompanyInfoResponse>> CompanyInfo()
        {
            try
            {
                // No id is taken from the route; the service receives only the auth and query
                // entries of GetTaskParam.
                return await _companyService.CompanyInfo(GetTaskParam);
            }
            catch (NtMblException nex)
            {

                return new CompanyInfoResponse() { Result = false, Messages = new ResponseMessage[] { new ResponseMessage() { Code = nex.Code, Message = nex.Message } } };
            }
            catch (Exception ex)
            {
                return new CompanyInfoResponse() { Result = false, Messages = new ResponseMessage[] { new ResponseMessage() { Code = 500, Message = GetExceptionMessage(ex) } } };
            }
        }
    }
}
