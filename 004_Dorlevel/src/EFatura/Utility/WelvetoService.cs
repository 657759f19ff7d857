using EFaturaContracts;
using Dorlevel.EFatura.DataObjects;
using Dorlevel.EFatura.DataObjects.Entity;
using Dorlevel.EFatura.DataObjects.Repository;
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
using EFatura.Base;
using EFatura.EFaturaWebService;
using EFatura.EFaturaWelvetoService;
using DocumentType = EFatura.EFaturaWelvetoService.DocumentType;
using ElementType = Dorlevel.EFatura.Enums.ElementType;

namespace EFatura.Utility
{
	/// <summary>
	/// Welveto entegratörü (DorlevelClientInterfaceService) ile zarf, fatura, uygulama yanıtı ve e-arşiv gönderimi ve alımı.
	/// </summary>
	[ComVisible(false)]
	class WelvetoService : EFaturaServiceBase, IDisposable
	{
		private const string Contenttype = "application/zip";

		readonly DorlevelClientInterfaceServiceClient _fClient;

		string _sessionId;

		private TBLEIMZAREG _signatureSettings;

		public TBLEIMZAREG SignatureSettings
		{
			get { return _signatureSettings; }
			set
			{
				_signatureSettings = value;
				Login();
			}
		}

		public WelvetoService(bool test)
		{
			var binding = new BasicHttpBinding(BasicHttpSecurityMode.Transport);
			binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
			var quotas = new XmlDictionaryReaderQuotas
			{
				MaxStringContentLength = int.MaxValue,
				MaxArrayLength = int.MaxValue,
				MaxBytesPerRead = int.MaxValue,
				MaxDepth = int.MaxValue,
				MaxNameTableCharCount = int.MaxValue
			};
			binding.ReaderQuotas = quotas;
			binding.MaxReceivedMessageSize = int.MaxValue;

			// WelvetoServiceUrl (appSettings of the host's config) points the client at another Welveto address.
			var url = System.Configuration.ConfigurationManager.AppSettings["WelvetoServiceUrl"] ?? (test ? @"https://erptest.welveto.example/DorlevelClientInterfaceService.svc" : @"https://erp.welveto.example/DorlevelClientInterfaceService.svc");
			ConfigureProxy(url);
			_fClient = new DorlevelClientInterfaceServiceClient(binding, new EndpointAddress(new Uri(url)));
		}

		private static DocumentType CreateDocument(byte[] bytes, string fileName, string hash)
		{
			return new DocumentType
			{
				binaryDataField = new base64BinaryData { valueField = bytes, contentTypeField = Contenttype },
				fileNameField = Path.GetFileName(fileName),
				hashField = hash
			};
		}

		public override documentReturnType SendDocument(string fileName)
		{
			return SendDocument(new base64Binary { Value = File.ReadAllBytes(fileName), contentType = Contenttype }, fileName, MD5Hash.GetMD5Hash(fileName));
		}

		public override documentReturnType SendInvoice(string fileName, string alias)
		{
			return SendInvoice(new base64Binary { Value = File.ReadAllBytes(fileName), contentType = Contenttype }, fileName, MD5Hash.GetMD5Hash(fileName), alias);
		}

		public override documentReturnType SendDocument(base64Binary binaryData, string fileName, string hash)
		{
			var result = _fClient.sendEnvelope(out _, CreateDocument(binaryData.Value, fileName, hash), _sessionId);
			return new documentReturnType { msg = result ? "ZARF(ENVELOPE) BASARIYLA ALINDI" : "ZARF(ENVELOPE) GONDERIMINDE HATA OLUSTU" };
		}

		public override documentReturnType SendInvoice(base64Binary binaryData, string fileName, string hash, string alias)
		{
			var result = _fClient.sendInvoice(out _, CreateDocument(binaryData.Value, fileName, hash), alias, _sessionId);
			return new documentReturnType { msg = result ? "ZARF(INVOICE) BASARIYLA ALINDI" : "ZARF(INVOICE) GONDERIMINDE HATA OLUSTU" };
		}

