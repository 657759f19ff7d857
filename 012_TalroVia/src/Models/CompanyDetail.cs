/*
 * Pairs a company name with its PeriodInfo, read from JSON keys name and periodInfo.
 */
using System.Text.Json.Serialization;


namespace TalroVia.Models
{
	public class CompanyDetail
	{
		[JsonPropertyName("name")]
		public string COMPANY_NAME { get; set; }
		[JsonPropertyName("periodInfo")]
		public PeriodInfo PeriodInfo { get; set; }

	}

}
