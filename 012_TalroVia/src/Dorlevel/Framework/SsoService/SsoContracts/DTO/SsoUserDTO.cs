using System.Runtime.Serialization;

namespace Dorlevel.Framework.SsoService.SsoContracts.DTO;

/// <summary>
/// A verified SSO user, returned by VerifyUser inside VerifyUserResponse.
/// </summary>
[DataContract]
public class SsoUserDTO
{
    [DataMember]
    public int Id { get; set; }
    [DataMember]
    public string Username { get; set; }
    [DataMember]
    public string Password { get; set; }
    [DataMember]
    public string DomainUserName { get; set; }
    [DataMember]
    public string NameSurname { get; set; }
    [DataMember]
    public string UserSid { get; set; }
    [DataMember]
    public bool IsAdmin { get; set; }
    [DataMember]
    public bool LocalDataProcessed { get; set; }
    [DataMember]
    public bool IsEnabled { get; set; }
    [DataMember]
    public int WFUserId { get; set; }
    [DataMember]
    public string Email { get; set; }
    [DataMember]
    public bool ChangePass { get; set; }
    [DataMember]
    public int UserType { get; set; }
    [DataMember]
    public string MobilePhone { get; set; }
}
