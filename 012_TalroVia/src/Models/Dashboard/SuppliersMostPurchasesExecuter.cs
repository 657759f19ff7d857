/*
 * Feeds the bar/pie executer the SQL returned by the repository's GetSuppliersMostPurchasesTable
 * for the period; the base class turns its rows into coloured bars.
 */
using TalroVia.Interfaces;

namespace TalroVia.Models.Dashboard
{
    public class SuppliersMostPurchasesExecuter : DashboardBarPieExecuter
    {
        public SuppliersMostPurchasesExecuter(IDashboardRepository DashboardRepository, OAuthItem oAuthItem) : base(DashboardRepository, oAuthItem)
        {
        }
        protected override string GetQuery(DashboardPeriod pPrediod)
        {
            return _DashboardRepository.GetSuppliersMostPurchasesTable(pPrediod);
        }
    }
}
