/*
 * Check-login result: the inherited result fields plus the matched LoginDTO.
 */
using System.Runtime.Serialization;
using Dorlevel.Framework.SsoService.SsoContracts.DTO;

namespace Dorlevel.Framework.SsoService.SsoContracts.Response;

[DataContract]
public class CheckLoginResponse:BaseResponse
{
    [DataMember]
    public LoginDTO Login { get; set; }
}
