/*
 * Response for report detail requests, built on BaseMobileERPResponse over ReportDetail.
 */
namespace TalroVia.Models;

public class ReportsDetailResponse : BaseMobileERPResponse<ReportDetail>
{
}
