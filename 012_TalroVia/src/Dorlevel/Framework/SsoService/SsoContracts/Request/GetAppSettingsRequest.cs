/*
 * Asks for application settings by key; AppId and SubAppId are nullable, so either may stay unset.
 */
using System.Runtime.Serialization;

namespace Dorlevel.Framework.SsoService.SsoContracts.Request;

[DataContract]
public class GetAppSettingsRequest
{
    [DataMember]
    public int? AppId { get; set; }
    [DataMember]
    public int? SubAppId { get; set; }
    [DataMember]
    public string SettingsKey { get; set; }
}
