/*
 * Feeds the bar/pie executer the SQL returned by the repository's GetHighestSalesPriceTable for
 * the period; the base class turns its rows into coloured bars.
 */
using TalroVia.Interfaces;

namespace TalroVia.Models.Dashboard
{
    public class HighestSalesPriceExecuter : DashboardBarPieExecuter
    {
        public HighestSalesPriceExecuter(IDashboardRepository DashboardRepository, OAuthItem oAuthItem) : base(DashboardRepository, oAuthItem)
        {
        }

        protected override string GetQuery(DashboardPeriod pPrediod)
        {
            return _DashboardRepository.GetHighestSalesPriceTable(pPrediod);
        }
    }
}
