/*
 * Talks to the Vakıfbank e-invoice PostBox SOAP service through a WCF PostBoxServiceClient: it
 * logs in, sends zipped invoices and application responses, pulls received documents and queries
 * document status. Assigning SignatureSettings logs in at once and stores the session id that
 * every later service call passes, so it must be set before other calls; Logout clears it.
 * Received documents flow from ReceiveFirst through ProcessDocument into the local envelope store.
 * Each is acknowledged with receiveDone only after it is processed. Envelope sending and many
 * other base operations throw instead of calling the service.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Xml;
using EFatura.Base;
using EFatura.EFaturaVakifBankService;
using EFatura.EFaturaWebService;
using EFatura.Enums;
using Dorlevel.EFatura.DataObjects;
using Dorlevel.EFatura.DataObjects.Entity;
using Dorlevel.EFatura.DataObjects.Repository;
using Dorlevel.EFatura.MainDoc;
using Dorlevel.EFatura.Utility;
using base64Binary = EFatura.EFaturaWebService.base64Binary;

namespace EFatura.Utility
{
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class VakifbankService : EFaturaServiceBase, IDisposable
    {
        /// <summary>
        /// Content type tagged on every outgoing payload; the files sent are zip archives.
        /// </summary>
        private const string Contenttype = "application/zip";
        private readonly PostBoxServiceClient _fClient;
        /// <summary>
        /// Session id from Login, cleared by Logout. Every service call passes it, and it is
        /// mirrored into the base SessionId.
        /// </summary>
        private string _sessionId;

        private TBLEIMZAREG _signatureSettings;
        /// <summary>
        /// Setting the value logs in straight away with its user name, decrypted password and
        /// version. If Login throws, the new settings are already stored.
        /// </summary>
        public TBLEIMZAREG SignatureSettings
        {

            get => _signatureSettings;
            set
            {
                _signatureSettings = value;
                Login();
            }
        }

        public VakifbankService(bool test)
        {
            // HTTPS transport authenticated with Windows credentials, with no proxy credentials.
            var binding = new BasicHttpBinding();
            binding.Security.Mode = BasicHttpSecurityMode.Transport;
            binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Windows;
            binding.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.None;
            // Reader quotas and the maximum received message size are raised to int.MaxValue, so
            // large documents are not rejected by the binding's default limits.
            var quotas = new XmlDictionaryReaderQuotas();
            quotas.MaxStringContentLength = int.MaxValue;
            quotas.MaxArrayLength = int.MaxValue;
            quotas.MaxBytesPerRead = int.MaxValue;
            quotas.MaxDepth = int.MaxValue;
            quotas.MaxNameTableCharCount = int.MaxValue;
            binding.GetType().GetProperty("ReaderQuotas").SetValue(binding, quotas, null);
            binding.GetType().GetProperty("MaxReceivedMessageSize")
                .SetValue(binding, int.MaxValue, null);
            // VakifbankServiceUrl (appSettings of the host's config) points the client at another Vakıfbank address.
            var url = System.Configuration.ConfigurationManager.AppSettings["VakifbankServiceUrl"] ?? "https://efatura.vakifbank.com.tr:8843/EIWSOIBProxy/PostBoxService";
            // ConfigureProxy in the base class is given the WSDL address of the same endpoint.
            ConfigureProxy(url + "?wsdl");
            _fClient = new PostBoxServiceClient(binding, new EndpointAddress(new Uri(url)));
            if (_fClient.ClientCredentials != null)
            {
                // Delegation lets the service use the caller's Windows identity beyond the first
                // hop.
                _fClient.ClientCredentials.Windows.AllowedImpersonationLevel =
                    System.Security.Principal.TokenImpersonationLevel.Delegation;
                // Mono's HTTP channel asks a user name for Windows (Negotiate) authentication; Windows takes the logged-on user's.
                _fClient.ClientCredentials.UserName.UserName = Environment.UserName;
            }
        }

        /// <summary>
        /// Envelope sends are refused with an exception; this integrator takes only invoice files,
        /// through SendInvoice.
        /// </summary>
        public override documentReturnType SendDocument(string fileName)
        {
            throw new Exception("Vakifbank entegratör ile sadece fatura dosyaları iletilebilir zarf gönderimine izin verilmemektedir");
        }

        /// <summary>
        /// The MD5 hash is taken from the file path before reading. The whole file is loaded into
        /// memory, so its length must fit in an int.
        /// </summary>
        public override documentReturnType SendInvoice(string fileName, string alias)
        {
            var hashStr = MD5Hash.GetMD5Hash(fileName);
            using (var sourceStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                var length = (int)sourceStream.Length;
                var binaryData = new byte[length];
                var remaining = length;
                var read = 0;
                // Read may return fewer bytes than asked, so this loops until the buffer is full
                // or the stream reports its end.
                while (remaining > 0)
                {
                    var bytesRead = sourceStream.Read(binaryData, read, remaining);
                    if (bytesRead == 0)
                    {
                        break;
                    }
                    read += bytesRead;
                    remaining -= bytesRead;
                }
                var base64Binary = new base64Binary { Value = binaryData, contentType = Contenttype };
                return SendInvoice(base64Binary, fileName, hashStr, alias);
            }
        }

        /// <summary>
        /// Refused the same way as the path-based overload.
        /// </summary>
        public override documentReturnType SendDocument(base64Binary binaryData, string fileName, string hash)
        {
            throw new Exception("Vakifbank entegratör ile sadece fatura dosyaları iletilebilir zarf gönderimine izin verilmemektedir");
        }

        /// <summary>
        /// Only the file-name part of the path is sent. The service's boolean result becomes the
        /// msg text: true gives "ZARF(INVOICE) BASARIYLA ALINDI", false the error text, and no
        /// other field is set.
        /// </summary>
        public override documentReturnType SendInvoice(base64Binary binaryData, string fileName, string hash, string alias)
        {
            var sendResult = _fClient.sendInvoice(new DocumentType
            {
                binaryData = binaryData.Value,
                fileName = Path.GetFileName(fileName),
                hash = hash
            }, alias, _sessionId);

            return new documentReturnType
            {
                msg = sendResult ? "ZARF(INVOICE) BASARIYLA ALINDI" : "ZARF(INVOICE) GONDERIMINDE HATA OLUSTU"
            };
        }

        public override getAppRespResponseType GetApplicationResponse(string instanceIdentifier)
        {
            throw new NotImplementedException();
        }
        public override void GetDownloadDocuments(int BelgeTip)
        {
            throw new NotImplementedException();
        }

        public override void GetApplicationResponseInvoiceByList(System.Collections.Generic.List<EnvelopeParams> envelopeParams, bool downloadEnvelopesDevir, bool onlyResponse)
        {
            throw new NotImplementedException();
        }

        public override void GetApplicationResponseDespatchByList(System.Collections.Generic.List<EnvelopeParams> envelopeParams, bool downloadEnvelopesDevir, bool onlyResponse)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Fetches the status of a sent envelope into responseCode and responseDesc, pulling
        /// incoming documents first when downloadEnvelopes is set. The ref values stay unchanged
        /// when inckeyno is -1 or SEAL_USAGE is on. They also stay unchanged when the envelope's
        /// TIP is not 1.
        /// </summary>
        public override void GetApplicationResponseEnvelope(string instanceIdentifier, int inckeyno, bool downloadEnvelopes, ref string responseCode, ref string responseDesc)
        {
            var resp = 0;
            var descr = string.Empty;
            if (downloadEnvelopes)
            {
                ReceiveFirst(inckeyno);
            }
            if (inckeyno == -1)
            {
                return;
            }
            var envelope = EnvelopeHelper.Instance.GetEnvelope(inckeyno);
            if (!_signatureSettings.SEAL_USAGE && envelope.TIP == 1)
            {
                var docType = string.Empty;
                try
                {
                    // ZARFTIP 1 asks for status type 2 with instanceIdentifier. ZARFTIP 3 asks for
                    // type 3 with the UUID of the stored application response. Any other ZARFTIP,
                    // or an empty stored response, calls nothing and reports code "0" with an
                    // empty description.
                    switch (envelope.ZARFTIP)
                    {
                        case 1:
                            _fClient.getDocumentStatus(out resp, out descr, out docType, 2, instanceIdentifier, _sessionId);
                            break;
                        case 3:
                            var envelopeRepo = new EFatYanitRepository();
                            var efatYanit = envelopeRepo.GetByYedek3(envelope.INCKEYNO);
                            var responseContent = EnvelopeHelper.Instance.GetXmlByZarfAndUuid(envelope, efatYanit.YANITID);
                            if (string.IsNullOrEmpty(responseContent))
                                break;
                            var applicationResponse = (ApplicationResponseType)Serialization.DeSerializeObject(responseContent, typeof(ApplicationResponseType));
                            // A response that fails to deserialize leaves the ref values
                            // unchanged.
                            if (applicationResponse == null)
                                return;
                            _fClient.getDocumentStatus(out resp, out descr, out docType, 3, applicationResponse.UUID.Value, _sessionId);
                            break;
                    }

                }
                catch (Exception exc)
                {
                    // Any failure in the lookup or the service call is reported as code "-1" with
                    // the exception message instead of being thrown.
                    responseCode = "-1";
                    responseDesc = exc.Message;
                    return;
                }
                responseCode = resp.ToString();
                responseDesc = descr;
            }
        }
        public sealed override void Login()
        {
            // The stored integrator password is decrypted with AES through NCipherUtility before
            // it is sent.
            var loginType = new LoginType()
            {
                userName = _signatureSettings.INTEGRATOR_USER,
                password = EFaturaContracts.NCipherUtility.Decrypt<System.Security.Cryptography.AesManaged>(_signatureSettings.INTEGRATOR_PASSWORD),
                version = _signatureSettings.INTEGRATOR_VERSION
            };
            try
            {
                _fClient.Login(out _sessionId, loginType);
                SessionId = _sessionId;
            }
            catch (Exception exc)
            {
                // Failures are logged and rethrown, so the SignatureSettings setter fails as well.
                EFaturaRepository.InsertLog($"Login failed:{exc}");
                throw;
            }
        }

        public override void Logout()
        {
            _fClient.Logout(_sessionId);
            _sessionId = string.Empty;
            SessionId = string.Empty;
        }

        /// <summary>
        /// With SEAL_USAGE, the file is passed on to SendDocument(string) as is. Otherwise the
        /// zipped StandardBusinessDocument is opened to find the first receiver's identifier, which
        /// is "defaultgb" when no receiver is listed.
        /// </summary>
        public override void SendIntegratorApplicationResponse(string fileName)
        {
            if (_signatureSettings.SEAL_USAGE)
            {
                SendDocument(fileName);
                return;
            }

            var startDocument =
                (Dorlevel.EFatura.Envelope.StandardBusinessDocument)Serialization.DeSerializeObject(ZipOperations.Extract(File.ReadAllBytes(fileName)), typeof(Dorlevel.EFatura.Envelope.StandardBusinessDocument));
            var integratorIdentifier = startDocument.StandardBusinessDocumentHeader.Receiver.DefaultIfEmpty(new Dorlevel.EFatura.Envelope.Partner("defaultgb")).First().Identifier.Value;
            var responseList = startDocument.Package.ParseElements();
            // When the package's first element is an ApplicationResponse, the file on disk is
            // replaced by a zip holding only that response. The single response, not the envelope,
            // is then what is read and sent.
            if (responseList.Count > 0 && responseList[0].GetType() == typeof(ApplicationResponseType))
            {
                var singleContent = Serialization.SerializeObject((ApplicationResponseType)responseList[0]);
                File.Delete(fileName);
                ZipOperations.ZipContent(singleContent, fileName);
            }
            using (var sourceStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                var length = (int)sourceStream.Length;
                var binaryData = new byte[length];
                var remaining = length;
                var read = 0;
                while (remaining > 0)
                {
                    var bytesRead = sourceStream.Read(binaryData, read, remaining);
                    if (bytesRead == 0)
                    {
                        break;
                    }
                    read += bytesRead;
                    remaining -= bytesRead;
                }
                var base64Binary = new base64Binary { Value = binaryData, contentType = Contenttype };
                // The MD5 hash is taken from the file as it is now, after any rewrite above, so it
                // matches the bytes being sent.
                var documentRequest = new DocumentType
                {
                    binaryData = base64Binary.Value,
                    fileName = Path.GetFileName(fileName),
                    hash = MD5Hash.GetMD5Hash(fileName)
                };
                _fClient.sendApplicationResponse(documentRequest, integratorIdentifier, _sessionId);
            }
        }

        public override bool RetractCanceledEArchiveBase(string fileName, byte[] bytes, string UUID)
        {
            throw new System.NotImplementedException();
        }

        public override bool RetractCanceledEMustBase(string fileName, byte[] bytes, string UUID, string elementID)
        {
            throw new System.NotImplementedException();
        }

        public override long SendEArchiveDocument(string fileName, byte[] bytes)
        {
            throw new System.NotImplementedException();
        }

        public override long SendGIBEArchiveDocument(string fileName, byte[] bytes, string TFACode)
        {
            throw new System.NotImplementedException();
        }

        public override void Get2FACode(out int responseCode, out string responseDesc)
        {
            throw new System.NotImplementedException();
        }

        public override int SendEMustahsilDocument(string fileName, byte[] bytes)
        {
            throw new System.NotImplementedException();
        }

        public override int SendEMustahsilCancelDocument(string fileName, string UUID, string elementID, byte[] bytes)
        {
            throw new NotImplementedException();
        }

        public override void GetDocumentStatus(long id, string uuid, out string envelopeId, out int responseCode, out string responseDesc)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Stores a received document locally as a successfully handled IntegratorB2B envelope; an
        /// unparsable currentDate leaves DateTime.MinValue. ExistingEnvelopeIdException is logged
        /// and swallowed, so a duplicate still counts as processed and is acknowledged. Any other
        /// exception is logged and rethrown.
        /// </summary>
        public void ProcessDocument(DocumentType documentRequest, short branchCode, string oldData)
        {
            try
            {
                var currentDateDt = System.DateTime.MinValue;
                System.DateTime.TryParse(documentRequest.currentDate, out currentDateDt);
                EnvelopeHelper.Instance.ProcessDocumentWithoutResponse(new documentType {binaryData = new base64Binary { Value = documentRequest.binaryData }, fileName = documentRequest.fileName, hash = documentRequest.hash}, branchCode, oldData, currentDateDt, StateCodeType.stEnvelopeHandledSuccessfully, ManagerType.IntegratorB2B);
            }
            catch (Exception exc)
            {
                EFaturaRepository.InsertLog($"Exception on Vakifbank.ProcessDocument:{exc}");
                if (!(exc is Dorlevel.EFatura.Service.ExistingEnvelopeIdException)) throw;
            }
        }

        /// <summary>
        /// Resolves the branch code, then drains the inbox: receiveDocument is called until it
        /// returns null, and each document is processed and acknowledged.
        /// </summary>
        private void ReceiveFirst(int inckeyno)
        {
            DocumentType documentRequest = null;
            // The branch is INTEGRATOR_BRANCH, or 0 when it is unset. When it is unset and
            // inckeyno is real, the looked-up envelope supplies the branch instead. A null
            // envelope ends the method before anything is received, while a failed lookup keeps
            // branch 0.
            TBLEFATZARF envelope = new TBLEFATZARF { SUBE_KODU = _signatureSettings.INTEGRATOR_BRANCH ?? 0 };
            if (!_signatureSettings.INTEGRATOR_BRANCH.HasValue && inckeyno != -1)
            {
                try
                {
                    envelope = EnvelopeHelper.Instance.GetEnvelope(inckeyno);
                    if (envelope == null)
                        return; 
                }
                catch
                {

                }
            }

            _fClient.receiveDocument(out documentRequest, _sessionId);
            while (documentRequest != null)
            {
                try
                {
                    EFaturaRepository.InsertLog($"Document Received:{documentRequest.fileName}");
                    EFaturaRepository.InsertLog($"Processing document:{documentRequest.fileName}");
                    // With INTEGRATOR_BRANCH null and envelope SUBE_KODU 5, the branch is 5; with
                    // INTEGRATOR_BRANCH 2, it is 2 whatever the envelope holds.
                    ProcessDocument(documentRequest, _signatureSettings.INTEGRATOR_BRANCH == null ? envelope.SUBE_KODU : _signatureSettings.INTEGRATOR_BRANCH.Value, _signatureSettings.INTEGRATOR_OLDDATA);
                    ReceiveDone(documentRequest.fileName);
                    EFaturaRepository.InsertLog($"Receive Done Send:{documentRequest.fileName}");
                }
                catch (Exception exc)
                {
                    // A failure in processing or acknowledging is logged and stops the loop.
                    // receiveDone is not sent for that document, and the remaining documents are
                    // not fetched in this call.
                    EFaturaRepository.InsertLog($"Exception on Receive First:{exc}");
                    break;
                }
                _fClient.receiveDocument(out documentRequest, _sessionId);
            }
        }

        public override documentReturnType SendDespatch(string fileName, string alias, bool sealUsage, bool receipt)
        {
            throw new NotImplementedException();
        }

        public override documentReturnType SendDespatchEnvelope(string fileName, bool receipt)
        {
            throw new NotImplementedException();
        }

        public override void GetApplicationResponseDespatch(string instanceIdentifier, int inckeyno, bool downloadEnvelopes, ref string responseCode, ref string responseDesc)
        {
            throw new NotImplementedException();
        }

        public override void GetMustahsilStatus(string uuID, out int responseCode, out string responseDesc)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Tells the service that the document with this file name was handled, under the current
        /// session.
        /// </summary>
        private void ReceiveDone(string fileId)
        {
            _fClient.receiveDone(fileId, _sessionId);
        }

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
        /// Disposes only the WCF client; Logout is a separate call.
        /// </summary>
        public void Dispose()
        {
            ((IDisposable)_fClient)?.Dispose();
        }
        #endregion
    }
}
