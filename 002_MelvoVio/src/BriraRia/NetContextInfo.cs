using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using Dorlevel.Framework.SsoService.SsoContracts.Security;

namespace BriraRia
{
    /// <summary>
    /// The ERP session of the calling user; NetDB opens its company database and registers the
    /// session from it.
    /// </summary>
    public class NetContextInfo
    {
        public int UserId { get; set; }
        public int BranchId { get; set; }
        public string UserName { get; set; }
        public string DbName { get; set; }
        public long BasisClassHandle { get; set; }
        public string WebSocketSessionID { get; set; }
        public int PID { get; set; }
        public DorlevelProgram DorlevelProgramId { get; set; }
        public DateTime LoginDate { get; set; }
        public int DorlevelUserId { get; set; }
        public int Dorlevel_UserGrp { get; set; }
        public int IsletmeKodu { get; set; }
        public int CariKulTipi { get; set; }
        public string Log_Tutulacak { get; set; }
        public int MuhKulTip { get; set; }
        public bool WorkPlaceVarMi { get; set; }
        public string IleriGuvenlikSistemi { get; set; }
        public int LanguageId { get; set; }
        public bool Merkezmi { get; set; }
        public bool EsnekYapVarMi { get; set; }
        public string NetKey { get; set; }
    }

    /// <summary>
    /// Reads the caller's session from the NetContextInfo header (Base64 of its JSON) into the
    /// request, where GetNetContextInfo finds it.
    /// </summary>
    public class NetContextAttribute : ActionFilterAttribute
    {
        public const string HeaderName = "NetContextInfo";

        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            var request = actionContext.Request;
            if (request.Headers.TryGetValues(HeaderName, out var values))
            {
                request.Properties[HeaderName] = JSonSerializer<NetContextInfo>.DeSerialize(values.First().Base64Decode());
            }
        }
    }

    /// <summary>
    /// Lets through only callers of the suite: the Trustedkey header must open, with the suite's
    /// cipher, to the trusted name. Others get 401.
    /// </summary>
    public class DorlevelTrustedAttribute : AuthorizationFilterAttribute
    {
        public const string HeaderName = "Trustedkey";
        public const string TrustedName = "DORLEVEL";

        public override void OnAuthorization(HttpActionContext actionContext)
        {
            string key = actionContext.Request.Headers.TryGetValues(HeaderName, out var values) ? values.First() : null;
            string name = null;
            try
            {
                name = CipherUtility.Decrypt<AesManaged>(key);
            }
            catch (Exception)
            {
            }

            if (string.IsNullOrEmpty(key) || name != TrustedName)
            {
                actionContext.Response = actionContext.Request.CreateErrorResponse(HttpStatusCode.Unauthorized, "Untrusted caller");
            }
        }
    }

    public static class NetContextExtensions
    {
        public static NetContextInfo GetNetContextInfo(this HttpRequestMessage request)
        {
            return request.Properties.TryGetValue(NetContextAttribute.HeaderName, out var info) ? (NetContextInfo)info : null;
        }
    }
}
