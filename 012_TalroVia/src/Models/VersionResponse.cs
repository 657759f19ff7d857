/*
 * Response envelope whose payload is a VersionInfo.
 */
namespace TalroVia.Models
{
    public class VersionResponse: BaseMobileERPResponse<VersionInfo>
    {
    }
}
