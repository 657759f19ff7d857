/*
 * Response for stock movements, built on BaseMobileERPResponse over StockTransaction.
 */
using System.Text.Json.Serialization;

namespace TalroVia.Models;

public class StocksTransactionsResponse : BaseMobileERPResponse<StockTransaction>
{
}
