/*
 * Talks to a SOAP post-box service over HTTPS with Windows authentication to send envelopes,
 * invoices and application responses and to receive incoming documents, as an EFaturaServiceBase
 * implementation. Assigning SignatureSettings logs in at once, and every later call passes the
 * session id obtained there, so settings must be assigned before anything is sent or received.
 * GetApplicationResponseEnvelope can first drain the inbox through ReceiveFirst, which hands each
 * document to ProcessDocument and acknowledges it with ReceiveDone, and then fetches the response
 * for one envelope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Dorlevel.EFatura.DataObjects.Entity;
using EFaturaContracts;
using System.Security.Cryptography;
using EFatura.Properties;
using Dorlevel.EFatura.Utility;
using System.ServiceModel;
using EFatura.EFaturaIsisService;
using Dorlevel.EFatura.Enums;
using Task = System.Threading.Tasks.Task;
using System.Threading.Tasks;
using EFatura.EFaturaModel;
using EFatura.Base;
using Dorlevel.EFatura.MainDoc;
using System.Runtime.InteropServices;

namespace EFatura.Utility
{
	[ComVisible(false)]
	class IsisService : EFaturaServiceBase, IDisposable
	{
		private const string Contenttype = "application/zip";
		/// <summary>
		/// Session token from Login, cleared by Logout; it is mirrored into the base SessionId
		/// property.
		/// </summary>
		private string _sessionId;
		private TBLEIMZAREG _signatureSettings;
		/// <summary>
		/// The setter calls Login, so assigning settings performs a network login and throws if
		/// that login fails.
		/// </summary>
		public TBLEIMZAREG SignatureSettings { get => _signatureSettings; set { _signatureSettings = value; Login(); } }


		private readonly PostBoxServiceClient _fClient;
		public IsisService(bool test)
		{
			var bindingHttps = new BasicHttpBinding(BasicHttpSecurityMode.Transport);
			bindingHttps.Security.Transport.ClientCredentialType = HttpClientCredentialType.Windows;
			bindingHttps.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.None;

			// alınan ilk dosyalar buffer taşması ile kaydedilmediğinden reader sınırları arttırılmıştır
			var quotas = new System.Xml.XmlDictionaryReaderQuotas();
			quotas.MaxStringContentLength = int.MaxValue;
			quotas.MaxArrayLength = int.MaxValue;
			quotas.MaxBytesPerRead = int.MaxValue;
			quotas.MaxDepth = int.MaxValue;
			quotas.MaxNameTableCharCount = int.MaxValue;

			// Both reader quotas and the maximum message size are set to int.MaxValue, so large
			// incoming documents are not rejected for size.
			bindingHttps.GetType().GetProperty("ReaderQuotas").SetValue(bindingHttps, quotas, null);

			bindingHttps.GetType().GetProperty("MaxReceivedMessageSize").SetValue(bindingHttps, int.MaxValue, null);

			// IsisServiceUrl (appSettings of the host's config) points the client at another Isis address.
			var url = System.Configuration.ConfigurationManager.AppSettings["IsisServiceUrl"] ?? (test ? @"https://erptest.integrator.example/ErpService.svc" : @"https://erp.integrator.example/ErpService.svc");
			ConfigureProxy(url);
			_fClient = new PostBoxServiceClient(bindingHttps, new EndpointAddress(new Uri(url)));
			if (_fClient.ClientCredentials != null)
			{
				// Delegation lets the service pass the caller's Windows identity on to further
				// services.
				_fClient.ClientCredentials.Windows.AllowedImpersonationLevel = System.Security.Principal.TokenImpersonationLevel.Delegation;
				// Mono's HTTP channel asks a user name for Windows (Negotiate) authentication; Windows takes the logged-on user's.
				_fClient.ClientCredentials.UserName.UserName = Environment.UserName;
			}
		}

		#region SendDocument
		/// <summary>
		/// SendDocument
		/// </summary>
		/// <param name="fileName">Invoice xml file</param>
		public override EFaturaWebService.documentReturnType SendDocument(string fileName)
		{
			// The hash is computed before the file is opened and is sent along with its bytes.
			var xmlHash = MD5Hash.GetMD5Hash(fileName);

			using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
			{
				// The buffer is sized to the file length and filled by repeated Read calls, since
				// one Read may return fewer bytes; if the file ends early, the rest of the buffer
				// stays zero.
				byte[] bytes = new byte[fs.Length];

				int numBytesToRead = (int)fs.Length;
				int numBytesRead = 0;

				int n;
				while (numBytesToRead > 0)
				{
					// Read may return anything from 0 to numBytesToRead.
					n = fs.Read(bytes, numBytesRead, numBytesToRead);

					// Break when the end of the file is reached.
					if (n == 0)
						break;

					numBytesRead += n;
					numBytesToRead -= n;
				}
				var doc = new EFaturaWebService.base64Binary { Value = bytes, contentType = Contenttype };
				return SendDocument(doc, fileName, xmlHash);
			}
		}

		/// <summary>
		/// SendInvoice
		/// </summary>
		/// <param name="fileName">Invoice xml file</param>
		/// <param name="alias">Invoice alias</param>
		public override EFaturaWebService.documentReturnType SendInvoice(string fileName, string alias)
		{
			var xmlHash = MD5Hash.GetMD5Hash(fileName);

			using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
			{
				byte[] bytes = new byte[fs.Length];

				int numBytesToRead = (int)fs.Length;
				int numBytesRead = 0;

				int n;
				while (numBytesToRead > 0)
				{
					// Read may return anything from 0 to numBytesToRead.
					n = fs.Read(bytes, numBytesRead, numBytesToRead);

					// Break when the end of the file is reached.
					if (n == 0)
						break;

					numBytesRead += n;
					numBytesToRead -= n;
				}
				var doc = new EFaturaWebService.base64Binary { Value = bytes, contentType = Contenttype };
				return SendInvoice(doc, fileName, xmlHash, alias);
			}
		}

		/// <summary>
		/// SendDocument
		/// </summary>
		/// <param name="binaryData">Invoice binary data</param>
		/// <param name="fileName">Invoice file name</param>
		/// <param name="hash">Invoice xml hash value</param>
		public override EFaturaWebService.documentReturnType SendDocument(EFaturaWebService.base64Binary binaryData, string fileName, string hash)
		{
			// Only the file name without its folders is sent, along with the bytes, hash and
			// session id.
			var result = _fClient.sendEnvelope(new DocumentType
			{
				binaryData = binaryData.Value,
				fileName = Path.GetFileName(fileName),
				hash = hash
			}, _sessionId);
			// The service answers only true or false, so the result carries just a fixed success
			// or failure text in msg.
			return new EFaturaWebService.documentReturnType
			{
				msg = result ? "ZARF(ENVELOPE) BASARIYLA ALINDI" : "ZARF(ENVELOPE) GONDERIMINDE HATA OLUSTU"
			};
		}

		/// <summary>
		/// SendInvoice
		/// </summary>
		/// <param name="binaryData">Invoice binary data</param>
		/// <param name="fileName">Invoice file name</param>
		/// <param name="hash">Invoice xml hash value</param>
		/// <param name="alias">Invoice alias</param>
		public override EFaturaWebService.documentReturnType SendInvoice(EFaturaWebService.base64Binary binaryData, string fileName, string hash, string alias)
		{
			var result = _fClient.sendInvoice(new DocumentType
			{
				binaryData = binaryData.Value,
				fileName = Path.GetFileName(fileName),
				hash = hash
			}, alias, _sessionId);
			return new EFaturaWebService.documentReturnType
			{
				msg = result ? "ZARF(INVOICE) BASARIYLA ALINDI" : "ZARF(INVOICE) GONDERIMINDE HATA OLUSTU"
			};
		}


		public override EFaturaWebService.getAppRespResponseType GetApplicationResponse(string instanceIdentifier)
		{
			throw new NotImplementedException();
		}

		public override void GetDownloadDocuments(int BelgeTip)
		{
			throw new NotImplementedException();
		}

		public override void GetApplicationResponseInvoiceByList(List<EnvelopeParams> envelopeParams, bool downloadEnvelopesDevir, bool onlyResponse)
		{
			throw new NotImplementedException();
		}

		public override bool RetractCanceledEArchiveBase(string fileName, byte[] bytes, string UUID)
		{
			throw new NotImplementedException();
		}

		public override bool RetractCanceledEMustBase(string fileName, byte[] bytes, string UUID, string elementID)
		{
			throw new NotImplementedException();
		}

		public override void GetApplicationResponseDespatchByList(List<EnvelopeParams> envelopeParams, bool downloadEnvelopesDevir, bool onlyResponse)
		{
			throw new NotImplementedException();
		}

		public override void GetApplicationResponseEnvelope(string instanceIdentifier, int inckeyno,
				bool downloadEnvelopes, ref string responseCode, ref string responseDesc)
		{
			int returnValue = 0;

			// With downloadEnvelopes set, every waiting incoming document is received and
			// processed first.
			if (downloadEnvelopes)
				ReceiveFirst(inckeyno);

			// An inckeyno of -1 means receive only: no status is fetched, and the ref values stay
			// as passed.
			if (inckeyno == -1)
				return;

			EFatura.EFaturaIsisService.DocumentType document = null;

			var envelope = EnvelopeHelper.Instance.GetEnvelope(inckeyno);
			// For an envelope of TIP 1 without seal usage, the identifier is first exchanged for a
			// new id from getDocumentStatus (kind 2), and the response is then fetched under that
			// id.
			if (!_signatureSettings.SEAL_USAGE && envelope.TIP == 1)
			{
				string newId = string.Empty;
				try
				{
					_fClient.getDocumentStatus(out returnValue, out responseDesc, out newId, 2, instanceIdentifier, _sessionId);
				}
				catch (System.ServiceModel.FaultException exc)
				{
					// A fault with no new id reports responseCode -1 with the fault message.
					if (string.IsNullOrEmpty(newId))
					{
						responseCode = "-1";
						responseDesc = exc.Message;
						return;
					}
				}

				// With no new id, the numeric status from the call becomes responseCode and no
				// response is fetched.
				if (string.IsNullOrEmpty(newId))
				{
					responseCode = returnValue.ToString();
					return;
				}

				instanceIdentifier = newId;
			}

			try
			{
				// A false return or a null document leaves responseCode and responseDesc as the
				// caller passed them.
				if (!_fClient.getApplicationResponse(out document, instanceIdentifier, _sessionId))
					return;
				if (document == null)
					return;

				// The document bytes are a zip whose content is the ApplicationResponse XML.
				var response = (ApplicationResponseType)Serialization.DeSerializeObject(ZipOperations.Extract(document.binaryData), typeof(ApplicationResponseType));
				responseCode = response.GetResponseCode();
				responseDesc = response.GetResponseDesc();
			}
			catch (System.Exception exc)
			{
				// Failures are logged with the identifier that was used, then rethrown.
				Dorlevel.EFatura.DataObjects.Repository.EFaturaRepository.InsertLog(string.Format("getApplicationResponse failed for envelopeId:{0} detail:{1}", instanceIdentifier, exc));
				throw;
			}
		}

		public override void Login()
		{
			// The stored integrator password is encrypted and is decrypted with AES only for this
			// request.
			LoginType loginData = new LoginType
			{
				userName = _signatureSettings.INTEGRATOR_USER,
				passWord = NCipherUtility.Decrypt<AesManaged>(_signatureSettings.INTEGRATOR_PASSWORD),
				version = _signatureSettings.INTEGRATOR_VERSION
			};
			try
			{
				_fClient.Login(out _sessionId, loginData);
				SessionId = _sessionId;
			}
			catch (System.Exception exc)
			{
				Dorlevel.EFatura.DataObjects.Repository.EFaturaRepository.InsertLog(string.Format("Login failed:{0}", exc));
				throw;
			}
		}

		public override void Logout()
		{

			_fClient.Logout(_sessionId);
			_sessionId = string.Empty;
			SessionId = string.Empty;
		}

		public override void SendIntegratorApplicationResponse(string fileName)
		{
			// Without seal usage the file is sent as an application response; with seal usage, the
			// whole file goes out as an envelope through SendDocument.
			if (!_signatureSettings.SEAL_USAGE)
			{
				var bytes = File.ReadAllBytes(fileName);

				var env = (Dorlevel.EFatura.Envelope.StandardBusinessDocument)Serialization.DeSerializeObject(
					ZipOperations.Extract(bytes),
					typeof(Dorlevel.EFatura.Envelope.StandardBusinessDocument));

				// The envelope's first Receiver identifier is the party passed to
				// sendApplicationResponse, and "defaultgb" is used when the header lists no
				// receiver.
				var senderId = env.StandardBusinessDocumentHeader.Receiver.DefaultIfEmpty(new Dorlevel.EFatura.Envelope.Partner("defaultgb")).First().Identifier.Value;

				var elements = env.Package.ParseElements();
				// When the first package element is an ApplicationResponse, the file is replaced
				// by a zip that holds only that response's XML, so the bytes and hash sent below
				// come from the rewritten file.
				if (elements.Count > 0 && elements[0].GetType() == typeof(ApplicationResponseType))
				{
					var response = (ApplicationResponseType)elements[0];
					var xmlString = Serialization.SerializeObject(response);

					File.Delete(fileName);
					ZipOperations.ZipContent(xmlString, fileName);
				}

				using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
				{
					var binaryData = new byte[fs.Length];

					var numBytesToRead = (int)fs.Length;
					var numBytesRead = 0;

					int n;
					while (numBytesToRead > 0)
					{
						// Read may return anything from 0 to numBytesToRead.
						n = fs.Read(binaryData, numBytesRead, numBytesToRead);

						// Break when the end of the file is reached.
						if (n == 0)
							break;

						numBytesRead += n;
						numBytesToRead -= n;
					}

					_fClient.sendApplicationResponse(new DocumentType
					{
						binaryData = binaryData,
						fileName = Path.GetFileName(fileName),
						hash = MD5Hash.GetMD5Hash(fileName)
					}, senderId, _sessionId);
				}
			}
			else
			{
				SendDocument(fileName);
			}
		}
		#endregion

		#region EArchive

		public override long SendEArchiveDocument(string fileName, byte[] bytes)
		{
			throw new NotImplementedException();
		}

		public override long SendGIBEArchiveDocument(string fileName, byte[] bytes, string TFACode)
		{
			throw new NotImplementedException();
		}

		public override void Get2FACode(out int responseCode, out string responseDesc)
		{
			throw new NotImplementedException();
		}










		#region Mustahsil


		public override int SendEMustahsilDocument(string fileName, byte[] bytes)
		{
			throw new NotImplementedException();
		}
		public override int SendEMustahsilCancelDocument(string fileName, string UUID, string elementID, byte[] bytes)
		{
			throw new NotImplementedException();
		}

		#endregion


		#region GetDocumentStatus
		public override void GetDocumentStatus(long id, string uuid, out string envelopeId,
			out int responseCode, out string responseDesc)
		{
			throw new NotImplementedException();
		}
		#endregion


		#region Receive
		/// <summary>
		/// Chooses the branch code for received documents, then pulls documents one at a time until
		/// receiveDocument returns false.
		/// </summary>
		private void ReceiveFirst(int inckeyno)
		{
			DocumentType1 result = null;
			// The branch defaults to INTEGRATOR_BRANCH, or to 0 when that is unset.
			var envelope = new Dorlevel.EFatura.DataObjects.TBLEFATZARF { SUBE_KODU = _signatureSettings.INTEGRATOR_BRANCH ?? 0 };
			// Without a configured branch, the branch comes from the envelope of inckeyno;
			// SUBE_KODU 3, for example, gives branch 3. A missing envelope stops the receive,
			// while a lookup exception is ignored and leaves branch 0.
			if (!_signatureSettings.INTEGRATOR_BRANCH.HasValue && inckeyno != -1)
			{
				try
				{
					envelope = EnvelopeHelper.Instance.GetEnvelope(inckeyno);
					if (envelope == null)
						return;
				}
				catch { }
			}

			while (_fClient.receiveDocument(out result, _sessionId))
			{
				try
				{
					Dorlevel.EFatura.DataObjects.Repository.EFaturaRepository.InsertLog(string.Format("Document Received:{0}", result.fileName));
					Dorlevel.EFatura.DataObjects.Repository.EFaturaRepository.InsertLog(string.Format("Processing document:{0}", result.fileName));
					ProcessDocument(result, _signatureSettings.INTEGRATOR_BRANCH ?? envelope.SUBE_KODU, _signatureSettings.INTEGRATOR_OLDDATA);
					// A document is acknowledged only after ProcessDocument succeeds.
					ReceiveDone(result.fileName);
					Dorlevel.EFatura.DataObjects.Repository.EFaturaRepository.InsertLog(string.Format("Receive Done Send:{0}", result.fileName));
				}
				catch (System.Exception exc)
				{
					Dorlevel.EFatura.DataObjects.Repository.EFaturaRepository.InsertLog(string.Format("Exception on Receive First:{0}", exc));
					// Any failure is logged and ends the loop, so that document is not
					// acknowledged and later ones are not fetched in this call.
					break;
				}
			}
		}

		private void ReceiveDone(string fileId)
		{
			_fClient.receiveDone(fileId, _sessionId);
		}

		/// <summary>
		/// Copies the received document into the documentType that EnvelopeHelper expects and
		/// processes it as successfully handled, with user I/O type and DateTime.MinValue as its
		/// date.
		/// </summary>
		public void ProcessDocument(DocumentType1 documentRequest, short branchCode, string oldData)
		{
			try
			{
				EnvelopeHelper.Instance.ProcessDocumentWithoutResponse(
					new EFaturaWebService.documentType
					{
						binaryData = new EFaturaWebService.base64Binary
						{
							Value = documentRequest.binaryData.Value,
							contentType = documentRequest.binaryData.contentType
						},
						fileName = documentRequest.fileName,
						hash = documentRequest.hash
					},
					branchCode,
					oldData,
					DateTime.MinValue,
					Enums.StateCodeType.stEnvelopeHandledSuccessfully,
					(byte)IoType.sIo_USER);
			}
			catch (System.Exception exc)
			{
				Dorlevel.EFatura.DataObjects.Repository.EFaturaRepository.InsertLog(string.Format("Exception on IsisService.ProcessDocument:{0}", exc));
				// A duplicate envelope id is logged but not rethrown, so ReceiveFirst still
				// acknowledges that document; any other exception propagates.
				if (!(exc is Dorlevel.EFatura.Service.ExistingEnvelopeIdException)) throw;
			}
		}

		public override EFaturaWebService.documentReturnType SendDespatch(string fileName, string alias, bool sealUsage, bool receipt)
		{
			throw new NotImplementedException();
		}

		public override EFaturaWebService.documentReturnType SendDespatchEnvelope(string fileName, bool receipt)
		{
			throw new NotImplementedException();
		}

		public override void GetApplicationResponseDespatch(string instanceIdentifier, int inckeyno, bool downloadEnvelopes, ref string responseCode, ref string responseDesc)
		{
			throw new NotImplementedException();
		}
        #endregion

        public override void GetMustahsilStatus(string uuID, out int responseCode, out string responseDesc)
        {
            throw new NotImplementedException();
        }

        #endregion

        public override void GetDocumentList(DateTime startDate, DateTime endDate, int dateBy, int userId)
        {
            throw new NotImplementedException();
        }

        public override void GetGIBDocumentStatus(string uuid, out int responseCode, out string responseDesc, out string GIBDocNo)
        {
            throw new NotImplementedException();
        }

        public override void GetIVDDocumentList(DateTime beginDate, DateTime endDate, int branch)
        {
            throw new NotImplementedException();
        }

        public override bool ObjectionToEArchive(string gibFatirsNo, string UUID, string objectionMethod, string description)
        {
            throw new NotImplementedException();
        }

        public override long CancelGIBEArchiveDocument(string UUID, string description)
        {
            throw new NotImplementedException();
        }

        public override void GetCancelGIBEArchiveStatus(string UUID, out int responseCode, out string responseDesc)
        {
            throw new NotImplementedException();
        }

        #region IDisposable Support
        
        /// <summary>
        /// Disposes the client only if it implements IDisposable.
        /// </summary>
        public void Dispose()
        {
            (_fClient as IDisposable)?.Dispose();
        }
        #endregion

    }

}
