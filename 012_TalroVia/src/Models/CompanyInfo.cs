/*
 * Gathers a company's details with its addresses, phones, email strings, bank accounts and website
 * strings, each bound to a camel-case JSON key. The lists have no initializer, so any of them is
 * null after construction or when its key is absent from the JSON.
 */
using Microsoft.Extensions.Configuration;
using TalroVia.Interfaces;
using TalroVia.Repositories;
using System.Collections.Generic;
using System.Text.Json.Serialization;


namespace TalroVia.Models
{
	public class CompanyInfo
	{
		[JsonPropertyName("company")]
		public CompanyDetail Company { get; set; }
		[JsonPropertyName("addresses")]
		public List<Address> Addresses { get; set; }
		[JsonPropertyName("phones")]
		public List<Phone> Phones { get; set; }
		[JsonPropertyName("emails")]
		public List<string> Emails { get; set; }
		[JsonPropertyName("bankAccounts")]
		public List<BankAccount> BankAccounts { get; set; }
		[JsonPropertyName("websites")]
		public List<string> Websites { get; set; }

	}

}
