/*
 * Response for the stock list, built on BaseMobileERPResponse over Stock.
 */
namespace TalroVia.Models
{
    public class StocksGetResponse:BaseMobileERPResponse<Stock>
    {
    }
}
