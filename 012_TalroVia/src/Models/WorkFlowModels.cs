/*
 * Approval states and workflow process types. Through the string enum converter, a process type is
 * written to JSON as its member name rather than its number.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace TalroVia.Models
{
    public enum WorkflowsApprovalStatus
    {
        Waiting,

        Approved,

        Denied
    }

    [JsonConverter(typeof(JsonStringEnumConverter<WorkflowsProcessType>))]
    public enum WorkflowsProcessType
    {
        wf64ProInsert,

        wf64ProOnay,

        wf64ProRed,

        wf64ProNone,

        wf64ProDelayed,

        wf6ProBackAssignment
    }
}
