/*
 * Response envelope typed on CustomerTransaction; it adds no members.
 */
namespace TalroVia.Models
{
    public class CustomersTransactionsResponse : BaseMobileERPResponse<CustomerTransaction>
    {
    }
}
