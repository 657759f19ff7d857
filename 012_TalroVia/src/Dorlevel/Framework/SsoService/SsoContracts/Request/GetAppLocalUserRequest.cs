/*
 * Request envelope whose single member is the KullanpDTO sent with a local-user query.
 */
using System.Runtime.Serialization;
using Dorlevel.Framework.SsoService.SsoContracts.DTO;

namespace Dorlevel.Framework.SsoService.SsoContracts.Request;

[DataContract]
public class GetAppLocalUserRequest
{
    [DataMember]
    public KullanpDTO KullanpDTO { get; set; }
}
