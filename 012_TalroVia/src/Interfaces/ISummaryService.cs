/*
 * Summary service exposing only the daily summary call.
 */
using TalroVia.Models;

namespace TalroVia.Interfaces
{
    public interface ISummaryService : IBaseService
    {
        Task<SummaryDailyResponse> Daily(TaskParams taskParams);
    }
}
