/*
 * Holds the result code, message and confirm code that every response here inherits. The explicit
 * DataMember names keep the wire names fixed even if a property is renamed.
 */
using System.Runtime.Serialization;
using Dorlevel.Framework.SsoService.SsoContracts.Enums;

namespace Dorlevel.Framework.SsoService.SsoContracts.Response;

[DataContract]
public class BaseResponse
{
    [DataMember(Name = "ResultCode")]
	public ResultCodes ResultCode { get; set; }
	[DataMember(Name = "ResultMessage")]
	public string ResultMessage { get; set; }
	[DataMember(Name = "ConfirmCode")]
	public string ConfirmCode { get; set; }
}
