/*
 * Builds a token response from a token generation request.
 */
using TalroVia.Models;

namespace TalroVia.Interfaces
{
    public interface ITokenService
    {
        Task<GenerateTokenResponse> GenerateToken(GenerateTokenRequest request);
    }
}
