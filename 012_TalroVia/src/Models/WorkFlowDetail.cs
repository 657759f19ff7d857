/*
 * Detail payload for a workflow. It adds nothing to WorkFlow and inherits every field along with
 * its JSON naming.
 */
namespace TalroVia.Models
{
    public class WorkFlowDetail : WorkFlow
    {

    }
}
