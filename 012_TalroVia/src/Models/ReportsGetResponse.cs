/*
 * Response for the report list, built on BaseMobileERPResponse over Report.
 */
using System.Text.Json.Serialization;

namespace TalroVia.Models;

public class ReportsGetResponse : BaseMobileERPResponse<Report>
{
}
