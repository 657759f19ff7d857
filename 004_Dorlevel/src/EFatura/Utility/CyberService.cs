/*
 * Connects the e-invoice workflow to the Cybersoft connector web service over SOAP: it sends
 * envelopes, invoices and application responses as zipped payloads, and downloads and stores
 * incoming documents. Assigning SignatureSettings logs in, and every later call reuses the session
 * id that login returns. Incoming documents go from receiveDocument through ProcessDocument into
 * EnvelopeHelper, and each one is acknowledged with receiveDone only after it was stored.
 * Operations the connector does not offer throw NotSupportedException.
 */
using EFaturaContracts;
using Dorlevel.EFatura.DataObjects;
using Dorlevel.EFatura.DataObjects.Repository;
using Dorlevel.EFatura.DataObjects.Entity;
using Dorlevel.EFatura.Enums;
using Dorlevel.EFatura.Envelope;
using Dorlevel.EFatura.MainDoc;
using Dorlevel.EFatura.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Xml;
using SignatureType = Dorlevel.EFatura.Enums.SignatureType;
using EFatura.Base;
using EFatura.EFaturaWebService;
using EFatura.Enums;
using DespatchAdviceType = Dorlevel.EFatura.MainDoc.DespatchAdviceType;
using EFatura.EFaturaCyberService;
using documentType = EFatura.EFaturaCyberService.documentType;
using base64Binary = EFatura.EFaturaWebService.base64Binary;
using documentReturnType = EFatura.EFaturaWebService.documentReturnType;

namespace EFatura.Utility
{
	[ComVisible(false)]
	class CyberService : EFaturaServiceBase, IDisposable
	{
		/// <summary>
		/// Content type attached to every outgoing binary payload and to received documents handed
		/// on to EnvelopeHelper.
		/// </summary>
		private const string Contenttype = "application/zip";

		#region - private fields -

		/// <summary>
		/// Created once in the constructor and released in Dispose; every service call goes through
		/// this client.
		/// </summary>
		readonly DorlevelLogoConnectorServiceClient _fClient;

		/// <summary>
		/// Filled by Login and cleared by Logout; it is passed to every connector call, so calls
		/// made before SignatureSettings is assigned carry no valid session.
		/// </summary>
		string _sessionId;

		#endregion

		#region Public Properties
		private TBLEIMZAREG _signatureSettings;

		public TBLEIMZAREG SignatureSettings
		{
			get { return _signatureSettings; }
			set
			{
				// The value must be stored before Login runs, because Login reads the user,
				// encrypted password and version from this field.
				_signatureSettings = value;
				Login();
			}
		}
		#endregion

		#region Constructor

		public CyberService(bool test)
		{
			var binding = new BasicHttpBinding();
			// Transport mode means HTTPS, with the client authenticated by Windows credentials and
			// no proxy authentication.
			binding.Security.Mode = BasicHttpSecurityMode.Transport;
			binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Windows;
			binding.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.None;
			// Every reader quota and the received message size are raised to Int32.MaxValue so
			// that large zipped documents are not rejected on receipt.
			XmlDictionaryReaderQuotas quotas = new XmlDictionaryReaderQuotas();
			quotas.MaxStringContentLength = Int32.MaxValue;
			quotas.MaxArrayLength = Int32.MaxValue;
			quotas.MaxBytesPerRead = Int32.MaxValue;
			quotas.MaxDepth = Int32.MaxValue;
			quotas.MaxNameTableCharCount = Int32.MaxValue;
			binding.GetType().GetProperty("ReaderQuotas").SetValue(binding, quotas, null);
			binding.GetType().GetProperty("MaxReceivedMessageSize").SetValue(binding, Int32.MaxValue, null);
			// CybersoftServiceUrl (appSettings of the host's config) points the client at another Cybersoft address.
			var url = System.Configuration.ConfigurationManager.AppSettings["CybersoftServiceUrl"] ?? (test ? @"https://connectortest.efinans.com.tr/connector/ws/dorlevelLogoConnectorService" :
				   @"https://connector.efinans.com.tr/connector/ws/dorlevelLogoConnectorService");
			// The proxy is configured for the final URL before the client is built on it.
			ConfigureProxy(url);
			_fClient = new DorlevelLogoConnectorServiceClient(binding, new EndpointAddress(new Uri(url)));




			if (_fClient.ClientCredentials != null)
			{
				// Delegation lets the service use the caller's Windows identity when it reaches
				// further resources on the caller's behalf.
				_fClient.ClientCredentials.Windows.AllowedImpersonationLevel = System.Security.Principal.TokenImpersonationLevel.Delegation;
				// Mono's HTTP channel asks a user name for Windows (Negotiate) authentication; Windows takes the logged-on user's.
				_fClient.ClientCredentials.UserName.UserName = Environment.UserName;
			}
		}
		#endregion

