/*
 * Response envelope typed on Company; it adds no members.
 */
namespace TalroVia.Models
{
    public class GetCompaniesResponse : BaseMobileERPResponse<Company>
    {
    }
}
