/*
 * Builds the daily summary for the current caller. InitService passes the language and network
 * session from Auth to the repository. Daily then turns the table found for the request's id
 * parameter into an array of summary rows.
 */
using Microsoft.AspNetCore.Mvc;
using TalroVia.Helpers;
using TalroVia.Interfaces;
using TalroVia.Models;

namespace TalroVia.Services
{
    public class SummaryService : BaseService, ISummaryService
    {
        private readonly ISummaryRepository _summaryRepository;

        public SummaryService(ISummaryRepository summaryRepository)
        {
            _summaryRepository = summaryRepository;
        }

        public override void InitService(TaskParams taskParams)
        {
            base.InitService(taskParams);
            _summaryRepository.SetLangPack(Auth.Lang);
            _summaryRepository.SetNetSession(Auth.NetContextInfo);
        }

        public async Task<SummaryDailyResponse> Daily(TaskParams taskParams)
        {
            InitService(taskParams);            

            SummaryDailyResponse response = new SummaryDailyResponse()
            {
                Result = true,
                Data = _summaryRepository.SummaryDaily(_summaryRepository.GetDailyTable(Params.Get("id"))).ToArray()
            };

            // Count is filled only when the query asks for it through qpm.Count and Data is
            // assigned; otherwise it keeps its default.
            if (Query.qpm.Count && response.Data.isAssigned())
            {
                response.Count = response.Data.Length;
            }

            return response;
        }
    }
}
