/*
 * Response for stock detail requests, built on BaseMobileERPResponse over StockDetail.
 */
using System.Text.Json.Serialization;

namespace TalroVia.Models;

public class StocksDetailResponse : BaseMobileERPResponse<StockDetail>
{
}
