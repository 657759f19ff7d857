/*
 * Base for dashboard executers: it keeps the repository and auth item from the constructor for
 * subclasses to use, and both Execute and GetQuery return null until a subclass overrides them.
 */
using Microsoft.VisualBasic;
using TalroVia.Interfaces;

namespace TalroVia.Models.Dashboard
{
    public class BaseDashboardExecuter : IDashboardExecuter
    {
        protected readonly IDashboardRepository _DashboardRepository;
        protected readonly OAuthItem _oAuthItem;

        public BaseDashboardExecuter( IDashboardRepository DashboardRepository , OAuthItem oAuthItem )
        {
            _DashboardRepository = DashboardRepository;
            _oAuthItem = oAuthItem;
        }

        public virtual object Execute(DashboardPeriod pPrediod)
        {
            return null;
        }
        protected virtual string GetQuery(DashboardPeriod pPrediod)
        {
            return null;
        }
    }
}
