/*
 * Holds a branch id and name, both starting as empty strings when constructed.
 */
using System.Text.Json.Serialization;


namespace TalroVia.Models
{
	public class Branch
	{
		[JsonPropertyName("id")]
		public string Id { get; set; }
		[JsonPropertyName("name")]
		public string Name { get; set; }

		public Branch()
		{
			Id = "";
			Name = "";
		}
	}

}
