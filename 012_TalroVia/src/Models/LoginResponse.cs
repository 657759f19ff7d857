/*
 * Login response envelope whose payload, LoginResultInfo, holds the access token, the refresh
 * token, both expiry dates and the companies the user can pick.
 */
namespace TalroVia.Models
{
    using System;
    using System.Collections.Generic;
    using System.Text.Json.Serialization;
    using TalroVia.Helpers;

    public class LoginResponse : BaseMobileERPResponse<LoginResultInfo>
    {
    }

    public class LoginResultInfo
    {
        [JsonPropertyName("token")]
        public string? Token { get; set; }

        /// <summary>
        /// Dates go through DorlevelDateTimeConverter, so their wire format is set there, not by
        /// the default.
        /// </summary>
        [JsonConverter(typeof(DorlevelDateTimeConverter))]
        [JsonPropertyName("expireDate")]
        public DateTime? expireDate { get; set; }

        [JsonPropertyName("refreshToken")]
        public string? refreshToken { get; set; }

        [JsonConverter(typeof(DorlevelDateTimeConverter))]
        [JsonPropertyName("refreshExpireDate")]
        public DateTime? refreshExpireDate { get; set; }

        [JsonPropertyName("companies")]
        public List<Company> Companies { get; set; }
        /// <summary>
        /// Companies starts as an empty list, so a result built in code serializes an empty array
        /// rather than null; incoming JSON with a companies value replaces the list.
        /// </summary>
        public LoginResultInfo()
        {
            Companies = new List<Company>();
        }

    }
}
