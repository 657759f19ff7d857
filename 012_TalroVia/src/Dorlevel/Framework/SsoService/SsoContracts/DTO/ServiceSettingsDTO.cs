using System.Runtime.Serialization;

namespace Dorlevel.Framework.SsoService.SsoContracts.DTO;

/// <summary>
/// The SSO service's own configuration that clients ask for: the proxy they go out through.
/// </summary>
[DataContract]
public class ServiceSettingsDTO
{
    [DataMember]
    public ProxySettingsDTO ProxySettings { get; set; }
}

/// <summary>
/// UseDefaultProxy takes the system's proxy; otherwise ProxyAddress with Username and Password,
/// the password encrypted with <see cref="Security.CipherUtility"/>.
/// </summary>
[DataContract]
public class ProxySettingsDTO
{
    [DataMember]
    public bool UseDefaultProxy { get; set; }
    [DataMember]
    public string ProxyAddress { get; set; }
    [DataMember]
    public string Username { get; set; }
    [DataMember]
    public string Password { get; set; }
}