		#region Override

		public override documentReturnType SendDocument(string fileName)
		{

			// The MD5 hash is taken from the file on disk before the bytes are read, and it
			// travels with the payload.
			string md5Hash = MD5Hash.GetMD5Hash(fileName);

			using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
			{
				var bytes = new byte[fs.Length];
				var numBytesToRead = (int)fs.Length;
				var numBytesRead = 0;
				// A Read call can return fewer bytes than asked, so the loop keeps reading until
				// the whole length is in. For example, a 10,000-byte file may arrive as 4096, 4096
				// and then 1808 bytes. A return of 0 ends the loop early and leaves the rest of
				// the buffer as zeros.
				while (numBytesToRead > 0)
				{
					int n = fs.Read(bytes, numBytesRead, numBytesToRead);
					if (n == 0)
						break;
					numBytesRead += n;
					numBytesToRead -= n;
				}

				base64Binary data = new base64Binary
				{
					Value = bytes,
					contentType = Contenttype
				};
				return SendDocument(data, fileName, md5Hash);
			}
		}

		/// <summary>
		/// Reads the file the same way as SendDocument, but routes the bytes to sendInvoice with
		/// the receiver alias.
		/// </summary>
		public override documentReturnType SendInvoice(string fileName, string alias)
		{

			string md5Hash = MD5Hash.GetMD5Hash(fileName);

			using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
			{
				var bytes = new byte[fs.Length];
				var numBytesToRead = (int)fs.Length;
				var numBytesRead = 0;
				while (numBytesToRead > 0)
				{

					int n = fs.Read(bytes, numBytesRead, numBytesToRead);
					if (n == 0)
						break;
					numBytesRead += n;
					numBytesToRead -= n;
				}

				base64Binary data = new base64Binary
				{
					Value = bytes,
					contentType = Contenttype
				};
				return SendInvoice(data, fileName, md5Hash, alias);
			}

		}
		public override documentReturnType SendDocument(base64Binary binaryData, string fileName, string hash)
		{
			// Only the bare file name is sent, with the directory stripped. The hash is passed on
			// unchanged.
			var result = _fClient.sendEnvelope(new documentType
			{
				binaryData = binaryData.Value,
				fileName = Path.GetFileName(fileName),
				hash = hash
			}, _sessionId);

			// Only msg is filled in; the boolean the service returns picks one of two fixed texts.
			return new documentReturnType
			{
				msg = result ? "ZARF(ENVELOPE) BASARIYLA ALINDI" : "ZARF(ENVELOPE) GONDERIMINDE HATA OLUSTU"
			};
		}

		public override documentReturnType SendInvoice(base64Binary binaryData, string fileName, string hash, string alias)
		{
			// Unlike sendEnvelope, this call also carries the alias that addresses the receiver.
			var result = _fClient.sendInvoice(new documentType
			{
				binaryData = binaryData.Value,
				fileName = Path.GetFileName(fileName),
				hash = hash
			}, alias, _sessionId);

			return new documentReturnType
			{
				msg = result ? "ZARF(INVOICE) BASARIYLA ALINDI" : "ZARF(INVOICE) GONDERIMINDE HATA OLUSTU"
			};
		}

