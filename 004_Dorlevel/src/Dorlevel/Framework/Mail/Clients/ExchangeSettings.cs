/*
 * Adds two Exchange-only options to the shared mail settings: the Exchange Web Services schema
 * version and whether sent mails also keep a saved copy.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.Exchange.WebServices.Data;

namespace Dorlevel.Framework.Mail.Clients
{
	[Serializable]
	[DataContract(Name = "exhangeSettings", Namespace = "http://www.dorlevel.com.tr/Common")]
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ExchangeSettings : Common.MailSettings, ICloneable
	{
		[DataMember(Name = "version")]
		public ExchangeServerVersion Version { get; set; }

		/// <summary>
		/// ExchangeClient.SendMail reads this to choose SendAndSaveCopy or Send.
		/// </summary>
		[DataMember(Name = "saveCopyOfSentMails")]
		public bool SaveCopyOfSentMails { get; set; }
	}
}
