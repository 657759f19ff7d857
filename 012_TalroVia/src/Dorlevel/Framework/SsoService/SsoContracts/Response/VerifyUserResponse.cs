/*
 * Verify-user result: the inherited result fields plus the verified SSO user DTO.
 */
using System.Runtime.Serialization;
using Dorlevel.Framework.SsoService.SsoContracts.DTO;

namespace Dorlevel.Framework.SsoService.SsoContracts.Response;

[DataContract]
public class VerifyUserResponse:BaseResponse
{
    [DataMember]
    public SsoUserDTO SsoUserDTO { get; set; }
}