		/// <summary>
		/// This member and the others below that throw NotSupportedException give callers an
		/// exception and no result.
		/// </summary>
		public override getAppRespResponseType GetApplicationResponse(string instanceIdentifier)
		{
			throw new NotSupportedException();
		}
		public override void GetDownloadDocuments(int BelgeTip)
		{
			throw new NotSupportedException();
		}

		public override void GetApplicationResponseInvoiceByList(List<EnvelopeParams> envelopeParams, bool downloadEnvelopesDevir, bool onlyResponse)
		{
			throw new NotSupportedException();
		}

		public override bool RetractCanceledEArchiveBase(string fileName, byte[] bytes, string UUID)
		{
			throw new NotSupportedException();
		}

		public override bool RetractCanceledEMustBase(string fileName, byte[] bytes, string UUID, string elementID)
		{
			throw new NotSupportedException();
		}

		public override void GetApplicationResponseDespatchByList(List<EnvelopeParams> envelopeParams, bool downloadEnvelopesDevir, bool onlyResponse)
		{
			throw new NotSupportedException();
		}

		public override void GetApplicationResponseEnvelope(string instanceIdentifier, int inckeyno, bool downloadEnvelopes, ref string responseCode, ref string responseDesc)
		{
			// When asked, the inbox is drained first, so newly arrived documents are stored before
			// the response lookup.
			if (downloadEnvelopes)
			{
				ReceiveFirst(inckeyno);
			}
			// An inckeyno of -1 stops after the download and skips the application-response
			// lookup.
			if (inckeyno == -1)
				return;
			documentType document = null;
			try
			{
				// If the service returns false or no document, responseCode and responseDesc keep
				// the values the caller passed in.
				if (_fClient.getApplicationResponse(instanceIdentifier, _sessionId, out document))
				{
					if (document == null)
						return;
					// The payload is a zip that holds a StandardBusinessDocument; only its first
					// package element is examined.
					StandardBusinessDocument documentResponse =
						(StandardBusinessDocument)
							Serialization.DeSerializeObject(ZipOperations.Extract(document.binaryData),
								typeof(StandardBusinessDocument));
					if (
						EnumExtensions.GetXmlEnumFromString<ElementType>(documentResponse.Package.Elements[0].ElementType) !=
						ElementType.etApplicationResponse)
						return;
					var aResp =
						(ApplicationResponseType)
							Serialization.DeSerializeObject(documentResponse.Package.Elements[0].ElementList.Any[0].OuterXml,
								typeof(ApplicationResponseType));
					responseCode = aResp.GetResponseCode();
					responseDesc = aResp.GetResponseDesc();
				}
			}
			catch (FaultException ex)
			{
				responseCode = "-1";
				var faultMessage = ex.CreateMessageFault();
				responseDesc = faultMessage.HasDetail ? faultMessage.Reason.ToString() : ex.Message;
			}
			catch (Exception ex)
			{
				responseCode = "-1";
				responseDesc = ex.Message;
			}
		}

		public sealed override void Login()
		{
			// The stored password is decrypted with AES before it is sent.
			loginType request = new loginType
			{
				userName = _signatureSettings.INTEGRATOR_USER,
				passWord = NCipherUtility.Decrypt<System.Security.Cryptography.AesManaged>(_signatureSettings.INTEGRATOR_PASSWORD),
				versio = _signatureSettings.INTEGRATOR_VERSION
			};
			try
			{
				// The session id is kept in the local field for this class's calls and copied to
				// the base SessionId property.
				_fClient.login(request, out _sessionId);
				SessionId = _sessionId;
			}
			catch (Exception ex)
			{
				// The failure is logged and rethrown, so the SignatureSettings setter fails as
				// well.
				EFaturaRepository.InsertLog(string.Format("Login failed:{0}", ex));
				throw;
			}
		}

		public override void Logout()
		{
			// Both copies of the session id are cleared so that later calls cannot reuse the ended
			// session.
			_fClient.logout(_sessionId);
			_sessionId = string.Empty;
			SessionId = string.Empty;
		}

