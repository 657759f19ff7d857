/*
 * Holds a customer's credit risk figures: the assigned limit, the amount in active use and the
 * amount still available.
 */
using System.Text.Json.Serialization;

namespace TalroVia.Models;

public class Risk
{
    [JsonPropertyName("assignedLimit")]
    public double RISK_ASSIGNEDLIMIT { get; set; }

    [JsonPropertyName("activelyUsedLimit")]
    public double RISK_ACTIVELYUSEDLIMIT { get; set; }

    [JsonPropertyName("availableLimit")]
    public double RISK_AVAILABLELIMIT { get; set; }
}
