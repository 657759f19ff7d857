/*
 * Talks to the Veriban transfer service over a Windows-authenticated HTTPS WCF client. It logs in
 * with the integrator credentials from the signature settings, sends zipped envelopes, invoices
 * and application responses, and downloads incoming documents into local envelope storage.
 * Assigning SignatureSettings logs in at once and stores the session id that every later service
 * call passes along, so the settings must be assigned before any send or receive. The file-path
 * send methods read the file into bytes and hand them to the overloads that build the service
 * request. GetApplicationResponseEnvelope can first pull all pending documents through
 * ReceiveFirst, which passes each one to ProcessDocument and then acknowledges it with
 * ReceiveDone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using EFatura.Base;
using Dorlevel.EFatura.Utility;
using Dorlevel.EFatura.MainDoc;
using Dorlevel.EFatura.DataObjects;
using Dorlevel.EFatura.DataObjects.Repository;
using Dorlevel.EFatura.Envelope;
using System.ServiceModel;
using System.Xml;
using EFatura.Enums;
using EFatura.EFaturaWebService;
using System.ServiceModel.Discovery;
using Dorlevel.EFatura.DataObjects.Entity;
using EFatura.EFaturaVeribanService;

namespace EFatura.Utility
{
    [ComVisible(false)]
    internal class VeribanService : EFaturaServiceBase, IDisposable
    {
        #region Fields

        /// <summary>
        /// Every outgoing payload is labelled as a zip archive.
        /// </summary>
        private const string Contenttype = "application/zip";

        private readonly DorlevelServiceClient _fClient;
        /// <summary>
        /// Filled by Login and blanked by Logout; it is passed with every service call.
        /// </summary>
        private string? _sessionId;
        private TBLEIMZAREG? _signatureSettings;

        public TBLEIMZAREG? SignatureSettings
        {
            get => _signatureSettings;
            // Assigning settings logs in immediately, so a failed login surfaces as an exception
            // from this setter.
            set
            {
                _signatureSettings = value;
                Login();
            }
        }

        #endregion Fields

        #region Constructors

        public VeribanService(bool test)
        {
            // Transport security means HTTPS, with the caller authenticated by Windows credentials
            // and no proxy credentials.
            var binding = new BasicHttpBinding(BasicHttpSecurityMode.Transport);
            binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Windows;
            binding.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.None;

            // Every reader quota and the received-message size are raised to int.MaxValue, so
            // large zipped documents are not rejected by the WCF default limits.
            var quotas = new XmlDictionaryReaderQuotas();
            quotas.MaxStringContentLength = int.MaxValue;
            quotas.MaxArrayLength = int.MaxValue;
            quotas.MaxBytesPerRead = int.MaxValue;
            quotas.MaxDepth = int.MaxValue;
            quotas.MaxNameTableCharCount = int.MaxValue;

            binding.GetType().GetProperty("ReaderQuotas").SetValue(binding, quotas, null);
            binding.GetType().GetProperty("MaxReceivedMessageSize").SetValue(binding, int.MaxValue, null);

            // VeribanServiceUrl (appSettings of the host's config) points the client at another Veriban address.
            var url = System.Configuration.ConfigurationManager.AppSettings["VeribanServiceUrl"] ?? (test ? @"https://transfertest.veriban.com.tr/DorlevelService.svc" : @"https://transfer.veriban.com.tr/DorlevelService.svc");
            ConfigureProxy(url);

            _fClient = new DorlevelServiceClient(binding, new EndpointAddress(new Uri(url)));
            if (_fClient.ClientCredentials != null)
            {
                _fClient.ClientCredentials.Windows.AllowedImpersonationLevel = System.Security.Principal.TokenImpersonationLevel.Delegation;
                // Mono's HTTP channel asks a user name for Windows (Negotiate) authentication; Windows takes the logged-on user's.
                _fClient.ClientCredentials.UserName.UserName = Environment.UserName;
            }
        }

        #endregion Constructors

        #region Public Overrides

        public override documentReturnType SendDocument(string fileName)
        {
            // The hash is taken through MD5Hash before the file is opened, and the same path is
            // then read for the payload.
            var md5 = MD5Hash.GetMD5Hash(fileName);
            using (var fStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                var data = new byte[fStream.Length];
                int bytesToRead = (int)fStream.Length;
                int offset = 0;
                // Read may return fewer bytes than asked for, so the loop continues until the
                // whole length is read or the stream ends. The (int) cast requires the file to fit
                // in an int-sized array.
                while (bytesToRead > 0)
                {
                    int n = fStream.Read(data, offset, bytesToRead);
                    if (n == 0)
                        break;
                    offset += n;
                    bytesToRead -= n;
                }
                var binaryData = new base64Binary { Value = data, contentType = Contenttype };
                return SendDocument(binaryData, fileName, md5);
            }
        }

        public override documentReturnType SendInvoice(string fileName, string? alias)
        {
            // Same reading steps as SendDocument(string); only the final service call differs.
            var md5 = MD5Hash.GetMD5Hash(fileName);
            using (var fStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                var data = new byte[fStream.Length];
                int bytesToRead = (int)fStream.Length;
                int offset = 0;
                while (bytesToRead > 0)
                {
                    int n = fStream.Read(data, offset, bytesToRead);
                    if (n == 0)
                        break;
                    offset += n;
                    bytesToRead -= n;
                }
                var binaryData = new base64Binary { Value = data, contentType = Contenttype };
                return SendInvoice(binaryData, fileName, md5, alias);
            }
        }

        public override documentReturnType SendDocument(base64Binary? binaryData, string fileName, string hash)
        {
            // binaryData must be non-null, since its Value is read here; only the file name, not
            // the full path, is sent.
            var request = new DocumentType
            {
                binaryData = binaryData.Value,
                fileName = Path.GetFileName(fileName),
                hash = hash
            };

            var result = _fClient.sendEnvelope(request, _sessionId);

            // The service returns only a boolean, which is turned into a fixed success or failure
            // message.
            return new documentReturnType { msg = result ? "ZARF(ENVELOPE) BASARIYLA ALINDI" : "ZARF(ENVELOPE) GONDERIMINDE HATA OLUSTU" };
        }

        public override documentReturnType SendInvoice(base64Binary? binaryData, string fileName, string hash, string alias)
        {
            var request = new DocumentType
            {
                binaryData = binaryData.Value,
                fileName = Path.GetFileName(fileName),
                hash = hash
            };

            // Uses the invoice operation of the service rather than the envelope operation; the
            // alias argument is not part of the request.
            var result = _fClient.sendInvoice(request, _sessionId);

            return new documentReturnType { msg = result ? "ZARF(INVOICE) BASARIYLA ALINDI" : "ZARF(INVOICE) GONDERIMINDE HATA OLUSTU" };
        }

        public override void GetApplicationResponseEnvelope(string instanceIdentifier, int inckeyno, bool downloadEnvelopes, ref string responseCode, ref string responseDesc)
        {
            // Downloading runs before the -1 check, so a call with inckeyno -1 still pulls pending
            // documents but skips the response query.
            if (downloadEnvelopes)
                ReceiveFirst(inckeyno);

            if (inckeyno == -1)
                return;

            try
            {
                // If the service reports no response, or the document is missing, responseCode and
                // responseDesc keep the values the caller passed in.
                if (!_fClient.getApplicationResponse(out var documentType, instanceIdentifier, _sessionId))
                    return;
                if (documentType == null)
                    return;
                var sbd = (StandardBusinessDocument?)Serialization.DeSerializeObject(ZipOperations.Extract(documentType.binaryData), typeof(StandardBusinessDocument));
                // Only the first package element is inspected; if it is not an application
                // response, the method returns without setting the outputs.
                if (sbd.Package.Elements[0].ElementType.GetXmlEnumFromString<Dorlevel.EFatura.Enums.ElementType>() != Dorlevel.EFatura.Enums.ElementType.etApplicationResponse) return;
                var applicationResponse = (ApplicationResponseType?)Serialization.DeSerializeObject(sbd.Package.Elements[0].ElementList.Any[0].OuterXml, typeof(ApplicationResponseType));
                responseCode = applicationResponse.GetResponseCode();
                responseDesc = applicationResponse.GetResponseDesc();
            }
            catch (FaultException ex)
            {
                // Failures are reported as code "-1". A fault that has detail gives its reason
                // text, and any other fault gives the exception message.
                responseCode = "-1";
                var fault = ex.CreateMessageFault();
                responseDesc = fault.HasDetail ? fault.Reason.ToString() : ex.Message;
            }
            catch (Exception ex)
            {
                responseCode = "-1";
                responseDesc = ex.Message;
            }
        }

        public override sealed void Login()
        {
            // Needs SignatureSettings to be set; the stored password is decrypted with AES before
            // it is sent.
            var loginType = new LoginType
            {
                userName = _signatureSettings.INTEGRATOR_USER,
                password = EFaturaContracts.NCipherUtility.Decrypt<AesManaged>(_signatureSettings.INTEGRATOR_PASSWORD),
                version = _signatureSettings.INTEGRATOR_VERSION
            };

            try
            {
                // The session id is written to this class and to the base SessionId, so both stay
                // in step.
                _fClient.Login(out _sessionId, loginType);
                SessionId = _sessionId;
            }
            catch (Exception ex)
            {
                // The failure is logged and then rethrown unchanged.
                EFaturaRepository.InsertLog($@"Login failed:{ex}");
                throw;
            }
        }

        public override void Logout()
        {
            // Both session fields are blanked after the service call, so later calls carry an
            // empty session.
            _fClient.Logout(_sessionId);
            _sessionId = string.Empty;
            SessionId = string.Empty;
        }

        public override void SendIntegratorApplicationResponse(string fileName)
        {
            // Without seal usage, the application response is rebuilt and sent through the
            // dedicated operation. With seal usage, the file goes out as an ordinary envelope.
            if (!_signatureSettings.SEAL_USAGE)
            {
                var sbd = (StandardBusinessDocument?)Serialization.DeSerializeObject(ZipOperations.Extract(File.ReadAllBytes(fileName)), typeof(StandardBusinessDocument));
                var elements = sbd.Package.ParseElements();
                // When the first element is an application response, the file is replaced by a zip
                // that holds only that response's XML. The delete comes first so that ZipContent
                // writes a fresh file at the same path.
                if (elements.Count > 0 && elements[0].GetType() == typeof(ApplicationResponseType))
                {
                    var xml = Serialization.SerializeObject((ApplicationResponseType)elements[0]);
                    File.Delete(fileName);
                    ZipOperations.ZipContent(xml, fileName);
                }

                using (var fStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    var data = new byte[fStream.Length];
                    int bytesToRead = (int)fStream.Length;
                    int offset = 0;
                    while (bytesToRead > 0)
                    {
                        int n = fStream.Read(data, offset, bytesToRead);
                        if (n == 0)
                            break;
                        offset += n;
                        bytesToRead -= n;
                    }
                    // The hash is computed after any rewrite above, so it matches the bytes
                    // actually sent.
                    var documentRequest = new DocumentType { binaryData = data, fileName = Path.GetFileName(fileName), hash = MD5Hash.GetMD5Hash(fileName) };
                    _fClient.sendApplicationResponse(documentRequest, _sessionId);
                }
            }
            else
            {
                SendDocument(fileName);
            }
        }

        #endregion Public Overrides

        #region Public Request Actions

        public void ProcessDocument(DocumentType documentRequest, short branchCode, string oldData)
        {
            try
            {
                // Copies the service document into the documentType shape used by EnvelopeHelper,
                // wrapping the raw bytes in base64Binary without a content type.
                var documentTypeRequest = new documentType
                {
                    binaryData = new base64Binary { Value = documentRequest.binaryData },
                    fileName = documentRequest.fileName,
                    hash = documentRequest.hash
                };

                // Each downloaded document is stored as successfully handled and tagged as an
                // IntegratorB2B document.
                EnvelopeHelper.Instance.ProcessDocumentWithoutResponse(
                    documentTypeRequest,
                    branchCode,
                    oldData,
                    documentRequest.currentDate,
                    StateCodeType.stEnvelopeHandledSuccessfully,
                    ManagerType.IntegratorB2B);
            }
            catch (Exception ex)
            {
                EFaturaRepository.InsertLog($@"Exception on LogoService.ProcessDocument:{ex}");
                // An envelope that already exists is only logged, so the caller goes on to
                // acknowledge it. Any other error is rethrown after logging.
                if (!(ex is Dorlevel.EFatura.Service.ExistingEnvelopeIdException)) throw;
            }
        }

        #endregion Public Request Actions

        #region Private Request Actions
        
        /// <summary>
        /// Decides the branch code for stored documents. The configured INTEGRATOR_BRANCH is used
        /// first, then the branch of envelope inckeyno, and 0 otherwise.
        /// </summary>
        private void ReceiveFirst(int inckeyno)
        {
            DocumentType? document = null;
            var envelope = new TBLEFATZARF
            {
                SUBE_KODU = _signatureSettings.INTEGRATOR_BRANCH ?? 0
            };
            // With no configured branch, a missing envelope ends the download before anything is
            // received. An exception from GetEnvelope is ignored and leaves branch 0.
            if (_signatureSettings.INTEGRATOR_BRANCH == null && inckeyno != -1)
            {
                try
                {
                    envelope = EnvelopeHelper.Instance.GetEnvelope(inckeyno);
                    if (envelope == null)
                        return;
                }
                catch { }
            }

            // Keeps asking for documents until the service reports that none are left.
            while (_fClient.receiveDocument(out document, _sessionId))
            {
                try
                {
                    EFaturaRepository.InsertLog($@"Document Received:{document.fileName}");
                    EFaturaRepository.InsertLog($@"Processing document:{document.fileName}");

                    ProcessDocument(document, _signatureSettings.INTEGRATOR_BRANCH ?? envelope.SUBE_KODU, _signatureSettings.INTEGRATOR_OLDDATA);
                    
                    // A document is acknowledged only after it has been processed, so a document
                    // whose processing failed is not marked as received.
                    ReceiveDone(document.fileName);

                    EFaturaRepository.InsertLog($@"Receive Done Send:{document.fileName}");
                }
                catch (Exception exc)
                {
                    EFaturaRepository.InsertLog($@"Exception on Receive First:{exc}");
                    // The first failure stops the loop, so later pending documents wait for the
                    // next call.
                    break;
                }
            }
        }

        private void ReceiveDone(string fileId) => _fClient.receiveDone(fileId, _sessionId);

        #endregion  Private Request Actions

        public override getAppRespResponseType GetApplicationResponse(string instanceIdentifier)
        {
            // Returns null when the service has no response for the identifier. Otherwise the
            // zipped payload is unpacked and returned as UTF-8 text.
            if (!_fClient.getApplicationResponse(out var documentType, instanceIdentifier, _sessionId) || documentType == null)
                return null;
            return new getAppRespResponseType { applicationResponse = System.Text.Encoding.UTF8.GetString(ZipOperations.Extract(documentType.binaryData)) };
        }

        // Veriban servisi bu işlemleri sunmaz.

        public override void GetApplicationResponseDespatch(string instanceIdentifier, int inckeyno, bool downloadEnvelopes, ref string responseCode, ref string responseDesc)
        {
            throw new NotImplementedException();
        }

        public override void GetApplicationResponseDespatchByList(List<EnvelopeParams> envelopeParams, bool downloadEnvelopesDevir, bool onlyResponse)
        {
            throw new NotImplementedException();
        }

        public override void GetApplicationResponseInvoiceByList(List<EnvelopeParams> envelopeParams, bool downloadEnvelopesDevir, bool onlyResponse)
        {
            throw new NotImplementedException();
        }

        public override documentReturnType SendDespatch(string fileName, string alias, bool sealUsage, bool receipt)
        {
            throw new NotImplementedException();
        }

        public override documentReturnType SendDespatchEnvelope(string fileName, bool receipt)
        {
            throw new NotImplementedException();
        }

        public override int SendEMustahsilDocument(string fileName, byte[] bytes)
        {
            throw new NotImplementedException();
        }

        public override int SendEMustahsilCancelDocument(string fileName, string UUID, string elementID, byte[] bytes)
        {
            throw new NotImplementedException();
        }

        public override void GetMustahsilStatus(string uuID, out int responseCode, out string responseDesc)
        {
            throw new NotImplementedException();
        }

        public override void GetDocumentList(DateTime startDate, DateTime endDate, int dateBy, int userId)
        {
            throw new NotImplementedException();
        }

        public override void GetIVDDocumentList(DateTime beginDate, DateTime endDate, int branch)
        {
            throw new NotImplementedException();
        }

        public override void GetDownloadDocuments(int BelgeTip)
        {
            throw new NotImplementedException();
        }

        public override bool RetractCanceledEArchiveBase(string fileName, byte[] bytes, string UUID)
        {
            throw new NotImplementedException();
        }

        public override bool ObjectionToEArchive(string gibFatirsNo, string UUID, string objectionMethod, string description)
        {
            throw new NotImplementedException();
        }

        public override bool RetractCanceledEMustBase(string fileName, byte[] bytes, string UUID, string elementID)
        {
            throw new NotImplementedException();
        }

        public override long SendEArchiveDocument(string fileName, byte[] bytes)
        {
            throw new NotImplementedException();
        }

        public override long SendGIBEArchiveDocument(string fileName, byte[] bytes, string TFACode)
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

        public override void Get2FACode(out int responseCode, out string responseDesc)
        {
            throw new NotImplementedException();
        }

        public override void GetDocumentStatus(long id, string uuid, out string envelopeId, out int responseCode, out string responseDesc)
        {
            throw new NotImplementedException();
        }

        public override void GetGIBDocumentStatus(string uuid, out int responseCode, out string responseDesc, out string GIBDocNo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Disposes only the service client and does not call Logout; an open session is ended only
        /// through Logout.
        /// </summary>
        public void Dispose()
        {
            ((IDisposable)_fClient)?.Dispose();
        }
    }
}
