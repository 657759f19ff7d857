using Microsoft.AspNetCore.Mvc;
using TalroVia.Helpers;
using TalroVia.Interfaces;
using TalroVia.Models;
using TalroVia.Models.Reports;

namespace TalroVia.Services
{
    public class OrdersService : BaseService, IOrdersService
    {
        private readonly IOrdersRepository _OrdersRepository;

        public OrdersService(IOrdersRepository OrdersRepository)
        {
            _OrdersRepository = OrdersRepository;
        }

        public override void InitService(TaskParams taskParams)
        {
            base.InitService(taskParams);
            _OrdersRepository.SetLangPack(Auth.Lang);
            _OrdersRepository.SetNetSession(Auth.NetContextInfo);
        }

        public async Task<OrdersGetResponse> Get(TaskParams taskParams)
        {
            InitService(taskParams);
            if (Query.qpm.Sort.Count == 0)
            {
                Query.qpm.Sort.Add(new SortParam()
                {
                    Column = "ID",
                    SortType = SortParamType.ASC,
                    CheckFromProperty = true
                });
            }
            var query = Query.GenerateSelectQuery(typeof(Order), _OrdersRepository.GetTableName());
            OrdersGetResponse response = new OrdersGetResponse()
            {
                Result = true,
                Data = _OrdersRepository.GetOrders(query).ToArray()
            };
            if (Query.qpm.Count && response.Data.isAssigned())
            {
                query = Query.GenerateCountQuery(typeof(Order), _OrdersRepository.GetTableName(), true);
                var countResult = _OrdersRepository.ExecuteCustomSQL(query);
                if (countResult.isAssigned() && countResult.Count() > 0)
                    response.Count = countResult.First()._COUNT;
            }
            return response;
        }

        public async Task<ActionResult<OrdersDetailResponse>> GetOrdersDetail(TaskParams taskParams)
        {
            InitService(taskParams);
            var query = Query.GenerateSelectQuery(typeof(Order), _OrdersRepository.GetDetailTable(Params.Get("id")), false);
            return new OrdersDetailResponse()
            {
                Result = true,
                Data = _OrdersRepository.GetOrdersDetail(query).ToArray()
            };
        }

        /// <summary>
        /// The order's lines as a Base64 PDF, laid out as the order reports are.
        /// </summary>
        public async Task<ActionResult<OrdersDetailReportResponse>> GetOrderDetailReport(TaskParams taskParams)
        {
            InitService(taskParams);
            string id = Params.Get("id");
            var lines = _OrdersRepository.ExecuteCustomSQL($"SELECT * FROM {_OrdersRepository.GetDetailReportTable(id)}");
            return new OrdersDetailReportResponse()
            {
                Result = true,
                Data = new OrderDetailReport[]
                {
                    new OrderDetailReport() { id = id, reportData = new SalesOrderReportExecuter(null, Auth).Render(lines) }
                }
            };
        }
    }
}