		public override getAppRespResponseType GetApplicationResponse(string instanceIdentifier)
		{
			if (!_fClient.getApplicationResponse(out _, out var document, instanceIdentifier, _sessionId) || document == null)
				return null;
			return new getAppRespResponseType { applicationResponse = System.Text.Encoding.UTF8.GetString(ZipOperations.Extract(document.binaryDataField.valueField)) };
		}

		public override void GetApplicationResponseEnvelope(string instanceIdentifier, int inckeyno, bool downloadEnvelopes, ref string responseCode, ref string responseDesc)
		{
			if (downloadEnvelopes)
				ReceiveFirst(inckeyno);
			if (inckeyno == -1)
				return;
			try
			{
				if (!_fClient.getApplicationResponse(out _, out var document, instanceIdentifier, _sessionId) || document == null)
					return;
				var envelope = (StandardBusinessDocument)Serialization.DeSerializeObject(ZipOperations.Extract(document.binaryDataField.valueField), typeof(StandardBusinessDocument));
				if (envelope.Package.Elements[0].ElementType.GetXmlEnumFromString<ElementType>() != ElementType.etApplicationResponse)
					return;
				var response = (ApplicationResponseType)Serialization.DeSerializeObject(envelope.Package.Elements[0].ElementList.Any[0].OuterXml, typeof(ApplicationResponseType));
				responseCode = response.GetResponseCode();
				responseDesc = response.GetResponseDesc();
			}
			catch (Exception ex)
			{
				responseCode = "-1";
				responseDesc = ex.Message;
			}
		}

		public override void GetDownloadDocuments(int BelgeTip)
		{
			ReceiveFirst(-1);
		}

