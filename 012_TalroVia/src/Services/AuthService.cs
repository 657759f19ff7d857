/*
 * Handles two-step sign-in, token refresh, logout and company switching. A login without a company
 * checks credentials through SSOHelper or an IdmUserId match and returns that SSO user's
 * companies. A login with a company passes ValidateAuthInfos, gets access and refresh tokens from
 * the token service and passes them to OAuthManager. Logout and company change read Auth, so they
 * call InitService first.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalroVia.Helpers;
using TalroVia.Interfaces;
using TalroVia.Models;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;

namespace TalroVia.Services
{
    public class AuthService : BaseService, IAuthService
    {
        private readonly ITokenService _tokenService;
        private readonly ICompanyService _companyService;
        public AuthService(ITokenService tokenService, ICompanyService companyService,IBaseRepository baseRepository)
        {
            _tokenService = tokenService;
            _companyService = companyService;
        }

        /// <summary>
        /// A request with no AuthInfo is rejected with ArgumentNullException. The company may be
        /// absent, and whether it is set decides the branch taken in LoginAsyncInternal.
        /// </summary>
        public async Task<LoginResponse> LoginAsync(LoginRequest request)
        {

            LoginResponse response = new ();
            AuthInfo authInfo = request.AuthInfo;
            if (authInfo.isNotAssigned())
            {
                throw new ArgumentNullException("request");
            }
            return await LoginAsyncInternal(authInfo, request.Company);

        }
        /// <summary>
        /// An unassigned company runs the first step, which resolves the SSO user and lists
        /// companies. An assigned one runs the token step. Failures surface as exceptions, not as a
        /// false Result.
        /// </summary>
        public async Task<LoginResponse> LoginAsyncInternal(AuthInfo authInfo, Company company)
        {
            LoginResponse response = new();

            //Login
            if (company.isNotAssigned())
            {
                int SSOUserId = 0;
                if (authInfo.UserName.isNotAssigned())
                {
                    // Without a user name, the IdmUserId alone must map to an SSO user. A lookup
                    // result of 0 counts as no match and raises 104. Having neither a user name
                    // nor an IdmUserId raises 101.
                    if (authInfo.IdmUserId.isAssigned())
                    {
                        SSOUserId = IDMHelper.Self.CheckSSOUserIDMUserMatched(authInfo.IdmUserId);
                        if (SSOUserId == 0)
                        {
                            throw new NtMblException(104, "");
                        }
                    }
                    else
                    {
                        throw new NtMblException(101, authInfo.GetLang(1377, TemelsetModule.nmDorlevel));
                    }

                }
                else
                {
                    // A failed password check gives the same code and message as missing
                    // credentials.
                    var SSOuser = SSOHelper.VerifySSOUser(authInfo.UserName, authInfo.Password);
                    if (SSOuser.isAssigned())
                    {
                        SSOUserId = SSOuser.Id;
                    }
                    else
                    {
                        throw new NtMblException(101, authInfo.GetLang(1377, TemelsetModule.nmDorlevel));
                    }


                    //Şifre ve kullanıcı adı doğrulandıktan sonra IDM kullanıcısıyla eşleştirme yapılıyor.
                    IDMHelper.Self.MatchSSOUserByIDMUser(SSOUserId, authInfo.IdmUserName, authInfo.IdmUserId, authInfo.IdmUserName);
                }


                LoginResultInfo result = new();

                response.Result = true;
                response.Data = new LoginResultInfo[] { result };

                // No token is issued in this branch. The response carries only the companies found
                // for the resolved SSO user id.
                result.Companies = _companyService.GetCompanyList(SSOUserId);


            }
            else
            {
                if (ValidateAuthInfos(authInfo))
                {

                    // Tokens are issued for the auth info's IdmUserName and language, not for the
                    // SSO user name.
                    var tokenInfo = await _tokenService.GenerateToken(new GenerateTokenRequest
                    {
                        Username = authInfo.IdmUserName,
                        Lang = authInfo.Lang
                    });


                    LoginResultInfo result = new()
                    {
                        Token = tokenInfo.Token,
                        expireDate = tokenInfo.TokenExpireDate,
                        refreshToken = tokenInfo.RefreshToken,
                        refreshExpireDate = tokenInfo.RefreshExpireDate,
                    };
                    response.Result = true;
                    response.Data = new LoginResultInfo[] { result };
                    OAuthManager.Self.UpdateLoginResultInfo(authInfo, result);
                }
            }
            return response;
        }

        /// <summary>
        /// Runs the same token step as the company branch of LoginAsyncInternal. The auth info
        /// comes from the cache entry found by the refresh token rather than from the request.
        /// </summary>
        public async Task<ActionResult<LoginResponse>> LoginByRefrehTokenAsync(RefreshTokenRequest request)
        {
            var accessLogin = OAuthManager.Self.GetCachedDataByRefreshToken(request.RefreshToken);
            LoginResponse response = new();
            if (accessLogin.isNotAssigned())
            {
                // The fixed "ENUS" language is used because no cached auth info exists to supply
                // one.
                throw new NtMblException(103, LanguagesHelper.GetLang("ENUS", 7516, TemelsetModule.nmDorlevel));
               
            }

            if (ValidateAuthInfos(accessLogin))
            {

                var tokenInfo = await _tokenService.GenerateToken(new GenerateTokenRequest
                {
                    Username = accessLogin.IdmUserName,
                    Lang = accessLogin.Lang
                });


                LoginResultInfo result = new()
                {
                    Token = tokenInfo.Token,
                    expireDate = tokenInfo.TokenExpireDate,
                    refreshToken = tokenInfo.RefreshToken,
                    refreshExpireDate = tokenInfo.RefreshExpireDate,
                };
                response.Result = true;
                response.Data = new LoginResultInfo[] { result };
                OAuthManager.Self.UpdateLoginResultInfo(accessLogin, result);
            }
            return response;
        }

        public async Task<ActionResult<LogoutResponse>> LogoutAsync(TaskParams taskParams)
        {
            // Auth is set only by InitService, so InitService must run before the check below.
            InitService(taskParams);

            LogoutResponse response = new LogoutResponse();
            if (Auth.isAssigned())
            {
                var jwt = new JwtSecurityTokenHandler().ReadToken(Auth.LoginResultInfo.Token);
                OAuthManager.Self.LogOff(Auth);
                response.Result = true;
            }
            else
            {
                // With no auth item, nothing is logged off and false is returned instead of an
                // exception.
                response.Result = false;
            }

            return response;
        }

        #region private

        /// <summary>
        /// The lock is static, so it is shared by every AuthService instance and validations from
        /// concurrent requests run one at a time.
        /// </summary>
        static object lockObject = new object();
        private bool ValidateAuthInfos(AuthInfo authInfo)
        {
            lock (lockObject)
            {
                // The subscription is checked first, so without one no cached or fresh OAuth login
                // is attempted.
                if (!SSOHelper.CustomerHasSubscription())
                {
                    throw new NtMblException(105, authInfo.GetLang(7514, TemelsetModule.nmDorlevel));
                }

                var AccessLogin = OAuthManager.Self.CachedData(authInfo);
                // A fresh OAuthManager.LogIn runs when nothing is cached for this auth info or
                // when CheckIDMTokenEveryRequest is on. Otherwise the cached login is accepted as
                // is.
                if (AccessLogin.isNotAssigned() || ServiceParamManager.Self.Param.CheckIDMTokenEveryRequest)
                {
                    BaseMobileERPResponse<OAuthItem> result = OAuthManager.Self.LogIn(authInfo);
                    if (!result.Result)
                    {
                        throw new NtMblException(101, authInfo.GetLang(7515, TemelsetModule.nmDorlevel));
                    }

                    OAuthItem firstLogin = result.Data[0];
                }
            }

            return true;
        }

        public async Task<ActionResult<LoginResponse>> ChangeCompanyAsync(TaskParams taskParams,ChangeCompanyRequest request)
        {
            InitService(taskParams);
            // Logs off the current session. Auth stays loaded and is reused below.
            await LogoutAsync(taskParams);

            // The new company is also passed as the argument. When it is assigned,
            // LoginAsyncInternal takes the token branch and issues new tokens for the same Auth.
            Auth.Company = request.Company;
            return await LoginAsyncInternal(Auth, request.Company);
        }

        #endregion private
    }
}
