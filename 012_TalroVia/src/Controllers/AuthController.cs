/*
 * Exposes the sign-in endpoints: login and token refresh are open to anonymous callers, while
 * logout and company switching need an authorized caller. Those two actions pass the service a
 * TaskParams bag built from the bearer token and the query string. Every action forwards to
 * IAuthService and turns a thrown exception into a failed response body instead of an error
 * status. An NtMblException keeps its own code and message; any other exception becomes code 101,
 * or 500 for ChangeCompany, with the text from GetExceptionMessage.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalroVia.Interfaces;
using TalroVia.Helpers;
using TalroVia.Models;

namespace TalroVia.Controllers
{
    /// <summary>
    /// This route replaces the base controller's one and drops the [controller] segment, so the
    /// actions sit at api/v{version}/Login, /RefreshToken, /Logout and /ChangeCompany.
    /// </summary>
    [Route("api/v{version:apiVersion}")]
    public class AuthController : BaseController
    {
        private readonly IAuthService authService;

        public AuthController(IAuthService authService)
        {
            this.authService = authService;
        }
        [HttpPost("Login")]
        [AllowAnonymous]
        public async Task<ActionResult<LoginResponse>> LoginAsync([FromBody] LoginRequest request)
        {
            try
            {
                return await authService.LoginAsync(request);
            }
            catch (NtMblException nex)
            {

                // A caught failure still returns a normal LoginResponse with Result false, so
                // clients must check Result rather than the HTTP status.
                return new LoginResponse() { Result = false, Messages = new ResponseMessage[] { new ResponseMessage() { Code = nex.Code, Message = nex.Message } } };
            }
            catch (Exception ex)
            {
                return new LoginResponse() { Result = false, Messages = new ResponseMessage[] { new ResponseMessage() { Code = 101, Message = GetExceptionMessage(ex) } } };
            }
        }

        [HttpPost("RefreshToken")]
        [AllowAnonymous]
        public async Task<ActionResult<LoginResponse>> RefreshToken([FromBody] RefreshTokenRequest request)
        {
            try
            {
                return await authService.LoginByRefrehTokenAsync(request);
            }
            catch (NtMblException nex)
            {

                return new LoginResponse() { Result = false, Messages = new ResponseMessage[] { new ResponseMessage() { Code = nex.Code, Message = nex.Message } } };
            }
            catch (Exception ex)
            {
                return new LoginResponse() { Result = false, Messages = new ResponseMessage[] { new ResponseMessage() { Code = 101, Message = GetExceptionMessage(ex) } } };
            }
        }

        [HttpGet("Logout")]
        [Authorize]
        public async Task<ActionResult<LogoutResponse>> Logout()
        {
            try
            {
                // Reading GetTaskParam looks up the cached session for the bearer token and throws
                // if there is none; that throw happens inside the try and becomes a failed
                // LogoutResponse.
                return await authService.LogoutAsync(GetTaskParam);
            }
            catch (NtMblException nex)
            {

                return new LogoutResponse() { Result = false, Messages = new ResponseMessage[] { new ResponseMessage() { Code = nex.Code, Message = nex.Message } } };
            }
            catch (Exception ex)
            {
                return new LogoutResponse() { Result = false, Messages = new ResponseMessage[] { new ResponseMessage() { Code = 101, Message = GetExceptionMessage(ex) } } };
            }
        }

        [HttpPost("ChangeCompany")]
        [Authorize]
        public async Task<ActionResult<LoginResponse>> ChangeCompany([FromBody] ChangeCompanyRequest request)
        {
            try
            {
                return await authService.ChangeCompanyAsync(GetTaskParam, request);
            }
            catch (NtMblException nex)
            {
                return new LoginResponse() { Result = false, Messages = new ResponseMessage[] { new ResponseMessage() { Code = nex.Code, Message = nex.Message } } };
            }
            catch (Exception ex)
            {
                return new LoginResponse() { Result = false, Messages = new ResponseMessage[] { new ResponseMessage() { Code = 500, Message = GetExceptionMessage(ex) } } };
            }
        }
    }
}
