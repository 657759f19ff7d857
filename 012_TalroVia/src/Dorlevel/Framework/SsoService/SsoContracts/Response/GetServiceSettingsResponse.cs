using System.Runtime.Serialization;
using Dorlevel.Framework.SsoService.SsoContracts.DTO;

namespace Dorlevel.Framework.SsoService.SsoContracts.Response;

/// <summary>
/// Answer of GetServiceConfiguration: the service settings next to the result fields.
/// </summary>
[DataContract]
public class GetServiceSettingsResponse:BaseResponse
{
    [DataMember]
    public ServiceSettingsDTO ServiceSettings { get; set; }
}