		public void ProcessDocument(documentType documentRequest, short branchCode, string oldData)
		{
			try
			{
				// Copies the connector document into the web-service document type that
				// EnvelopeHelper expects, with the zip content type. The document is stored as
				// successful under ManagerType.IntegratorB2B.
				EnvelopeHelper.Instance.ProcessDocumentWithoutResponse(new EFatura.EFaturaWebService.documentType() { binaryData = new EFatura.EFaturaWebService.base64Binary() { Value = documentRequest.binaryData, contentType = Contenttype }, fileName = documentRequest.fileName, hash = documentRequest.hash }, branchCode, oldData, documentRequest.currentDate, EFatura.Enums.StateCodeType.stSuccessful, ManagerType.IntegratorB2B);
			}
			catch (Exception ex)
			{
				Dorlevel.EFatura.DataObjects.Repository.EFaturaRepository.InsertLog(string.Format("Exception on LogoService.ProcessDocument:{0}", ex));
				// An envelope id that already exists is logged but not rethrown. ReceiveFirst then
				// goes on to acknowledge that document instead of stopping. Every other exception
				// is rethrown.
				if (!(ex is Dorlevel.EFatura.Service.ExistingEnvelopeIdException)) throw;
			}
		}

		public override void SendIntegratorApplicationResponse(string fileName)
		{
			// Without seal usage, the application response is sent to its receiver directly. With
			// seal usage, the file goes through SendDocument as a whole envelope.
			if (!_signatureSettings.SEAL_USAGE)
			{
				var doc = (StandardBusinessDocument)
						Serialization.DeSerializeObject(ZipOperations.Extract(File.ReadAllBytes(fileName)), typeof(StandardBusinessDocument));
				// The first receiver's identifier is used. If the receiver list is empty, the
				// identifier of a Partner built from "defaultgb" is used instead.
				var to = System.Linq.Enumerable.DefaultIfEmpty<Partner>(doc.StandardBusinessDocumentHeader.Receiver, new Partner("defaultgb")).First().Identifier.Value;
				List<BaseElement> elements = doc.Package.ParseElements();
				// When the first element is an ApplicationResponse, the file is replaced by a zip
				// that holds only that response. The hash below is therefore taken from the new
				// file.
				if (elements.Count > 0 && elements[0].GetType() == typeof(ApplicationResponseType))
				{
					//New zip is to be added
					string newAppResp = Serialization.SerializeObject((ApplicationResponseType)elements[0]);
					File.Delete(fileName);
					ZipOperations.ZipContent(newAppResp, fileName);
				}
				string md5Hash = MD5Hash.GetMD5Hash(fileName);
				using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
				{
					var bytes = new byte[fs.Length];
					var numBytesToRead = (int)fs.Length;
					var numBytesRead = 0;
					while (numBytesToRead > 0)
					{

						int n = fs.Read(bytes, numBytesRead, numBytesToRead);
						if (n == 0)
							break;
						numBytesRead += n;
						numBytesToRead -= n;
					}
					_fClient.sendApplicationResponse(new documentType
					{
						binaryData = bytes,
						fileName = Path.GetFileName(fileName),
						hash = md5Hash
					}, to,
						_sessionId);
				}
			}
			else
			{
				SendDocument(fileName);
			}
		}

		public override long SendEArchiveDocument(string fileName, byte[] bytes)
		{
			throw new NotSupportedException();
		}
		
		public override long SendGIBEArchiveDocument(string fileName, byte[] bytes, string TFACode)
		{
			throw new NotSupportedException();
		}

		public override void Get2FACode(out int responseCode, out string responseDesc)
		{
			throw new NotSupportedException();
		}

		public override int SendEMustahsilDocument(string fileName, byte[] bytes)
		{
			throw new NotSupportedException();
		}

		public override int SendEMustahsilCancelDocument(string fileName, string UUID, string elementID, byte[] bytes)
		{
			throw new NotSupportedException();
		}

