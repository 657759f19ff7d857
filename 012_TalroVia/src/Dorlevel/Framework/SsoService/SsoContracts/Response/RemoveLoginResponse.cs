/*
 * Remove-login result adds nothing, so callers read only the inherited result fields.
 */
using System.Runtime.Serialization;

namespace Dorlevel.Framework.SsoService.SsoContracts.Response;

[DataContract]
public class RemoveLoginResponse:BaseResponse
{
    	
}
