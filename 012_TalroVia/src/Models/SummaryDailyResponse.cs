/*
 * Daily summary response, built on BaseMobileERPResponse over SummaryInfo.
 */
using System.Text.Json.Serialization;

namespace TalroVia.Models
{
    public class SummaryDailyResponse : BaseMobileERPResponse<SummaryInfo>
    {
    }

}
