/*
 * Turns a report detail request into a string result.
 */
using TalroVia.Models;

namespace TalroVia.Interfaces
{
    public interface IReportExecuter
    {
        string Execute(ReportDetailRequest request);
    }
}
