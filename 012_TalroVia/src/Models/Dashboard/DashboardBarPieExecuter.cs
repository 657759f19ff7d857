/*
 * Runs the SQL text a subclass supplies through GetQuery and turns each returned row into a
 * DashboardBar, reading the NAME, VALUE, TITLE and DESCRIPTION columns by name. An unassigned
 * result gives null; an empty one gives an empty list.
 */
using TalroVia.Helpers;
using TalroVia.Interfaces;

namespace TalroVia.Models.Dashboard
{
    public class DashboardBarPieExecuter : BaseDashboardExecuter
    {
        public static string[] ColorPalette = new string[] { "#005d63", "#00a19c", "#fd4f00", "#ffae5d", "#4ec1ea" };

        public DashboardBarPieExecuter(IDashboardRepository DashboardRepository, OAuthItem oAuthItem) : base(DashboardRepository, oAuthItem)
        {
        }

        public override object Execute(DashboardPeriod pPrediod)
        {
            string query = GetQuery(pPrediod);
            var result = _DashboardRepository.ExecuteCustomSQL(query);

            if (result.isAssigned())
            {
                List<object> listBars = new List<object>();

                for (int i = 0; i < result.Count(); i++)
                {
                    dynamic item = result.ElementAt(i);

                    // Colours cycle through the five-entry palette by row index: rows 0 to 4 take
                    // one colour each and row 5 takes the first again.
                    DashboardBar dashboardBar = new DashboardBar()
                    {
                        Name = item.NAME,
                        Value = item.VALUE,
                        Title = item.TITLE,
                        Description = item.DESCRIPTION,
                        Color = ColorPalette[i % ColorPalette.Length]
                    };

                    listBars.Add(dashboardBar);
                }

                return listBars;
            }

            return null;
        }
    }
}
