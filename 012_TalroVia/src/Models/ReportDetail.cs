/*
 * Carries one report's identifier and its report data as a single string, and is tagged with the
 * NtMblTable attribute keyed on "id".
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using TalroVia.Attributes;

namespace TalroVia.Models;

[NtMblTable(".","id",new string[]{"",""})]    
public class ReportDetail
{
    [JsonPropertyName("id")]
    public string id { get; set; }
    [JsonPropertyName("reportData")]
    public string reportData { get; set; }

}
