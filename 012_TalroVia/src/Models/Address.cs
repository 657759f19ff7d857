/*
 * Holds an address description with latitude and longitude, all as strings, bound to lowercase
 * JSON keys.
 */
using System.Text.Json.Serialization;


namespace TalroVia.Models
{
	public class Address
	{
		[JsonPropertyName("description")]
		public string ADDRESSES_DESCRIPTION { get; set; }

		[JsonPropertyName("latitude")]
		public string ADDRESSES_LATITUDE { get; set; }

		[JsonPropertyName("longitude")]
		public string ADDRESSES_LONGITUDE { get; set; }

	}

}
