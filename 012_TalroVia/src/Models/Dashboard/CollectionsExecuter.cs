/*
 * Info-box executer for collections: GetQuery returns the result of the repository's
 * GetCollectionsTable for the period, and GetCaption supplies the localized box title.
 */
using TalroVia.Interfaces;

namespace TalroVia.Models.Dashboard
{
    public class CollectionsExecuter : DashboardInfoBoxExecuter
    {
        public CollectionsExecuter( IDashboardRepository DashboardRepository, OAuthItem oAuthItem) : base(DashboardRepository, oAuthItem)
        {
           
        }

        /// <summary>
        /// The period is passed through unchanged, with no filtering or formatting here.
        /// </summary>
        protected override string GetQuery(DashboardPeriod pPrediod)
        {
            return _DashboardRepository.GetCollectionsTable(pPrediod);
        }
        /// <summary>
        /// The box caption is translated text 6953 from the nmDorlevel module.
        /// </summary>
        protected override string GetCaption()
        {
            return _oAuthItem.GetLang(6953, TemelsetModule.nmDorlevel);
        }
    }
}
