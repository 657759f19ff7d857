/*
 * Provides the API version to any caller and the authenticated user's data to signed-in callers
 * through the injected public service. Any exception is wrapped in a failed response of the
 * matching type.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalroVia.Interfaces;
using TalroVia.Models;
using System.Threading.Tasks;
namespace TalroVia.Controllers
{
    /// <summary>
    /// The class route places these actions directly under api/v{version}/, so Version resolves to
    /// api/v{version}/Version, with the version segment bound through the apiVersion route
    /// constraint.
    /// </summary>
    [Route("api/v{version:apiVersion}")]
    public class PublicController : BaseController
    { 
        private readonly IPublicService _publicService;
        public PublicController(IPublicService publicService)
        { 
            _publicService = publicService; 
        }
         

        /// <summary>
        /// Open to anonymous callers; it takes no caller parameters.
        /// </summary>
        [HttpGet("Version")]
        [AllowAnonymous] 
        public async Task<ActionResult<VersionResponse>> Version()
        {
            try
            {
                return await _publicService.Version();
            }
            catch (NtMblException nmex)
            {
                var r = new VersionResponse();
                r.Result = false;
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = nmex.Code, Message = nmex.Message } };
                return r;
            }
            catch (System.Exception ex)
            {
                var r = new VersionResponse();
                r.Result = false;
                // Errors other than NtMblException use code 500, with text from
                // GetExceptionMessage.
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = 500, Message = GetExceptionMessage(ex) } };
                return r;
            }
        }

        [HttpGet("UserAuth")]
        [Authorize]
        public async Task<ActionResult<UserAuthResponse>> UserAuth()
        {
            try
            {
                // Passes AuthData rather than GetTaskParam, so the service works from the caller's
                // authentication data.
                return await _publicService.UserAuth(AuthData);
            }
            catch (NtMblException nmex)
            {
                var r = new UserAuthResponse();
                r.Result = false;
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = nmex.Code, Message = nmex.Message } };
                return r;
            }
            catch (System.Exception ex)
            {
                var r = new UserAuthResponse();
                r.Result = false;
                r.Messages = new ResponseMessage[] { new ResponseMessage { Code = 500, Message = GetExceptionMessage(ex) } };
                return r;
            }
        }
    }
}
