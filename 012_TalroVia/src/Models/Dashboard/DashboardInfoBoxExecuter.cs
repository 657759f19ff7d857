/*
 * Runs a subclass's query and folds all returned rows into one DashboardInfoBox, whose caption
 * comes from the overridable GetCaption and whose items are the rows' KEY_ and VALUE_ pairs in row
 * order. The result is a one-element list, or null when the repository's result is unassigned.
 */
using TalroVia.Helpers;
using TalroVia.Interfaces;

namespace TalroVia.Models.Dashboard
{
    public class DashboardInfoBox
    {
        public string Caption { get; set; }

        public List<KeyValuePair<string, string>> Items { get; set; }

        public DashboardInfoBox()
        {
            Items = new List<KeyValuePair<string, string>>();
        }
    }

    public class DashboardInfoBoxExecuter : BaseDashboardExecuter
    {
        public DashboardInfoBoxExecuter(IDashboardRepository DashboardRepository, OAuthItem oAuthItem) : base(DashboardRepository, oAuthItem)
        {
        }

        public override object Execute(DashboardPeriod pPrediod)
        {
            string query = GetQuery(pPrediod);
            var result = _DashboardRepository.ExecuteCustomSQL(query);

            if (result.isAssigned())
            {
                List<object> infoBoxes = new List<object>();

                DashboardInfoBox dashboardInfoBox = new DashboardInfoBox();
                dashboardInfoBox.Caption = GetCaption();

                for (int i = 0; i < result.Count(); i++)
                {
                    dynamic item = result.ElementAt(i);

                    // Both columns are cast to string through dynamic binding, so each row must
                    // supply string or null values.
                    dashboardInfoBox.Items.Add(new KeyValuePair<string, string>((string)item.KEY_, (string)item.VALUE_));
                }

                infoBoxes.Add(dashboardInfoBox);

                return infoBoxes;
            }

            return null;
        }

        /// <summary>
        /// Subclasses without a caption of their own get an empty one.
        /// </summary>
        protected virtual string GetCaption()
        {
            return "";
        }
    }
}
