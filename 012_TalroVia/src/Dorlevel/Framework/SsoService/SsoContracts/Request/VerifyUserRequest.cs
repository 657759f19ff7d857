/*
 * Carries the username, password and LoginType enum value used to verify a user with the SSO
 * service.
 */
using System.Runtime.Serialization;
using Dorlevel.Framework.SsoService.SsoContracts.Enums;

namespace Dorlevel.Framework.SsoService.SsoContracts.Request;

[DataContract]
public class VerifyUserRequest
{
    [DataMember]
    public string Username { get; set; }
    [DataMember]
    public string Password { get; set; }
    [DataMember]
    public LoginType LoginType { get; set; }
}
