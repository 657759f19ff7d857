/*
 * Carries the refresh token that a client sends to get new tokens.
 */
namespace TalroVia.Models;

public class RefreshTokenRequest
{
    public string RefreshToken { get; set; }
}
