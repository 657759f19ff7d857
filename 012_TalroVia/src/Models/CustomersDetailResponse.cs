/*
 * Response envelope typed on CustomerDetail; it adds no members.
 */
namespace TalroVia.Models
{
    public class CustomersDetailResponse : BaseMobileERPResponse<CustomerDetail>
    {
    }
}
