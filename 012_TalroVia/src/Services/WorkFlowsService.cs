/*
 * Serves workflow lists, details, a detail report and status changes. Each public method first
 * calls InitService so that the base state (Auth, Query, Params) and the repository's language
 * pack and session are set. It then builds SQL or calls the repository or the REST manager, and
 * wraps the outcome in a response with Result set to true.
 */
using Microsoft.AspNetCore.Mvc;
using TalroVia.Interfaces;
using TalroVia.Models;
using TalroVia.Helpers;

namespace TalroVia.Services
{
    public class WorkFlowsService : BaseService, IWorkFlowsService
    {
        private readonly IWorkFlowsRepository _WorkFlowsRepository;

        public WorkFlowsService(IWorkFlowsRepository WorkFlowRepository)
        {
            _WorkFlowsRepository = WorkFlowRepository;
        }

        public override void InitService(TaskParams taskParams)
        {
            // The base setup must run first, because the next two lines read Auth to configure the
            // repository.
            base.InitService(taskParams);
            _WorkFlowsRepository.SetLangPack(Auth.Lang);
            _WorkFlowsRepository.SetNetSession(Auth.NetContextInfo);
        }

        public async Task<WorkFlowsGetResponse> Get(TaskParams taskParams)
        {
            InitService(taskParams);
            string sql = Query.GenerateSelectQuery(typeof(WorkFlow), _WorkFlowsRepository.GetTableName(), false);
            var result = new WorkFlowsGetResponse() { Result = true, Data = _WorkFlowsRepository.GetWorkFlows(sql).ToArray() };
            // A second query fetches the count only when the query parameters ask for one and rows
            // came back; if that query returns no rows, Count keeps its default.
            if (Query.qpm.Count && result.Data.isAssigned())
            {
                sql = Query.GenerateCountQuery(typeof(WorkFlow), _WorkFlowsRepository.GetTableName(), true);
                var countResult = _WorkFlowsRepository.ExecuteCustomSQL(sql);
                if (countResult.isAssigned() && countResult.Count() > 0)
                    result.Count = countResult.First()._COUNT;
            }
            return result;
        }
        public async Task<ActionResult<WorkFlowsDetailResponse>> GetWorkFlowsDetail(TaskParams taskParams)
        {
            InitService(taskParams);
            // The table name comes from the "id" parameter, so the same select generator targets
            // the detail table for that workflow.
            var sql = Query.GenerateSelectQuery(typeof(WorkFlow), _WorkFlowsRepository.GetDetailTable(Params.Get("id")), false);
            return new WorkFlowsDetailResponse() { Result = true, Data = _WorkFlowsRepository.GetWorkFlowsDetail(sql).ToArray() };
        }

        public async Task<ActionResult<WorkFlowsDetailReportResponse>> GetWorkFlowsDetailReport(TaskParams taskParams)
        {
            InitService(taskParams);
            string id = Params.Get("id");
            // The report is scoped to the caller's SSO user id and company as well as the id, and
            // the single result becomes a one-element array.
            var reportData = _WorkFlowsRepository.GetWorkFlowsDetailReport(Auth.SSOUserId,Auth.Company.Id,id);
            return new WorkFlowsDetailReportResponse() { Result = true, Data = new WorkFlowDetailReport[] { reportData } };
        }

        public async Task<ActionResult<WorkFlowsChangeStatusResponse>> ChangeStatus(TaskParams taskParams, WorkFlowsChangeStatusRequest request)
        {
            InitService(taskParams);
            // The status change goes through the REST service manager with the session JSON; the
            // response returns the submitted request as its only element.
            var result_ = Auth.RestServiceManager.WorkflowsChangeStatus(Auth.NetContextInfo.NetSessionInfoJson, request);
            return new WorkFlowsChangeStatusResponse() { Result = true, Data = new WorkFlowsChangeStatusRequest[] { request } };
        }
    }
}
