/*
 * Returns the inherited result fields plus an array of KullanpDTO records.
 */
using System.Runtime.Serialization;
using Dorlevel.Framework.SsoService.SsoContracts.DTO;

namespace Dorlevel.Framework.SsoService.SsoContracts.Response;

[DataContract]
public class GetAppLocalUserResponse:BaseResponse
{
    [DataMember]
    public KullanpDTO[] KullanpDtos { get; set; }
}
