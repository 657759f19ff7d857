/*
 * Bar/pie dashboard executer that only overrides GetQuery, returning the repository's
 * GetCustomersMostSalesTable result for the period; everything else is inherited.
 */
using TalroVia.Interfaces;

namespace TalroVia.Models.Dashboard
{
    public class CustomersMostSalesExecuter : DashboardBarPieExecuter
    {
        public CustomersMostSalesExecuter( IDashboardRepository DashboardRepository, OAuthItem oAuthItem) : base(DashboardRepository, oAuthItem)
        {
             
        }

        protected override string GetQuery(DashboardPeriod pPrediod)
        {
            return _DashboardRepository.GetCustomersMostSalesTable(pPrediod);
        }
    }
}
