/*
 * A username and language go in; an access token and a refresh token come back, each with its own
 * expiry date.
 */
namespace TalroVia.Models
{
    public class GenerateTokenRequest
    {
        public string Username { get; set; }
        public string Lang { get; set; }
    }
    public class GenerateTokenResponse
    {
        public string Token { get; set; }
        public DateTime TokenExpireDate { get; set; }
        public string RefreshToken { get; set; }
        public DateTime RefreshExpireDate { get; set; }
    }
}
