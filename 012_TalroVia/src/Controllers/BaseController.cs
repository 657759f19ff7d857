/*
 * Shared base for the API controllers. It supplies the default route api/v{version}/[controller]
 * and turns the bearer token of the current request into a cached session object. It then packs
 * that session, together with the parsed query string, into a TaskParams bag that the actions hand
 * to their services. The property getters do their work on each read, so every access parses the
 * query again and repeats the token lookup.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using TalroVia.Helpers;
using TalroVia.Services;
using TalroVia.Models;

namespace TalroVia.Controllers
{
    [Route("api/v{version:apiVersion}/[controller]")]
    [ApiController]
    public class BaseController : ControllerBase
    {
        protected OAuthItem AuthData
        {
            get
            {
                // The token is the text after the first space of the header, and the scheme word
                // is not checked. "Bearer abc" gives "abc", while "Bearer" alone, or "Bearer  abc"
                // with two spaces, gives no token and ends in the denial below.
                string authorization = Request.Headers.Authorization[0];
                if (authorization.isAssigned())
                {
                    var authorizationParts = authorization.Split(" ");
                    if (authorizationParts.Length > 1)
                    {
                        var accessToken = authorizationParts[1];
                        if (accessToken.isAssigned())
                        {
                            var auth = OAuthManager.Self.CachedData(accessToken);
                            if (auth.isAssigned())
                            {
                                if (ServiceParamManager.Self.Param.CheckIDMTokenEveryRequest)
                                {
                                    throw new NtMblException(500, "IDM oturumu doğrulanamadı");
                                }
                                else
                                {
                                    // When the per-request check is off, a cached session is
                                    // accepted only if it carries NetContextInfo; otherwise a
                                    // localized 500 error is thrown.
                                    if (auth.NetContextInfo.isNotAssigned())
                                    {
                                        throw new NtMblException(500, auth.GetLang(7484, TemelsetModule.nmDorlevel));
                                    }
                                }


                                return auth;
                            }
                        }
                    }
                }
                throw new NtMblException(500, "Authorization has been denied for this request");
            }
        }
        /// <summary>
        /// Authenticated variant of GetUnAuthTaskParam: the same "query" entry plus the session
        /// under "auth". When AuthData throws, no bag is returned.
        /// </summary>
        protected TaskParams GetTaskParam
        {
            get
            {
                var toRet = GetUnAuthTaskParam;
                toRet.Add("auth", AuthData);
                return toRet;
            }
        }
        protected TaskParams GetUnAuthTaskParam
        {
            get
            {
                var toRet = new TaskParams();
                var qmMgr = new QueryManager();
                qmMgr.LoadQueryParams(Request);
                toRet.Add("query", qmMgr);
                return toRet;
            }
        }
        protected string GetExceptionMessage(Exception ex)
        {
            StringBuilder str = new StringBuilder();
            // Produces "Exception : X InnerException : Y" and drops a part whose message is empty;
            // only one level of inner exception is read.
            if (ex.isAssigned() && !string.IsNullOrEmpty(ex.Message))
            { str.Append("Exception : " + ex.Message); }
            if (ex.InnerException.isAssigned() && !string.IsNullOrEmpty(ex.InnerException.Message))
            { str.Append(" InnerException : " + ex.InnerException.Message); }
            return str.ToString();
        }
    }
}
