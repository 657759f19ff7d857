/*
 * Issues a signed JWT access token, together with a random refresh token, for the username and
 * language in the request. The token is signed with HMAC-SHA256 using a key built from
 * AppSettings:Secret and carries the configured issuer and audience. Both expiry times are counted
 * from the same moment.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using Microsoft.IdentityModel.Tokens;
using TalroVia.Helpers;
using TalroVia.Interfaces;
using TalroVia.Models;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;

namespace TalroVia.Services
{
    public class TokenService : ITokenService
    {
        private readonly IConfiguration configuration;

        public TokenService(IConfiguration configuration)
        {
            this.configuration = configuration;
        }

        public Task<GenerateTokenResponse> GenerateToken(GenerateTokenRequest request)
        {
            var key = new SymmetricSecurityKey(Encoding.ASCII.GetBytes(configuration["AppSettings:Secret"]));

            // Local time from DateTime.Now is the base for notBefore and both expiries. For
            // example, with a 15-minute access timeout, a token issued at 10:00 expires at 10:15.
            var now = DateTime.Now;
            var expires = now.Add(TimeSpan.FromMinutes(ConstantHelper.AccessTokenTimeOutMinutes));
            var refreshExpires = now.Add(TimeSpan.FromMinutes(ConstantHelper.RefreshTokenTimeOutMinutes));

            var tokenDescriptor = new JwtSecurityToken(
                issuer: configuration["AppSettings:ValidIssuer"],
                audience: configuration["AppSettings:ValidAudience"],
                claims: new List<Claim>{
                    new Claim("userName", request.Username),
                    new Claim("lang", request.Lang)
                },
                notBefore: now,
                expires: expires,
                signingCredentials: new SigningCredentials(key, SecurityAlgorithms.HmacSha256) // hmacsha256
            );

            return Task.FromResult(new GenerateTokenResponse()
            {
                Token = new JwtSecurityTokenHandler().WriteToken(tokenDescriptor),
                TokenExpireDate = expires,
                RefreshToken = GenerateRefreshToken(),
                RefreshExpireDate = refreshExpires
            });
        }

        private string GenerateRefreshToken()
        {
            // 32 random bytes from the cryptographic generator are Base64-encoded into a
            // 44-character string ending in one '=' pad.
            var randomNumber = new byte[32];

            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(randomNumber);
                return Convert.ToBase64String(randomNumber);
            }
        }
    }
}