		public sealed override void Login()
		{
			var login = new LoginType
			{
				userNameField = _signatureSettings.INTEGRATOR_USER,
				passWordField = NCipherUtility.Decrypt<System.Security.Cryptography.AesManaged>(_signatureSettings.INTEGRATOR_PASSWORD),
				versionField = _signatureSettings.INTEGRATOR_VERSION
			};
			try
			{
				_fClient.Login(out _, out _sessionId, login);
				SessionId = _sessionId;
			}
			catch (Exception ex)
			{
				EFaturaRepository.InsertLog(string.Format("Login failed:{0}", ex));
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
			if (_signatureSettings.SEAL_USAGE)
			{
				SendDocument(fileName);
				return;
			}

			var envelope = (StandardBusinessDocument)Serialization.DeSerializeObject(ZipOperations.Extract(File.ReadAllBytes(fileName)), typeof(StandardBusinessDocument));
			var receiver = envelope.StandardBusinessDocumentHeader.Receiver.DefaultIfEmpty(new Partner("defaultgb")).First().Identifier.Value;
			var elements = envelope.Package.ParseElements();
			if (elements.Count > 0 && elements[0].GetType() == typeof(ApplicationResponseType))
			{
				var xml = Serialization.SerializeObject((ApplicationResponseType)elements[0]);
				File.Delete(fileName);
				ZipOperations.ZipContent(xml, fileName);
			}
			_fClient.sendApplicationResponse(out _, CreateDocument(File.ReadAllBytes(fileName), fileName, MD5Hash.GetMD5Hash(fileName)), receiver, _sessionId);
		}

		public override long SendEArchiveDocument(string fileName, byte[] bytes)
		{
			return _fClient.sendEArchiveDocument(out _, CreateDocument(bytes, fileName, MD5Hash.GetMD5Hash(bytes)), EArchiveDocumentTypes.INVOICE, true, false, true, _sessionId);
		}

		public override void GetDocumentStatus(long id, string uuid, out string envelopeId, out int responseCode, out string responseDesc)
		{
			_fClient.getDocumentStatus(out _, out responseCode, out _, out responseDesc, out envelopeId, 5, true, uuid, (int)id, true, _sessionId);
		}

		public void ProcessDocument(DocumentType documentRequest, short branchCode, string oldData)
		{
			try
			{
				EnvelopeHelper.Instance.ProcessDocumentWithoutResponse(new documentType
				{
					binaryData = new base64Binary { Value = documentRequest.binaryDataField.valueField, contentType = documentRequest.binaryDataField.contentTypeField },
					fileName = documentRequest.fileNameField,
					hash = documentRequest.hashField
				}, branchCode, oldData, documentRequest.currentDateField, Enums.StateCodeType.stEnvelopeHandledSuccessfully, Enums.ManagerType.IntegratorB2B);
			}
			catch (Exception ex)
			{
				EFaturaRepository.InsertLog(string.Format("Exception on WelvetoService.ProcessDocument:{0}", ex));
				if (!(ex is Dorlevel.EFatura.Service.ExistingEnvelopeIdException)) throw;
			}
		}

		private void ReceiveFirst(int inckeyno)
		{
			var envelope = new TBLEFATZARF { SUBE_KODU = _signatureSettings.INTEGRATOR_BRANCH ?? 0 };
			if (!_signatureSettings.INTEGRATOR_BRANCH.HasValue && inckeyno != -1)
				try
				{
					envelope = EnvelopeHelper.Instance.GetEnvelope(inckeyno);
				}
				catch
				{
					//inckeyno is not a correct number, cont.
				}

			while (_fClient.receiveDocument(out _, out var document, _sessionId) && document != null)
			{
				try
				{
					EFaturaRepository.InsertLog(string.Format("Document Received:{0}", document.fileNameField));
					ProcessDocument(document, _signatureSettings.INTEGRATOR_BRANCH ?? envelope.SUBE_KODU, _signatureSettings.INTEGRATOR_OLDDATA);
					_fClient.receiveDone(out _, document.fileNameField, _sessionId);
					EFaturaRepository.InsertLog(string.Format("Receive Done Send:{0}", document.fileNameField));
				}
				catch (Exception ex)
				{
					EFaturaRepository.InsertLog(string.Format("Exception on Receive First:{0}", ex));
					break;
				}
			}
		}

		// Welveto servisi aşağıdaki işlemleri sunmaz.

		public override documentReturnType SendDespatch(string fileName, string alias, bool sealUsage, bool receipt) => throw new NotSupportedException();

		public override documentReturnType SendDespatchEnvelope(string fileName, bool receipt) => throw new NotSupportedException();

		public override void GetApplicationResponseDespatch(string instanceIdentifier, int inckeyno, bool downloadEnvelopes, ref string responseCode, ref string responseDesc) => throw new NotSupportedException();

		public override void GetApplicationResponseDespatchByList(List<EnvelopeParams> envelopeParams, bool downloadEnvelopesDevir, bool onlyResponse) => throw new NotSupportedException();

		public override void GetApplicationResponseInvoiceByList(List<EnvelopeParams> envelopeParams, bool downloadEnvelopesDevir, bool onlyResponse) => throw new NotSupportedException();

		public override int SendEMustahsilDocument(string fileName, byte[] bytes) => throw new NotSupportedException();

		public override int SendEMustahsilCancelDocument(string fileName, string UUID, string elementID, byte[] bytes) => throw new NotSupportedException();

		public override void GetMustahsilStatus(string uuID, out int responseCode, out string responseDesc) => throw new NotSupportedException();

		public override void GetDocumentList(DateTime startDate, DateTime endDate, int dateBy, int userId) => throw new NotSupportedException();

		public override void GetIVDDocumentList(DateTime beginDate, DateTime endDate, int branch) => throw new NotSupportedException();

		public override bool RetractCanceledEArchiveBase(string fileName, byte[] bytes, string UUID) => throw new NotSupportedException();

		public override bool ObjectionToEArchive(string gibFatirsNo, string UUID, string objectionMethod, string description) => throw new NotSupportedException();

		public override bool RetractCanceledEMustBase(string fileName, byte[] bytes, string UUID, string elementID) => throw new NotSupportedException();

		public override long SendGIBEArchiveDocument(string fileName, byte[] bytes, string TFACode) => throw new NotSupportedException();

		public override long CancelGIBEArchiveDocument(string UUID, string description) => throw new NotSupportedException();

		public override void GetCancelGIBEArchiveStatus(string UUID, out int responseCode, out string responseDesc) => throw new NotSupportedException();

		public override void Get2FACode(out int responseCode, out string responseDesc) => throw new NotSupportedException();

		public override void GetGIBDocumentStatus(string uuid, out int responseCode, out string responseDesc, out string GIBDocNo) => throw new NotSupportedException();

		public void Dispose()
		{
			((IDisposable)_fClient)?.Dispose();
		}
	}
}
