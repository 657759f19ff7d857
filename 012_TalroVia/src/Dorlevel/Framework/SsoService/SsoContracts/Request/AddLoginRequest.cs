/*
 * Request envelope whose only member is the LoginDTO for a login being added.
 */
using System.Runtime.Serialization;
using Dorlevel.Framework.SsoService.SsoContracts.DTO;

namespace Dorlevel.Framework.SsoService.SsoContracts.Request;

[DataContract]
public class AddLoginRequest
{
    [DataMember]
    public LoginDTO AddLoginDTO { get; set; }
}
