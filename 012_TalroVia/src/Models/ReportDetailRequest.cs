/*
 * Asks for one report's detail by id, with optional start and end dates.
 */
using System.ComponentModel.DataAnnotations;

namespace TalroVia.Models;

public class ReportDetailRequest
{
    public DateTime? startDate { get; set; }
    
    public DateTime? endDate { get; set; }

    public string id { get; set; }
}
