/*
 * Holds one despatch advice both as XML text and as a lazily deserialized object, along with XSLT
 * bytes, a state, a direction and a branch, and wraps the XML in a sender envelope. The object is
 * derived from XmlString on the first read of Despatch and stays cached until Despatch is set or
 * Clear runs.
 */
using Dorlevel.EFatura.DataObjects.Repository;
using Dorlevel.EFatura.Enums;
using Dorlevel.EFatura.Envelope;
using Dorlevel.EFatura.MainDoc;
using Dorlevel.EFatura.Utility;
using System;
using System.Runtime.InteropServices;

namespace EFatura.Utility
{
	[ComVisible(false)]
	public class InsertDespatchRequest
	{
		private DespatchAdviceType _despatch;
		public DespatchAdviceType Despatch
		{
			get
			{
				// Deserializes only when nothing is cached; changing XmlString later doesn't
				// refresh an object that is already cached.
				if (_despatch == null)
					if (!string.IsNullOrEmpty(XmlString))
						_despatch = (DespatchAdviceType)Serialization.DeSerializeObject(XmlString, typeof(DespatchAdviceType));

				return _despatch;
			}
			set { _despatch = value; }
		}

		public string XmlString { get; set; }
		public byte[] XsltBytes { get; set; }
		public Enums.StateCodeType StateCode { get; set; }
		public byte IoType { get; set; }
		public short BranchCode { get; set; }

		/// <summary>
		/// After Clear, Despatch returns null until XmlString or Despatch is set again.
		/// </summary>
		public void Clear()
		{
			this.XmlString = null;
			this.Despatch = null;
			this.XsltBytes = null;
		}

		public StandardBusinessDocument CreateEnvelopeFromInvoice(string envelopeId)
		{
			// Reading the property here also fills _despatch from XmlString, and the package step
			// below reads that field.
			if (this.Despatch == null)
				return null;

			var dal = new CompanyRepository();
			// The envelope's creation time is taken from the despatch IssueDate.
			var resultEnvelope = new StandardBusinessDocument
			{
				StandardBusinessDocumentHeader = new StandardBusinessDocumentHeader
				{
					DocumentIdentification =
					{
                        Type = EnvelopeType.etSenderEnvelope,
						InstanceIdentifier = envelopeId,
						CreationDateAndTime = Despatch.IssueDate.Value
					}
				}
			};
			string senderIdentifier = "";
			try
			{
				if (senderIdentifier.IndexOf("@", StringComparison.InvariantCultureIgnoreCase) > -1)
				{
					var userIdentifierTokens = senderIdentifier.Split("@".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
					if (userIdentifierTokens.Length > 0)
					{
						userIdentifierTokens[0] = ReplaceLastOccurrence(userIdentifierTokens[0], "pk", "gb");
						senderIdentifier = string.Join("@", userIdentifierTokens);
					}
				}
				else
				{
					senderIdentifier = ReplaceLastOccurrence(senderIdentifier, "pk", "gb");
				}
			}
			catch { }
			// The raw XmlString, not a reserialized object, goes into the package, tagged with the
			// despatch's element type.
			resultEnvelope.Package.AddElement(this.XmlString, this._despatch.GetElementType());
			return resultEnvelope;
		}

		/// <summary>
		/// Replaces only the last case-insensitive match; ("aPKbpk", "pk", "gb"), for example,
		/// gives "aPKbgb". When find is absent, LastIndexOf returns -1 and Remove throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		private static string ReplaceLastOccurrence(string source, string find, string replace)
		{
			var place = source.LastIndexOf(find, StringComparison.InvariantCultureIgnoreCase);
			return source.Remove(place, find.Length).Insert(place, replace);
		}

	}
}
