/*
 * Returns the inherited result fields plus an array of license summaries.
 */
using System.Runtime.Serialization;
using Dorlevel.Framework.SsoService.SsoContracts.DTO;

namespace Dorlevel.Framework.SsoService.SsoContracts.Response;

[DataContract]
public class GetLicensesResponse:BaseResponse
{
    [DataMember]
    public LicenseSummaryDTO[] LicenseSummaries { get; set; }
}
