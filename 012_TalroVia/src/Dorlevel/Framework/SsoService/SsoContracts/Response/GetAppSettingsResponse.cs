/*
 * Returns the inherited result fields plus the requested application settings DTO.
 */
using System.Runtime.Serialization;
using Dorlevel.Framework.SsoService.SsoContracts.DTO;

namespace Dorlevel.Framework.SsoService.SsoContracts.Response;

[DataContract]
public class GetAppSettingsResponse:BaseResponse
{
    [DataMember]
    public SsoAppSettingsDTO AppSettingsDTO { get; set; }
}