		public override void GetDocumentStatus(long id, string uuid, out string envelopeId, out int responseCode, out string responseDesc)
		{
			throw new NotSupportedException();
		}

		private void ReceiveFirst(int inckeyno)
		{
			documentType document = null;
			// The branch code comes from INTEGRATOR_BRANCH when it is set. Otherwise it comes from
			// the envelope found by inckeyno, or defaults to 0 when inckeyno is -1 or the lookup
			// throws.
			TBLEFATZARF headerInfo = new TBLEFATZARF() { SUBE_KODU = SignatureSettings.INTEGRATOR_BRANCH ?? 0 };
			if (!SignatureSettings.INTEGRATOR_BRANCH.HasValue && inckeyno != -1)
				try
				{
					headerInfo = EnvelopeHelper.Instance.GetEnvelope(inckeyno);
					// When no envelope exists for inckeyno, nothing is downloaded.
					if (headerInfo == null)
						return;
				}
				catch
				{
					//inckeyno is not a correct number, cont.
				}

			// receiveDocument returns true while a document is waiting. Each document is stored
			// and then acknowledged, so an acknowledged document is never left unstored.
			while (_fClient.receiveDocument(_sessionId, out document))
			{
				try
				{
					EFaturaRepository.InsertLog(string.Format("Document Received:{0}", document.fileName));
					EFaturaRepository.InsertLog(string.Format("Processing document:{0}", document.fileName));
					ProcessDocument(document, SignatureSettings.INTEGRATOR_BRANCH ?? headerInfo.SUBE_KODU, SignatureSettings.INTEGRATOR_OLDDATA);
					ReceiveDone(document.fileName);
					EFaturaRepository.InsertLog(string.Format("Receive Done Send:{0}", document.fileName));
				}
				catch (Exception ex)
				{
					EFaturaRepository.InsertLog(string.Format("Exception on Receive First:{0}", ex));
					// Any failure logs the error and ends the loop, and that document is not
					// acknowledged.
					break;
				}
			}
		}

		public override documentReturnType SendDespatch(string fileName, string alias, bool sealUsage, bool receipt)
		{
			throw new NotSupportedException();
		}

		public override documentReturnType SendDespatchEnvelope(string fileName, bool receipt)
		{
			throw new NotSupportedException();
		}

		public override void GetApplicationResponseDespatch(string instanceIdentifier, int inckeyno, bool downloadEnvelopes, ref string responseCode, ref string responseDesc)
		{
			throw new NotSupportedException();
		}

		public override void GetMustahsilStatus(string uuID, out int responseCode, out string responseDesc)
		{
			throw new NotSupportedException();
		}

		private void ReceiveDone(string fileId)
		{
			// The received file name serves as the id that marks the document as done on the
			// service.
			_fClient.receiveDone(fileId, _sessionId);
		}

		public override void GetDocumentList(DateTime startDate, DateTime endDate, int dateBy, int userId)
		{
			throw new NotSupportedException();
		}

		public override void GetGIBDocumentStatus(string uuid, out int responseCode, out string responseDesc, out string GIBDocNo)
		{
			throw new NotSupportedException();
		}

		public override void GetIVDDocumentList(DateTime beginDate, DateTime endDate, int branch)
		{
			throw new NotSupportedException();
		}
		public override bool ObjectionToEArchive(string gibFatirsNo, string UUID, string objectionMethod, string description)
		{
			throw new NotSupportedException();
		}

		public override long CancelGIBEArchiveDocument(string UUID, string description)
		{
			throw new NotSupportedException();
		}

		public override void GetCancelGIBEArchiveStatus(string UUID, out int responseCode, out string responseDesc)
		{
			throw new NotSupportedException();
		}

		#endregion
		#region IDisposable Members
		public void Dispose()
		{

			// Only the client channel is released here; Logout is not called, so the session stays
			// open unless Logout ran earlier.
			if (_fClient != null)
			{
				((IDisposable)_fClient).Dispose();

			}

		}
		#endregion
	}
}
