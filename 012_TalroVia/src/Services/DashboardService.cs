/*
 * Serves dashboard report data: Get reads the report name and period from the request parameters,
 * turns the name into a DashboardType and has DashboardFactory build an executer over the
 * repository and the caller's Auth. The executer's list result becomes the response array.
 * InitService must run first so that Params and Auth are filled.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.IdentityModel.Tokens;
using TalroVia.Helpers;
using TalroVia.Interfaces;
using TalroVia.Models;
using TalroVia.Models.Reports;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TalroVia.Services
{
    public class DashboardService: BaseService, IDashboardService
    {
        private readonly IDashboardRepository _DashboardRepository;
        public DashboardService(IDashboardRepository DashboardRepository)
        {
            this._DashboardRepository = DashboardRepository;
        }

        /// <summary>
        /// Hizmetin parametrelerini vs ayarlayacak. Diğer metodlarda kullanıyor.
        /// </summary>
        /// <param name="taskParams"></param>
        public override void InitService(TaskParams taskParams)
        {
            // After the base setup, the repository gets the language pack and session from Auth,
            // so its later queries in this request use the caller's language and session.
            base.InitService(taskParams);
            _DashboardRepository.SetLangPack(Auth.Lang);
            _DashboardRepository.SetNetSession(Auth.NetContextInfo);
        }

        /// <summary>
        /// Hizmet gereği burası çalışacak.
        /// </summary>
        /// <param name="taskParams"></param>
        /// <returns></returns>
        public async Task<DashboardGetResponse> Get(TaskParams taskParams)
        {
            InitService(taskParams);

            string reportName = Params.Get("reportName");
            // The raw period text is mapped by UtilityExtentions before it reaches the executer.
            DashboardPeriod period = UtilityExtentions.GetDashboardPeriodType(Params.Get("period"));
            var executer = DashboardFactory.GetDashboardExecuter(GetDashboardTypeByName(reportName), _DashboardRepository, Auth);
            // The executer's result is cast to List<object> and copied into the response array.
            var response = executer.Execute(period);

            return new DashboardGetResponse
            {
                Result = true,
                Data = ((List<object>)response).ToArray()
            };
        }

        /// <summary>
        /// Enum.TryParse matches member names case-sensitively, such as HighestSalesPrice. A name
        /// that matches no member throws "Invalid ReportId", so Get stops before any executer is
        /// built.
        /// </summary>
        private DashboardType GetDashboardTypeByName(string pReportId)
        {
            var type = DashboardType.HighestSalesPrice;
            if (!Enum.TryParse(pReportId, out type))
            {
                throw new Exception("Invalid ReportId");
            }
            return type;
        }

    }
}
