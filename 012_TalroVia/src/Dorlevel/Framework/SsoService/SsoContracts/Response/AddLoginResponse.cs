/*
 * Add-login result: the inherited result fields plus the stored LoginDTO and a license check
 * result.
 */
using System.Runtime.Serialization;
using Dorlevel.Framework.SsoService.SsoContracts.DTO;

namespace Dorlevel.Framework.SsoService.SsoContracts.Response;

[DataContract]
public class AddLoginResponse:BaseResponse
{
    [DataMember]
    public LoginDTO Login { get; set; }
    [DataMember]
    public LogoLicenseResultDTO LogoLicenseResult { get; set; }
}
