/*
 * Holds a start and end timestamp that JSON names "start" and "end".
 */
using System;
using System.Text.Json.Serialization;

namespace TalroVia.Models
{
    public class PeriodInfo
    {
        [JsonPropertyName("start")]
        public DateTime COMPANY_PERIODINFO_START { get; set; }

        [JsonPropertyName("end")]
        public DateTime COMPANY_PERIODINFO_END { get; set; }

    }


}
