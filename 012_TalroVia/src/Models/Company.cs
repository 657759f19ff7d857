/*
 * Holds a company id, name and branch list; the constructor fills empty strings and an empty list,
 * so Branches starts non-null.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;


namespace TalroVia.Models
{
	public class Company
	{
		[JsonPropertyName("id")]
		public string Id { get; set; }
		[JsonPropertyName("name")]
		public string Name { get; set; }
		[JsonPropertyName("branches")]
		public List<Branch> Branches { get; set; }

		public Company()
		{
			Id = "";
			Name = "";
			Branches = new List<Branch>();
		}
	}

}
