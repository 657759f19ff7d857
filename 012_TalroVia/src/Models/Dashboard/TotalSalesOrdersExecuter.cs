/*
 * Info-box executer whose query is the repository's GetTotalSalesOrdersTable SQL for the period
 * and whose box caption is the text GetLang returns for id 7496 through the OAuthItem.
 */
using TalroVia.Interfaces;

namespace TalroVia.Models.Dashboard
{
    public class TotalSalesOrdersExecuter : DashboardInfoBoxExecuter
    {
        public TotalSalesOrdersExecuter(IDashboardRepository DashboardRepository, OAuthItem oAuthItem) : base(DashboardRepository, oAuthItem)
        {
        }

        protected override string GetQuery(DashboardPeriod pPrediod)
        {
            return _DashboardRepository.GetTotalSalesOrdersTable(pPrediod);
        }

        protected override string GetCaption()
        {
            return _oAuthItem.GetLang(7496, TemelsetModule.nmDorlevel);
        }
    }
}
