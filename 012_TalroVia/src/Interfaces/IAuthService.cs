/*
 * Authentication calls. A password login returns its response directly, while refresh-token login,
 * logout and company change return ActionResult-wrapped responses.
 */
using Microsoft.AspNetCore.Mvc;
using TalroVia.Models;

namespace TalroVia.Interfaces
{
    public interface IAuthService
    {
        Task<LoginResponse> LoginAsync(LoginRequest request);

        Task<ActionResult<LoginResponse>> LoginByRefrehTokenAsync(RefreshTokenRequest request);

        Task<ActionResult<LogoutResponse>> LogoutAsync(TaskParams taskParams);

        Task<ActionResult<LoginResponse>> ChangeCompanyAsync(TaskParams taskParams, ChangeCompanyRequest request);
    }
}
