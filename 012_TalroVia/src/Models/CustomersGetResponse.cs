/*
 * Response envelope typed on Customer; it adds no members.
 */
namespace TalroVia.Models
{
    public class CustomersGetResponse : BaseMobileERPResponse<Customer>
    {
    }
}
