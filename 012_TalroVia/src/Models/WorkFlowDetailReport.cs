/*
 * Pairs a workflow id with its report data, held as a single string.
 */
namespace TalroVia.Models
{
    public class WorkFlowDetailReport
    {
        public string id { get; set; }
        public string reportData { get; set; }
    }
}
