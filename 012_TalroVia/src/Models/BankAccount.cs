/*
 * Describes one bank account with its id, name, type, branch, number and IBAN, read from lowercase
 * JSON keys; Currency carries no JsonPropertyName, unlike the other members.
 */
using System.Text.Json.Serialization;


namespace TalroVia.Models
{
	public class BankAccount
	{
		[JsonPropertyName("id")]
		public string BANKACCOUNTS_ID { get; set; }
		[JsonPropertyName("name")]
		public string BANKACCOUNTS_NAME { get; set; }
		[JsonPropertyName("description")]
		public string BANKACCOUNTS_DESCRIPTION { get; set; }
		[JsonPropertyName("type")]
		public string BANKACCOUNTS_TYPE { get; set; }
		public Currency Currency { get; set; }
		[JsonPropertyName("branch")]
		public string BRANCH { get; set; }
		[JsonPropertyName("number")]
		public string NUMBER { get; set; }
		[JsonPropertyName("iban")]
		public string IBAN { get; set; }

	}

}
