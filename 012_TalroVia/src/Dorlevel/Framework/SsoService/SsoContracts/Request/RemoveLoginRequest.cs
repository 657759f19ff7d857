/*
 * Identifies the login to remove by UId, AppId, process id and SSOUserId, whose casing differs
 * from KullanpDTO.SsoUserId.
 */
using System.Runtime.Serialization;

namespace Dorlevel.Framework.SsoService.SsoContracts.Request;

[DataContract]
public class RemoveLoginRequest
{
    [DataMember]
    public string UId { get; set; }
    [DataMember]
    public int AppId { get; set; }
    [DataMember]
    public int Pid { get; set; }
    [DataMember]
    public int SSOUserId { get; set; }
}
