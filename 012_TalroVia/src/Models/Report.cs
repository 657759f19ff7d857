/*
 * Describes one available report: its group, its type, whether it takes parameters, and an
 * identifier taken from the report's enum value.
 */
using System.Text.Json.Serialization;

namespace TalroVia.Models;

public class Report
{
    /// <summary>
    /// Kept out of JSON; clients see this value only through Id.
    /// </summary>
    [JsonIgnore]
    public ReportDetailType ReportDetailType { get; set; }
    /// <summary>
    /// Built on each read from the enum's integer value, so an enum member with value 3 gives "3"
    /// and Id cannot be set on its own.
    /// </summary>
    public string Id { 
        get{ return ((int)ReportDetailType).ToString(); }
    }
    public string Name { get; set; }
    public string GroupName { get; set; } 
    public string Type { get; set; }
    public bool HasParameter { get; set; }

    public Report(ReportDetailType reportDetailType, string name, string groupName, string type, bool hasparameter)
    {
        ReportDetailType = reportDetailType;
        Name = name;
        GroupName = groupName;
        Type = type;
        HasParameter = hasparameter;
    }
}
