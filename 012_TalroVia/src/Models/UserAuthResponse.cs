/*
 * Response for user rights, built on BaseMobileERPResponse over UserAuthInfo.
 */
using System.Text.Json.Serialization;

namespace TalroVia.Models;

public class UserAuthResponse : BaseMobileERPResponse<UserAuthInfo>
{
    
}
