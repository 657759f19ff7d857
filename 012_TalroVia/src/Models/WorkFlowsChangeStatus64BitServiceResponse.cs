/*
 * Reply with the request's fields. Its implicit constructor applies the base defaults.
 */
namespace TalroVia.Models
{
    public class WorkFlowsChangeStatus64BitServiceResponse : WorkFlowsChangeStatus64BitServiceRequest
    {
    }
}
