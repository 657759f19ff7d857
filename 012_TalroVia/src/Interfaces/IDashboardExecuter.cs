/*
 * Produces an untyped dashboard result for the given period.
 */
using TalroVia.Models;

namespace TalroVia.Interfaces
{
    public interface IDashboardExecuter
    {
        object Execute(DashboardPeriod pPrediod);
    }
}
