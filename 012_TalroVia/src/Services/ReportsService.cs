/*
 * Lists the available reports and runs a single report on request. Each public method first calls
 * InitService, which runs the base setup and then hands the caller's language pack and network
 * session to the report repository. Get builds a fixed list of four reports with localized texts
 * and applies the query's search, sort and count options. GetReportsDetail turns the id parameter
 * into a report type and lets ReportsDetailFactory choose the executer that produces the data.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalroVia.Helpers;
using TalroVia.Interfaces;
using TalroVia.Models;
using TalroVia.Models.Reports;
using System.Linq.Dynamic.Core;
using static TalroVia.Services.GlobalValues;

namespace TalroVia.Services
{
    public class ReportsService : BaseService, IReportsService
    {
        readonly IReportsRepository _ReportRepository;
        public ReportsService(IReportsRepository ReportRepository) : base()
        {
            _ReportRepository = ReportRepository;
        }

        /// <summary>
        /// The base setup runs first; the repository is then given the language and session taken
        /// from Auth.
        /// </summary>
        public override void InitService(TaskParams taskParams)
        {
            base.InitService(taskParams);
            _ReportRepository.SetLangPack(this.Auth.Lang);
            _ReportRepository.SetNetSession(this.Auth.NetContextInfo);
        }

        public async Task<ReportsGetResponse> Get(TaskParams taskParams)
        {
            InitService(taskParams);
            // Both texts of each report come from Auth.GetLang by text number and module, so they
            // follow the caller's language.
            var _response = new ReportsGetResponse()
            {
                Result = true,
                Data = new Report[] {
                    new Report(ReportDetailType.CustomerTransactions, Auth.GetLang(105 ,TemelsetModule.nmCari),  Auth.GetLang(111 ,TemelsetModule.nmFatura), ModuleNames.Customer, true),
                    new Report(ReportDetailType.StockTransactions, Auth.GetLang(19 ,TemelsetModule.nmStok),  Auth.GetLang(109 ,TemelsetModule.nmFatura), ModuleNames.Stock, true),
                    new Report(ReportDetailType.SalesOrder, Auth.GetLang(31 ,TemelsetModule.nmFatura), Auth.GetLang(683 ,TemelsetModule.nmFatura), ModuleNames.Order, true),
                    new Report(ReportDetailType.PurchaseOrder, Auth.GetLang(33 ,TemelsetModule.nmFatura), Auth.GetLang(683 ,TemelsetModule.nmFatura), ModuleNames.Order, true)
                }

            };

            //Filtering SearchText

            if (Query.qpm.SearchText.isAssigned())
                _response.Data = _response.Data.Where(report => report.Name.Contains(Query.qpm.SearchText, StringComparison.OrdinalIgnoreCase)).ToArray();

            // Sorting uses a dynamic LINQ string built from the query. It runs after search
            // filtering, so Count below holds only the reports that matched the search text.
            if (Query.qpm.Sort.Count > 0)
            {
                string dynamicSortExpression = Query.qpm.GetDynamicSortExpression();
                _response.Data = _response.Data.AsQueryable().OrderBy(dynamicSortExpression).ToArray();
            }

            if (Query.qpm.Count && _response.Data.isAssigned())
            {
                _response.Count = _response.Data.Length;
            }
            return _response;
        }

        public async Task<ActionResult<ReportsDetailResponse>> GetReportsDetail(TaskParams taskParams, ReportDetailRequest request)
        {
            InitService(taskParams);
            ReportDetail detail = new ReportDetail();
            // The id is read from the request parameters under the name "id".
            detail.id = Params.Get(nameof(detail.id));
            var executer = ReportsDetailFactory.GetReportExecuter(GetReportDetailTypeFromId(detail.id), _ReportRepository, this.Auth);
            detail.reportData = executer.Execute(request);
            return new ReportsDetailResponse()
            {
                Result = true,
                Data = new ReportDetail[] { detail }
            };
        }

        /// <summary>
        /// The report id string is converted to the report type enum. Only negative or non-numeric
        /// values are rejected here.
        /// </summary>
        ReportDetailType GetReportDetailTypeFromId(string pReportId)
        {
            int id = -1;
            // For example, "2" becomes report type 2, while "abc" fails parsing and "-3" stays
            // negative; both of these end in the exception.
            if (!int.TryParse(pReportId, out id))
                id = -1;
            if (id > -1)
            {
                return (ReportDetailType)id;
            }
            else
                throw new Exception("Invalid ReportId");
        }
    }
}
