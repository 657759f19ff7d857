using System;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using Dorlevel.EFatura.Utility;
using Dorlevel.EFatura.MainDoc;
using Dorlevel.EFatura.DataObjects;
using Dorlevel.EFatura.DataObjects.Repository;
using Dorlevel.EFatura.Envelope;
using Dorlevel.EFatura.DataObjects.Entity;
using Dorlevel.EFatura.DataObjects.Utility;
using System.Globalization;
using Dorlevel.EFatura.Enums;
using EFatura.Base;
using EFatura.Enums;
using EFatura.EFaturaLogoService;
using EFaturaContracts;
using EFatura.Utility.LogoServiceObjects;
using EFatura.EFaturaWebService;
using ElementType = Dorlevel.EFatura.Enums.ElementType;

namespace EFatura.Utility
{
    [System.Runtime.InteropServices.ComVisible(false)]
    class LogoService : EFaturaServiceBase, IDisposable
    {
        private const string Contenttype = "application/zip";
        private readonly PostBoxServiceClient _fClient;
        private string _sessionId;
        private TBLEIMZAREG _signatureSettings;
        private readonly string _signedDocUrl;
        private int _moduleId;
        private List<StandardBusinessDocument> failedDocList;
        public LogoService(bool test, int moduleId = 0)
        {
            _moduleId = moduleId;
            BasicHttpBinding binding = new BasicHttpBinding();
            binding.Security.Mode = BasicHttpSecurityMode.Transport;
            binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Windows;
            binding.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.None;
            binding.OpenTimeout = new TimeSpan(0, 5, 0);
            binding.CloseTimeout = new TimeSpan(0, 5, 0);
            binding.SendTimeout = new TimeSpan(0, 5, 0);
            binding.ReceiveTimeout = new TimeSpan(0, 5, 0);

            var quotas = new XmlDictionaryReaderQuotas();
            quotas.MaxStringContentLength = Int32.MaxValue;
            quotas.MaxArrayLength = Int32.MaxValue;
            quotas.MaxBytesPerRead = Int32.MaxValue;
            quotas.MaxDepth = Int32.MaxValue;
            quotas.MaxNameTableCharCount = Int32.MaxValue;
            binding.GetType().GetProperty("ReaderQuotas").SetValue(binding, quotas, null);

            binding.GetType().GetProperty("MaxReceivedMessageSize").SetValue(binding, Int32.MaxValue, null);
            failedDocList = new List<StandardBusinessDocument>();

            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            // ElogoServiceUrl and ElogoSignedDocumentUrl (appSettings of the host's config) point the client at other e-Logo addresses.
            var url = System.Configuration.ConfigurationManager.AppSettings["ElogoServiceUrl"] ?? (test ? "https://pb-demo.elogo.com.tr/PostBoxService.svc" : "https://pb.elogo.com.tr/PostBoxService.svc");
            ConfigureProxy(url);

            _fClient = new PostBoxServiceClient(binding, new EndpointAddress(new Uri(url)));

            if (_fClient.ClientCredentials != null)
            {
                _fClient.ClientCredentials.Windows.AllowedImpersonationLevel = TokenImpersonationLevel.Delegation;
                // Mono's HTTP channel asks a user name for Windows (Negotiate) authentication; Windows takes the logged-on user's.
                _fClient.ClientCredentials.UserName.UserName = Environment.UserName;
            }

            _signedDocUrl = System.Configuration.ConfigurationManager.AppSettings["ElogoSignedDocumentUrl"] ?? (test ? "https://mobile-demo.elogo.com.tr/earchive.svc/getbysession/{0}/{1}.zip/" : "https://mobile.elogo.com.tr/eArchive.svc/getbysession/{0}/{1}.zip/");
        }

        public TBLEIMZAREG SignatureSettings
        {
            get { return _signatureSettings; }
            set
            {
                _signatureSettings = value;

                if (_moduleId != 999)
                    Login();
            }
        }

        public override documentReturnType SendDocument(string fileName)
        {
            string hash = MD5Hash.GetMD5Hash(fileName);
            using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                var bytes = new byte[fs.Length];

                var totalNum = (int)fs.Length;
                int curNum = 0;
                while (totalNum > 0)
                {
                    int count = fs.Read(bytes, curNum, totalNum);
                    if (count == 0)
                        break;
                    curNum += count;
                    totalNum -= count;
                }
                var binaryData = new base64Binary { Value = bytes, contentType = Contenttype };
                return SendDocument(binaryData, fileName, hash);
            }
        }

        public override documentReturnType SendInvoice(string fileName, string alias)
        {
            string hash = MD5Hash.GetMD5Hash(fileName);
            using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                var bytes = new byte[fs.Length];

                var totalNum = (int)fs.Length;
                int curNum = 0;
                while (totalNum > 0)
                {
                    int count = fs.Read(bytes, curNum, totalNum);
                    if (count == 0)
                        break;
                    curNum += count;
                    totalNum -= count;
                }
                var binaryData = new base64Binary { Value = bytes, contentType = Contenttype };
                return SendInvoice(binaryData, fileName, hash, alias);
            }
        }

        public override documentReturnType SendDocument(base64Binary binaryData, string fileName, string hash)
        {
            EFaturaLogoService.DocumentType documentRequest = new EFatura.EFaturaLogoService.DocumentType()
            {
                binaryData = new EFaturaLogoService.base64BinaryData { contentType = Contenttype, Value = binaryData.Value },
                fileName = Path.GetFileName(fileName),
                hash = hash
            };
            bool result = _fClient.sendEnvelope(documentRequest, _sessionId);
            return new documentReturnType() { msg = result ? "ZARF(ENVELOPE) BASARIYLA ALINDI" : "ZARF(ENVELOPE) GONDERIMINDE HATA OLUSTU" };
        }

        public override documentReturnType SendInvoice(base64Binary binaryData, string fileName, string hash, string alias)
        {
            EFaturaLogoService.DocumentType documentRequest = new EFatura.EFaturaLogoService.DocumentType()
            {
                binaryData = new EFaturaLogoService.base64BinaryData { contentType = Contenttype, Value = binaryData.Value },
                fileName = Path.GetFileName(fileName),
                hash = hash
            };
            var envelopeId = Path.GetFileNameWithoutExtension(fileName);
            try
            {
                _fClient.sendInvoice(documentRequest, alias, _sessionId);
            }
            catch (Exception ex)
            {
                EFaturaRepository.InsertLog(string.Format("{0} numaralı e-fatura zarf gönderiminde hata oluştu ({1}).", envelopeId, ex.Message));
                EFaturaRepository.UpdateZarfDurum("0", ex.Message, envelopeId);
                throw new Exception(ex.Message);
            }
            EFaturaRepository.InsertLog(string.Format("{0} numaralı e-fatura zarf gönderimi başarılı.", envelopeId));
            return new documentReturnType() { msg = "ZARF(INVOICE) BASARIYLA ALINDI" };
        }

        public override void GetApplicationResponseEnvelope(string instanceIdentifier, int inckeyno, bool downloadEnvelopes, ref string responseCode, ref string responseDesc)
        {
            InvoiceStatus invoiceStatus = InvoiceStatus.RAW;
            AppRespStatus appRespStatus = AppRespStatus.RAW;
            string returnText = string.Empty;

            if (downloadEnvelopes)
                ReceiveFirst(inckeyno);
            MarkAsUnreceived(failedDocList);

            if (inckeyno == -1)
                return;

            DocumentType doctype = null;
            TBLEFATZARF tblefatZarf = EnvelopeHelper.Instance.GetEnvelope(inckeyno);
            bool isExist = EFaturaRepository.GetInvoiceWithSameUuid(tblefatZarf.ZARFID);
            bool isAppRespReceived = false;
            string newZarfId = string.Empty;

            if (!_signatureSettings.SEAL_USAGE && tblefatZarf.TIP == 1)
            {
                try
                {
                    if (tblefatZarf.ZARFTIP == 1 && isExist)
                    {
                        _fClient.getInvoiceStatus(out invoiceStatus, out returnText, out newZarfId, instanceIdentifier, _sessionId);
                        isAppRespReceived = true;
                    }
                    else if (tblefatZarf.ZARFTIP == 3)
                    {
                        var uuid = GetAppResponseUuid(inckeyno);
                        _fClient.getAppRespStatus(out appRespStatus, out returnText, out newZarfId, uuid, _sessionId);
                        isAppRespReceived = true;
                        instanceIdentifier = newZarfId;
                    }
                }
                catch (FaultException ex)
                {
                    if (string.IsNullOrEmpty(newZarfId))
                    {
                        responseCode = "-1";
                        responseDesc = ex.Message;
                        return;
                    }
                }

                if (string.IsNullOrEmpty(newZarfId) && isAppRespReceived)
                {
                    responseCode = tblefatZarf.ZARFTIP == 1 ? ((int)invoiceStatus).ToString() : ((int)appRespStatus).ToString();
                    responseDesc = returnText;
                    return;
                }

                if (isExist)
                    instanceIdentifier = newZarfId;
            }

            if (_signatureSettings.SEAL_USAGE && tblefatZarf.TIP == 1 && tblefatZarf.ZARFTIP == 1 && isExist)
            {
                _fClient.getInvoiceStatus(out invoiceStatus, out returnText, out newZarfId, instanceIdentifier, _sessionId);
                if (string.IsNullOrEmpty(newZarfId))
                {
                    responseCode = tblefatZarf.ZARFTIP == 1 ? ((int)invoiceStatus).ToString() : ((int)appRespStatus).ToString();
                    responseDesc = returnText;
                    return;
                }
                else
                    instanceIdentifier = newZarfId;
            }

            if (!_fClient.getApplicationResponse(out doctype, instanceIdentifier, _sessionId))
                return;

            if (doctype == null)
                return;

            StandardBusinessDocument standardBusinessDocument =
                    (StandardBusinessDocument)Serialization.DeSerializeObject(ZipOperations.Extract(doctype.binaryData.Value), typeof(StandardBusinessDocument));


            if (EnumExtensions.GetXmlEnumFromString<ElementType>(standardBusinessDocument.Package.Elements[0].ElementType) ==
                    ElementType.etApplicationResponse)
            {

                ApplicationResponseType applicationResponse =
                        (ApplicationResponseType)Serialization.DeSerializeObject(standardBusinessDocument.Package.Elements[0].ElementList.Any[0].OuterXml, typeof(ApplicationResponseType));

                responseCode = applicationResponse.GetResponseCode();
                responseDesc = applicationResponse.GetResponseDesc();
            }
        }

        public override getAppRespResponseType GetApplicationResponse(string instanceIdentifier)
        {
            DocumentType doctype;
            if (!_fClient.getApplicationResponse(out doctype, instanceIdentifier, _sessionId) || doctype == null)
                return null;
            return new getAppRespResponseType { applicationResponse = System.Text.Encoding.UTF8.GetString(ZipOperations.Extract(doctype.binaryData.Value)) };
        }

        public sealed override void Login()
        {
            LoginType login = new LoginType
            {
                userName = _signatureSettings.INTEGRATOR_USER,
                passWord = NCipherUtility.Decrypt<AesManaged>(_signatureSettings.INTEGRATOR_PASSWORD),
                version = _signatureSettings.INTEGRATOR_VERSION
            };

            try
            {
                _fClient.Login(out _sessionId, login);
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
            try
            {
                EDocFileHelper.Instance.DeleteTempFiles();
            }
            catch (Exception ex)
            {
                EFaturaRepository.InsertLog(string.Format("Temp dosyalar silinirken hata oluştu. Hata detayı: {0}", ex));
            }
        }

        public override void SendIntegratorApplicationResponse(string fileName)
        {
            if (!_signatureSettings.SEAL_USAGE)
            {
                var standardBusinessDocument =
                    (StandardBusinessDocument)Serialization.DeSerializeObject(ZipOperations.Extract(File.ReadAllBytes(fileName)), typeof(StandardBusinessDocument));
                string receiver = standardBusinessDocument.StandardBusinessDocumentHeader.Receiver.DefaultIfEmpty(new Partner("defaultgb")).First().Identifier.Value;

                var elements = standardBusinessDocument.Package.ParseElements();
                if (elements.Count > 0 && elements[0].GetType() == typeof(ApplicationResponseType))
                {
                    string xml = Serialization.SerializeObject((ApplicationResponseType)elements[0]);
                    File.Delete(fileName);
                    ZipOperations.ZipContent(xml, fileName);
                }

                using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    var bytes = new byte[fs.Length];

                    var totalNum = (int)fs.Length;
                    int curNum = 0;
                    while (totalNum > 0)
                    {
                        int count = fs.Read(bytes, curNum, totalNum);
                        if (count == 0)
                            break;
                        curNum += count;
                        totalNum -= count;
                    }
                    var documentRequest = new EFatura.EFaturaLogoService.DocumentType
                    {
                        binaryData = new EFaturaLogoService.base64BinaryData { Value = bytes, contentType = Contenttype },
                        fileName = Path.GetFileName(fileName),
                        hash = MD5Hash.GetMD5Hash(fileName)
                    };
                    _fClient.sendApplicationResponse(documentRequest, receiver, _sessionId);
                }
            }
            else
            {
                SendDocument(fileName);
            }
        }

        public void ProcessDocument(EFaturaLogoService.DocumentType documentRequest, short branchCode, string oldData, StandardBusinessDocument document)
        {
            try
            {
                var response = EnvelopeHelper.Instance.ProcessDocumentWithoutResponse
                                                 (new documentType
                                                 {
                                                     binaryData = new base64Binary { Value = documentRequest.binaryData.Value, contentType = documentRequest.binaryData.contentType },
                                                     fileName = documentRequest.fileName,
                                                     hash = documentRequest.hash
                                                 }, branchCode, oldData, documentRequest.currentDate, StateCodeType.stEnvelopeHandledSuccessfully, ManagerType.IntegratorB2B);
            }
            catch (Exception ex)
            {
                EFaturaRepository.InsertLog(string.Format("Exception on LogoService.ProcessDocument:{0}", ex));
                if (!failedDocList.Contains(document))
                    failedDocList.Add(document);
            }
        }

        private void ReceiveFirstDespatch(int inckeyno)
        {
            // branch code of integrator
            TBLEFATZARF tblefatZarf = new TBLEFATZARF { SUBE_KODU = _signatureSettings.INTEGRATOR_BRANCH ?? 0 };
            if (_signatureSettings.INTEGRATOR_BRANCH == null && inckeyno != -1)
                try
                {
                    tblefatZarf = EnvelopeHelper.Instance.GetEnvelope(inckeyno);

                    if (tblefatZarf == null)
                        return;
                }
                catch
                {
                }

            EFaturaLogoService.ElementType elementType = null;
            string[] tag = new string[3];
            tag[0] = "DOCUMENTTYPE=DESPATCHENVELOPE";

            while (_fClient.GetDocument(out elementType, _sessionId, tag).resultCode == 1)
            {
                StandardBusinessDocument document = null;
                try
                {
                    short aliasBranchCode = -99;

                    EFaturaRepository.InsertLog(string.Format("Document Received:{0}", elementType.fileName));

                    EFaturaRepository.InsertLog(string.Format("Processing document:{0}", elementType.fileName));
                    InsertEnvelopeRequest envelopeRequest = EnvelopeHelper.Instance.GetInsertEnvelopeRequest(elementType.binaryData.Value);

                    if (envelopeRequest.StandardBusinessDocument.StandardBusinessDocumentHeader.Receiver != null &&
                        envelopeRequest.StandardBusinessDocument.StandardBusinessDocumentHeader.Receiver.Any())
                    {
                        var receiver = envelopeRequest.StandardBusinessDocument.StandardBusinessDocumentHeader.Receiver.First().Identifier;
                        aliasBranchCode = ConfigureAliasBranchCode(envelopeRequest.StandardBusinessDocument.StandardBusinessDocumentHeader.DocumentIdentification.InstanceIdentifier,
                                                                     receiver.Value,
                                                                     tblefatZarf.SUBE_KODU);
                    }

                    document = (StandardBusinessDocument)Serialization.DeSerializeObject(envelopeRequest.XmlString, typeof(StandardBusinessDocument));

                    var documentRequest = new EFatura.EFaturaLogoService.DocumentType
                    {
                        binaryData = elementType.binaryData,
                        fileName = elementType.fileName,
                        hash = elementType.hash,
                        currentDate = elementType.currentDate
                    };

                    ProcessDocument(documentRequest,
                                    aliasBranchCode == -99 ? (_signatureSettings.INTEGRATOR_BRANCH ?? tblefatZarf.SUBE_KODU) : aliasBranchCode,
                                    _signatureSettings.INTEGRATOR_OLDDATA,
                                    document);

                    ReceiveDoneForDespatch(envelopeRequest.StandardBusinessDocument.StandardBusinessDocumentHeader.DocumentIdentification.InstanceIdentifier);

                    EFaturaRepository.InsertLog(string.Format("Receive Done Send:{0}", documentRequest.fileName));
                }
                catch (Exception ex)
                {
                    EFaturaRepository.InsertLog(string.Format("Exception on Receive First:{0}", ex));
                    if (!failedDocList.Contains(document))
                        failedDocList.Add(document);
                }
            }
        }

        private void ReceiveDoneForDespatch(string zarfId)
        {
            string[] tag = new string[3];
            tag[0] = "DOCUMENTTYPE=DESPATCHENVELOPE";
            _fClient.GetDocumentDone(_sessionId, zarfId, tag);
        }

        private void ReceiveFirst(int inckeyno)
        {
            EFaturaLogoService.DocumentType documentType = null;
            // branch code of integrator
            TBLEFATZARF tblefatZarf = new TBLEFATZARF { SUBE_KODU = _signatureSettings.INTEGRATOR_BRANCH ?? 0 };
            if (_signatureSettings.INTEGRATOR_BRANCH == null && inckeyno != -1)
                try
                {
                    tblefatZarf = EnvelopeHelper.Instance.GetEnvelope(inckeyno);

                    if (tblefatZarf == null)
                        return;
                }
                catch
                {
                }

            while (_fClient.receiveDocument(out documentType, _sessionId))
            {
                StandardBusinessDocument document = null;
                try
                {
                    short aliasBranchCode = -99;

                    EFaturaRepository.InsertLog(string.Format("Document Received:{0}", documentType.fileName));

                    EFaturaRepository.InsertLog(string.Format("Processing document:{0}", documentType.fileName));
                    InsertEnvelopeRequest envelopeRequest = EnvelopeHelper.Instance.GetInsertEnvelopeRequest(documentType.binaryData.Value);

                    if (envelopeRequest.StandardBusinessDocument.StandardBusinessDocumentHeader.Receiver != null &&
                        envelopeRequest.StandardBusinessDocument.StandardBusinessDocumentHeader.Receiver.Any())
                    {
                        var receiver = envelopeRequest.StandardBusinessDocument.StandardBusinessDocumentHeader.Receiver.First().Identifier;
                        aliasBranchCode = ConfigureAliasBranchCode(envelopeRequest.StandardBusinessDocument.StandardBusinessDocumentHeader.DocumentIdentification.InstanceIdentifier,
                                                                     receiver.Value,
                                                                     tblefatZarf.SUBE_KODU);
                    }

                    document = (StandardBusinessDocument)Serialization.DeSerializeObject(envelopeRequest.XmlString, typeof(StandardBusinessDocument));
                    ProcessDocument(documentType,
                                    aliasBranchCode == -99 ? (_signatureSettings.INTEGRATOR_BRANCH ?? tblefatZarf.SUBE_KODU) : aliasBranchCode,
                                    _signatureSettings.INTEGRATOR_OLDDATA,
                                    document);

                    ReceiveDone(documentType.fileName);
                    CheckForUuidZarfIdConflict(documentType);

                    EFaturaRepository.InsertLog(string.Format("Receive Done Send:{0}", documentType.fileName));
                }
                catch (Exception ex)
                {
                    EFaturaRepository.InsertLog(string.Format("Exception on Receive First:{0}", ex));
                    if (!failedDocList.Contains(document))
                        failedDocList.Add(document);
                }
            }
        }

        private short ConfigureAliasBranchCode(string envelopeId, string receiverAlias, short branchCode)
        {
            var returnBranch = branchCode;
            try
            {
                string configPath = Path.Combine(NRegistry.GetTemelsetInfo().RegistryInfo.ProgramDirectory, "branch.config");
                if (!File.Exists(configPath))
                    return returnBranch;

                using (StreamReader reader = new StreamReader(configPath))
                {
                    var aliasBranchCode = XDocument.Load(reader)
                        .Descendants("branch")
                        .Where(b => b.Attribute("code") != null && b.Attribute("alias") != null &&
                            b.Attribute("alias").Value.ToLower(CultureInfo.InvariantCulture).Equals(receiverAlias.ToLower(CultureInfo.InvariantCulture)))
                        .Select(b => b.Attribute("code").Value);

                    if (!aliasBranchCode.Any()) return returnBranch;
                    if (short.TryParse(aliasBranchCode.First(), out returnBranch) && EFaturaRepository.BranchExists(returnBranch))
                        return returnBranch;
                }
            }
            catch (Exception ex)
            {
                EnvelopeHelper.Instance.InsertLog(string.Format("{0} Error on ConfigureAliasBranchCode:{1}", envelopeId, ex));
                return returnBranch;
            }

            return returnBranch;
        }

        private void ReceiveDone(string fileId)
        {
            _fClient.receiveDone(fileId, _sessionId);
        }

        private void MarkAsUnreceived(StandardBusinessDocument document)
        {
            if (document == null)
                return;

            var elements = document.Package.ParseElements();
            if (elements.Count == 0)
                return;

            string[] tag = new string[3];
            if (elements[0].GetType() == typeof(InvoiceType))
                tag[0] = "DOCUMENTTYPE=ENVELOPE";
            else if (elements[0].GetType() == typeof(DespatchAdviceType))
                tag[0] = "DOCUMENTTYPE=DESPATCHADVICEENVELOPE";
            else
                return;

            string zarfId = document.StandardBusinessDocumentHeader.DocumentIdentification.InstanceIdentifier;
            try
            {
                eFaturaWebServiceResultType eFaturaResult = _fClient.MarkAsUnreceived(_sessionId, zarfId, tag);
                if (eFaturaResult.errorCode == -1)
                    EFaturaRepository.InsertLog(string.Format("Exception on doc {0} MarkAsUnreceived: {1}", zarfId, eFaturaResult.resultMsg));
            }
            catch (Exception ex)
            {
                EFaturaRepository.InsertLog(string.Format("Exception on doc {0} MarkAsUnreceived: {1}", zarfId, ex.Message));
            }
        }

        private void MarkAsUnreceived(List<StandardBusinessDocument> listFailedDocs)
        {
            foreach (StandardBusinessDocument doc in listFailedDocs)
            {
                MarkAsUnreceived(doc);
            }
            failedDocList.Clear();
        }

        public override long SendEArchiveDocument(string fileName, byte[] bytes)
        {
            try
            {
                return _fClient.sendEArchiveDocument(new EFaturaLogoService.DocumentType
                {
                    binaryData = new EFaturaLogoService.base64BinaryData { Value = bytes, contentType = Contenttype },
                    fileName = Path.GetFileName(fileName),
                    hash = MD5Hash.GetMD5Hash(bytes)
                }, EFaturaLogoService.EArchiveDocumentTypes.INVOICE, false, SessionId, string.Empty);
            }
            catch (FaultException ex)
            {
                if (ex.Code != null && ex.Code.Name != null && ex.Code.Name.Equals("LoginExpired"))
                {
                    Login();
                    return SendEArchiveDocument(fileName, bytes);
                }
                EFaturaRepository.InsertLog(string.Format("SendEArchiveDocument:{0}, sessionID:{1}", ex, SessionId));
                throw;
            }
            catch (Exception ex)
            {
                EFaturaRepository.InsertLog(string.Format("SendEArchiveDocument:{0}, sessionID:{1}", ex, SessionId));
                throw;
            }

        }
        public override long SendGIBEArchiveDocument(string fileName, byte[] bytes, string TFACode)
        {
            try
            {
                string[] params1 = { "DOCUMENTTYPE=EARCHIVETYPE2", "SIGNED=0","2FACODE="+ TFACode };
                long ID;
                eFaturaWebServiceResultType returnValue = _fClient.SendDocument(out ID, _sessionId, params1, new EFaturaLogoService.DocumentType
                {
                    binaryData = new EFaturaLogoService.base64BinaryData { Value = bytes, contentType = Contenttype },
                    fileName = Path.GetFileName(fileName),
                    hash = MD5Hash.GetMD5Hash(bytes)
                });
                if (returnValue.resultCode == -4)
                {
                    throw new Exception(returnValue.resultMsg);
                }

                return ID;
            }
            catch (FaultException ex)
            {
                if (ex.Code != null && ex.Code.Name != null && ex.Code.Name.Equals("LoginExpired"))
                {
                    Login();
                    return SendGIBEArchiveDocument(fileName, bytes, TFACode);
                }
                EFaturaRepository.InsertLog(string.Format("SendEArchiveDocument:{0}, sessionID:{1}", ex, SessionId));
                throw;
            }
            catch (Exception ex)
            {
                EFaturaRepository.InsertLog(string.Format("SendEArchiveDocument:{0}, sessionID:{1}", ex, SessionId));
                throw;
            }
        }
        public override long CancelGIBEArchiveDocument(string UUID, string description)
        {
            try
            {
                string[] params1 = { "DOCUMENTTYPE=CANCELEARCHIVETYPE2", "UUID="+UUID,"DESCRIPTION="+description };
                long id;
                eFaturaWebServiceResultType returnValue = _fClient.SendDocument(out id, _sessionId, params1, null);
                if (returnValue.resultCode != 0)
                {
                    throw new Exception(returnValue.resultMsg);
                }

                return id;
            }
            catch (FaultException ex)
            {
                if (ex.Code != null && ex.Code.Name != null && ex.Code.Name.Equals("LoginExpired"))
                {
                    Login();
                    return CancelGIBEArchiveDocument(UUID, description);
                }
                EFaturaRepository.InsertLog(string.Format("CancelGIBEArchiveDocument:{0}, sessionID:{1}", ex, SessionId));
                throw;
            }
            catch (Exception ex)
            {
                EFaturaRepository.InsertLog(string.Format("CancelGIBEArchiveDocument:{0}, sessionID:{1}", ex, SessionId));
                throw;
            }
        }
        public override void GetCancelGIBEArchiveStatus(string UUID, out int responseCode, out string responseDesc)
        {
            responseCode = 0;
            responseDesc = "";
            eFaturaWebServiceResultType returnValue = new eFaturaWebServiceResultType();
            try
            {
                returnValue = _fClient.Get5K30KCancelObjectionStatus(_sessionId, UUID);
                if (returnValue.resultCode != 0)
                {
                    EFaturaRepository.InsertLog(string.Format("GetCancelGIBEArchiveStatus:{0}, sessionID:{1}", returnValue.resultMsg, SessionId));
                    throw new Exception(returnValue.resultMsg);
                }
                foreach (string item in returnValue.outputList)
                {
                    if (item.StartsWith("Code"))
                        responseCode = Convert.ToInt32(item.Substring(item.IndexOf("=")+1));
                    else if (item.StartsWith("Description"))
                        responseDesc = item.Substring(item.IndexOf("=") + 1);
                }
            }
            catch (FaultException ex)
            {
                if (ex.Code != null && ex.Code.Name != null && ex.Code.Name.Equals("LoginExpired"))
                {
                    EFaturaRepository.InsertLog(string.Format("GetCancelGIBEArchiveStatus:{0}, sessionID:{1}", ex, SessionId));
                    Login();
                    GetCancelGIBEArchiveStatus(UUID, out responseCode, out responseDesc);
                }
                else
                    throw;
            }
            catch (Exception ex)
            {
                EFaturaRepository.InsertLog(string.Format("GetCancelGIBEArchiveStatus:{0}, sessionID:{1}", ex, SessionId));
                throw;
            }
        }
        public override bool ObjectionToEArchive(string gibFatirsNo, string UUID, string objectionMethod, string description)
        {
            try
            {
                string[] params1 = { "DOCUMENTTYPE=OBJECTIONEARCHIVEINVOICE", "OBJECTIONDATE="+DateTime.Now,"OBJECTIONNO="+gibFatirsNo,"OBJECTIONMETHOD="+objectionMethod,"UUID="+UUID,"DESCRIPTION="+description };
                long id;
                eFaturaWebServiceResultType returnValue = _fClient.SendDocument(out id, _sessionId, params1, null);
                if (returnValue.resultCode != 1)
                {
                    throw new Exception(returnValue.resultMsg);
                }

                return true;
            }
            catch (FaultException ex)
            {
                if (ex.Code != null && ex.Code.Name != null && ex.Code.Name.Equals("LoginExpired"))
                {
                    Login();
                    return ObjectionToEArchive(gibFatirsNo, UUID, objectionMethod, description);
                }
                EFaturaRepository.InsertLog(string.Format("ObjectionToEArchive:{0}, sessionID:{1}", ex, SessionId));
                throw;
            }
            catch (Exception ex)
            {
                EFaturaRepository.InsertLog(string.Format("ObjectionToEArchive:{0}, sessionID:{1}", ex, SessionId));
                throw;
            }
        }
        public override bool RetractCanceledEArchiveBase(string fileName, byte[] bytes, string UUID)
        {
            string[] params1 = { "DOCUMENTTYPE=RETRACTCANCELEARCHIVE", "UUID=" + UUID };
            string hash = MD5Hash.GetMD5Hash(bytes);
            var binaryData = new base64Binary { Value = bytes, contentType = Contenttype };
            long id;
            eFaturaWebServiceResultType returnValue = _fClient.SendDocument(out id, _sessionId, params1, new EFaturaLogoService.DocumentType
            {
                binaryData = new EFaturaLogoService.base64BinaryData { contentType = Contenttype, Value = binaryData.Value },
                fileName = Path.GetFileName(fileName),
                hash = hash
            });
            if (returnValue.resultCode != 1)
                throw new Exception(returnValue.resultMsg);
            else
                return true;
        }
        public override bool RetractCanceledEMustBase(string fileName, byte[] bytes, string UUID, string elementID)
        {
            string[] params1 = { "DOCUMENTTYPE=RETRACTCANCELEPRECEIPT", "UUID=" + UUID, "ELEMENTID=" + elementID };
            string hash = MD5Hash.GetMD5Hash(bytes);
            var binaryData = new base64Binary { Value = bytes, contentType = Contenttype };
            long id;
            eFaturaWebServiceResultType returnValue = _fClient.SendDocument(out id, _sessionId, params1, new EFaturaLogoService.DocumentType
            {
                binaryData = new EFaturaLogoService.base64BinaryData { contentType = Contenttype, Value = binaryData.Value },
                fileName = Path.GetFileName(fileName),
                hash = hash
            });
            if (returnValue.resultCode != 1)
                throw new Exception(returnValue.resultMsg);
            else
                return true;
        }

        public override int SendEMustahsilDocument(string fileName, byte[] bytes)
        {
            string hash = MD5Hash.GetMD5Hash(bytes);
            var binaryData = new base64Binary { Value = bytes, contentType = Contenttype };
            string[] tag = new string[3];
            tag[0] = "DOCUMENTTYPE=PRODUCERRECEIPT";
            tag[1] = "SIGNED=0";

            long id;
            eFaturaWebServiceResultType returnValue = _fClient.SendDocument(out id, _sessionId, tag, new EFaturaLogoService.DocumentType
            {
                binaryData = new EFaturaLogoService.base64BinaryData { contentType = Contenttype, Value = binaryData.Value },
                fileName = Path.GetFileName(fileName),
                hash = hash
            });
            if (returnValue.resultCode != 1)
                throw new Exception(returnValue.resultMsg);
            else
                return 2;
        }

        public override int SendEMustahsilCancelDocument(string fileName, string UUID, string elementID, byte[] bytes)
        {
            string hash = MD5Hash.GetMD5Hash(bytes);
            var binaryData = new base64Binary { Value = bytes, contentType = Contenttype };
            string[] tag = { "DOCUMENTTYPE=CANCELPRODUCERRECEIPT", "UUID=" + UUID, "ELEMENTID=" + elementID, "CANCELDATE=" + DateTime.Now.ToString("yyyy-MM-dd") };

            long id;
            eFaturaWebServiceResultType returnValue = _fClient.SendDocument(out id, _sessionId, tag, new EFaturaLogoService.DocumentType
            {
                binaryData = new EFaturaLogoService.base64BinaryData { contentType = Contenttype, Value = binaryData.Value },
                fileName = Path.GetFileName(fileName),
                hash = hash
            });
            if (returnValue.resultCode != 1)
                throw new Exception(returnValue.resultMsg);
            else
                return 2;
        }

        public override void GetDocumentStatus(long id, string uuid, out string envelopeId, out int responseCode, out string responseDesc)
        {
            envelopeId = string.Empty;
            responseCode = 0;
            responseDesc = string.Empty;
            try
            {
                _fClient.getDocumentStatus(out responseCode, out responseDesc, out envelopeId, 5, uuid, id, SessionId);
            }
            catch (FaultException ex)
            {
                if (ex.Code != null && ex.Code.Name != null && ex.Code.Name.Equals("LoginExpired"))
                {
                    EFaturaRepository.InsertLog(string.Format("GetDocumentStatus:{0}, sessionID:{1}", ex, SessionId));
                    Login();
                    GetDocumentStatus(id, uuid, out envelopeId, out responseCode, out responseDesc);
                }
            }
            catch (Exception ex)
            {
                EFaturaRepository.InsertLog(string.Format("GetDocumentStatus:{0}, sessionID:{1}", ex, SessionId));
                throw;
            }
        }
        public override void GetGIBDocumentStatus(string uuid, out int responseCode, out string responseDesc, out string GIBDocNo)
        {
            responseCode = 0;
            responseDesc = string.Empty;
            GIBDocNo = string.Empty;
            string[] tag = { "DOCUMENTTYPE=EARCHIVETYPE2" };
            DocumentStatusType outputList = new DocumentStatusType();
            eFaturaWebServiceResultType returnValue = new eFaturaWebServiceResultType();
            try
            {

                returnValue = _fClient.GetDocumentStatus1(_sessionId, uuid, tag, out outputList);
            }
            catch (FaultException ex)
            {
                if (ex.Code != null && ex.Code.Name != null && ex.Code.Name.Equals("LoginExpired"))
                {
                    EFaturaRepository.InsertLog(string.Format("GetDocumentStatus:{0}, sessionID:{1}", ex, SessionId));
                    Login();
                    returnValue = _fClient.GetDocumentStatus1(_sessionId, uuid, tag, out outputList);
                }
            }
            catch (Exception ex)
            {
                EFaturaRepository.InsertLog(string.Format("GetDocumentStatus:{0}, sessionID:{1}", ex, SessionId));
                throw;
            }

            responseCode = outputList.code;
            responseDesc = outputList.description;
            foreach (string item in outputList.statusDetail)
            {
                if (item.StartsWith("ElementId"))
                    GIBDocNo = item.Substring(item.IndexOf("=") + 1);
            }
        }
        public override void GetSignedDocument(int inckeyNo, string uuid, int responseCode, int durum)
        {
            try
            {
                if (!(responseCode >= 30) || durum == 2 || durum == 255)
                    return;

                EArsivRepository arsivRepo = new EArsivRepository();
                using (var client = new WebClient() { UseDefaultCredentials = true })
                {
                    var content = client.DownloadData(string.Format(_signedDocUrl, SessionId, uuid));
                    if (content == null || content.Length == 0)
                        return;

                    try
                    {
                        ZipOperations.Extract(content);
                    }
                    catch (Exception)
                    {
                        EFaturaRepository.InsertLog(
                            string.Format("EArchive ZipOperation-->SessionID:{0}", SessionId));

                        return;
                    }
                    arsivRepo.UpdateSignedXml(inckeyNo, content);
                }
            }
            catch (WebException ex)
            {
                EFaturaRepository.InsertLog(string.Format("EArchive GetSignedDocument:{0}, sessionId:{1}", ex, SessionId));
            }
        }

        public override string GetUserList()
        {
            string fileResult = string.Empty;

            EFaturaRepository.InsertLog("GetUserList-1");

            LoginType loginInfo = new LoginType();
            if (_signatureSettings != null && !string.IsNullOrEmpty(_signatureSettings.INTEGRATOR_USER) && !string.IsNullOrEmpty(_signatureSettings.INTEGRATOR_PASSWORD))
            {
                loginInfo.userName = _signatureSettings.INTEGRATOR_USER;
                loginInfo.passWord = NCipherUtility.Decrypt<AesManaged>(_signatureSettings.INTEGRATOR_PASSWORD);
                EFaturaRepository.InsertLog("GetUserList-1.1");
            }
            else
            {
                string clientId = NCipherUtility.Decrypt<AesManaged>("WakZX9t4tEb5ZFtiCq35HA2Ev4kq7DW50OOBlobVYdY=");
                string clientSecret = NCipherUtility.Decrypt<AesManaged>("S+pqDPGsP/d19RojTfjJ5ftjZswrPvpt4mOFmOYu2cym3yj/ANnOhqfxGdbqtAt7");
                loginInfo.appStr = "clientid;" + clientId + ";clientsecret;" + clientSecret;
                EFaturaRepository.InsertLog("GetUserList-1.2");
            }

            DocumentType userList = _fClient.getUserListNew(loginInfo, UserListType.PKLIST);

            EFaturaRepository.InsertLog("GetUserList-2");


            if (userList != null && userList.binaryData != null && userList.binaryData.Value != null)
            {
                string path = System.IO.Path.GetTempPath();
                Guid newFolder = Guid.NewGuid();
                string fullpath = Path.Combine(path, newFolder.ToString());
                if (!Directory.Exists(fullpath))
                    Directory.CreateDirectory(fullpath);

                bool xmlSaveResult = ZipOperations.ExtracttoFile(userList.binaryData.Value, fullpath);

                EFaturaRepository.InsertLog("GetUserList-3");

                if (xmlSaveResult)
                {
                    var dirInfo = Directory.GetFiles(fullpath, "*.xml")[0];

                    XmlTextReader reader = new XmlTextReader(dirInfo);
                    reader.XmlResolver = null;

                    XmlSerializer ser = new XmlSerializer(typeof(UserList));

                    UserList returnList = ser.Deserialize(reader) as UserList;
                    try
                    {
                        EFaturaRepository.InsertLog("GetUserList-4");

                        FatIrsUserList fatUserList = new FatIrsUserList();

                        List<FatIrsUser> saveList = new List<FatIrsUser>();
                        for (int i = 0; i < returnList.Users.Length; i++)
                            for (int j = 0; j < returnList.Users[i].Documents.DocumentList.Count; j++)
                            {
                                if (returnList.Users[i].Documents.DocumentList[j].Type == "Invoice" || returnList.Users[i].Documents.DocumentList[j].Type == "DespatchAdvice")
                                {
                                    for (int k = 0; k < returnList.Users[i].Documents.DocumentList[j].Aliases.Count; k++)
                                    {
                                        if (string.IsNullOrEmpty(returnList.Users[i].Documents.DocumentList[j].Aliases[k].DeletionTime))
                                        {
                                            FatIrsUser saveObj = new FatIrsUser
                                            {
                                                Alias = returnList.Users[i].Documents.DocumentList[j].Aliases[k].Name,
                                                FatIrsUserType = returnList.Users[i].Documents.DocumentList[j].Type == "Invoice" ? IrsFatUserEnum.userEfat : IrsFatUserEnum.userEIrs,
                                                Identifier = returnList.Users[i].Identifier,
                                                RegisterTime = returnList.Users[i].FirstCreationTime,
                                                Title = returnList.Users[i].Title,
                                                Type = returnList.Users[i].Type
                                            };
                                            saveList.Add(saveObj);
                                        }
                                    }
                                }
                            }
                        EFaturaRepository.InsertLog("GetUserList-5");

                        fatUserList.FatIrsUsers = saveList.ToArray();
                        EFaturaRepository.InsertLog("GetUserList-6");

                        UserListRepository userListRepository = new UserListRepository();
                        fileResult = userListRepository.CreateFileForBulkInsert(fatUserList);

                        EFaturaRepository.InsertLog("GetUserList-7");
                    }
                    finally
                    {
                        if (System.IO.Directory.Exists(fullpath))
                        {
                            reader.Close();
                            System.IO.Directory.Delete(fullpath, true);
                        }
                        EFaturaRepository.InsertLog("GetUserList-8");
                    }
                }
            }

            return fileResult;
        }

        public override void GetMustSignedDocument(int inckeyNo, string uuid, int responseCode, int durum)
        {
            try
            {
                if (durum == 2)
                    return;

                EMustahsilRepository mustahsilRepo = new EMustahsilRepository();
                string[] tag = new string[3];
                tag[0] = "DOCUMENTTYPE=PRODUCERRECEIPT";
                tag[1] = "DATAFORMAT=UBL";
                DocumentType outputList = new DocumentType();
                eFaturaWebServiceResultType returnValue = new eFaturaWebServiceResultType();

                returnValue = _fClient.GetDocumentData1(_sessionId, uuid, tag, out outputList);
                if (returnValue.resultCode == 1)
                {
                    if(outputList.binaryData == null)
                    {
                        return;
                    }
                    byte[] content = outputList.binaryData.Value;
                    mustahsilRepo.UpdateSignedXml(inckeyNo, content);

                }
            }
            catch (WebException ex)
            {
                EFaturaRepository.InsertLog(string.Format("EMustahsil GetMustSignedDocument:{0}", ex));
            }
        }

        private string GetAppResponseUuid(int envelopeIncKeyno)
        {
            string envelopeXml = EnvelopeHelper.Instance.GetEnvelopeXmlByZarfInckeyno(envelopeIncKeyno);
            if (String.IsNullOrEmpty(envelopeXml))
                return "0";

            XmlDocument document = new XmlDocument { PreserveWhitespace = true };
            document.LoadXml(envelopeXml);
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(document.NameTable);
            nsmgr.AddNamespace("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");
            XmlNode result = document.SelectSingleNode("//cbc:UUID", nsmgr);
            if (result == null)
                return "0";
            else
                return result.InnerText;
        }

        private string GetInvoiceUuid(int envelopeIncKeyno)
        {
            string returnValue = string.Empty;

            EFatZarfRepository envelopeRepository = new EFatZarfRepository();
            byte zarfType;
            TBLEFATURA[] tbl = envelopeRepository.GetEnvelopeInvoices(envelopeIncKeyno, out zarfType);

            if (tbl.Length == 0)
                return string.Empty;

            foreach (TBLEFATURA temp in tbl)
            {
                returnValue = temp.UUID;
            }

            return returnValue;
        }

        private void CheckForUuidZarfIdConflict(EFaturaLogoService.DocumentType documentType)
        {
            if (_signatureSettings.SEAL_USAGE)
                return;

            InsertEnvelopeRequest envelopeRequest = EnvelopeHelper.Instance.GetInsertEnvelopeRequest(documentType.binaryData.Value);
            if (envelopeRequest.PackageElements == null)
                return;

            foreach (var element in envelopeRequest.PackageElements)
            {
                if (element.GetType() != typeof(ApplicationResponseType))
                    continue;

                var appResponse = (ApplicationResponseType)element;
                var uuid = appResponse.GetReferenceId();
                var responseUuid = appResponse.UUID.Value;
                if (EFaturaRepository.GetEFaturaInckeyNo(uuid).InckeyNo != -1) //? referenced envelope is exist ?
                    return;
                try
                {
                    EFaturaLogoService.DocumentType documentResponse = _fClient.getEnvelope(uuid, _sessionId);
                    if (documentResponse == null)
                        return;

                    foreach (var envelopeElement in EnvelopeHelper.Instance.GetInsertEnvelopeRequest(documentResponse.binaryData.Value).PackageElements)
                    {
                        if (envelopeElement.GetType() != typeof(InvoiceType))
                            continue;

                        var uuidNew = ((InvoiceType)envelopeElement).UUID.Value;
                        EFaturaRepository.UpdateYanitRefZarfId(responseUuid, uuidNew);
                        EFatZarfRepository zarfRepository = new EFatZarfRepository();
                        zarfRepository.MigrateXmlVeri(uuidNew, documentResponse.binaryData.Value);

                    }
                }
                catch (Exception ex)
                {
                    EFaturaRepository.InsertLog(string.Format("Exception on CheckForUuidZarfIdConflict:{0}", ex));
                    // just log, do not throw
                    return;
                }
            }
        }

        public override documentReturnType SendDespatch(string fileName, string alias, bool sealUsage, bool receipt)
        {
            string envelopeId = Path.GetFileNameWithoutExtension(fileName);
            if (!sealUsage && receipt)
            {
                var standardBusinessDocument = (StandardBusinessDocument)Serialization.DeSerializeObject(ZipOperations.Extract(File.ReadAllBytes(fileName)), typeof(StandardBusinessDocument));
                var receiver = standardBusinessDocument.StandardBusinessDocumentHeader.Receiver.DefaultIfEmpty(new Partner("defaultgb")).First().Identifier.Value;

                var elements = standardBusinessDocument.Package.ParseElements();
                if (elements.Count > 0 && elements[0].GetType() == typeof(ReceiptAdviceType))
                {
                    string xml = Serialization.SerializeObject((ReceiptAdviceType)elements[0]);
                    File.Delete(fileName);
                    ZipOperations.ZipContent(xml, fileName);
                }

                using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    var bytes = new byte[fs.Length];

                    var totalNum = (int)fs.Length;
                    int curNum = 0;
                    while (totalNum > 0)
                    {
                        int count = fs.Read(bytes, curNum, totalNum);
                        if (count == 0)
                            break;
                        curNum += count;
                        totalNum -= count;
                    }
                    string[] tag = new string[3];
                    tag[0] = receipt ? "DOCUMENTTYPE=RECEIPTADVICE" : "DOCUMENTTYPE=DESPATCHADVICE";
                    tag[1] = "ALIAS=" + alias;
                    tag[2] = sealUsage ? "SIGNED=1" : "SIGNED=0";

                    long id;
                    eFaturaWebServiceResultType eFaturaResult = _fClient.SendDocument(out id, _sessionId, tag, new EFaturaLogoService.DocumentType
                    {
                        binaryData = new EFaturaLogoService.base64BinaryData { Value = bytes, contentType = Contenttype },
                        fileName = Path.GetFileName(fileName),
                        hash = MD5Hash.GetMD5Hash(fileName)
                    });
                    if (eFaturaResult.resultCode == 1)
                    {
                        EFaturaRepository.InsertLog(string.Format("{0} numaralı zarf gönderimi başarılı ({1}).", envelopeId, eFaturaResult.resultMsg));
                        return new documentReturnType() { msg = "ZARF(INVOICE) BASARIYLA ALINDI" };
                    }
                    else
                    {
                        EFaturaRepository.InsertLog(string.Format("{0} numaralı zarf gönderiminde hata oluştu ({1}).", envelopeId, eFaturaResult.resultMsg));
                        EFaturaRepository.UpdateZarfDurum("0", eFaturaResult.resultMsg, envelopeId);
                        return new documentReturnType() { msg = "ZARF(INVOICE) GONDERIMINDE HATA OLUSTU: " + eFaturaResult.resultMsg };
                    }
                }
            }
            else
            {
                var envelopeIdNew = Path.GetFileNameWithoutExtension(fileName);

                string hash = MD5Hash.GetMD5Hash(fileName);
                using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    var bytes = new byte[fs.Length];

                    var totalNum = (int)fs.Length;
                    int curNum = 0;
                    while (totalNum > 0)
                    {
                        int count = fs.Read(bytes, curNum, totalNum);
                        if (count == 0)
                            break;
                        curNum += count;
                        totalNum -= count;
                    }

                    var binaryData = new base64Binary { Value = bytes, contentType = Contenttype };

                    string[] tag = new string[3];
                    tag[0] = receipt ? "DOCUMENTTYPE=RECEIPTADVICE" : "DOCUMENTTYPE=DESPATCHADVICE";
                    tag[1] = "ALIAS=" + alias;
                    tag[2] = sealUsage ? "SIGNED=1" : "SIGNED=0";

                    long id;
                    eFaturaWebServiceResultType eFaturaResult = _fClient.SendDocument(out id, _sessionId, tag, new EFaturaLogoService.DocumentType
                    {
                        binaryData = new EFaturaLogoService.base64BinaryData { contentType = Contenttype, Value = binaryData.Value },
                        fileName = Path.GetFileName(fileName),
                        hash = hash
                    });
                    if (eFaturaResult.resultCode == 1)
                    {
                        EFaturaRepository.InsertLog(string.Format("{0} numaralı e-irsaliye zarf gönderimi başarılı ({1}).", envelopeIdNew, eFaturaResult.resultMsg));
                        return new documentReturnType() { msg = "ZARF(INVOICE) BASARIYLA ALINDI" };
                    }
                    else
                    {
                        EFaturaRepository.InsertLog(string.Format("{0} numaralı e-irsaliye zarf gönderiminde hata oluştu ({1}).", envelopeIdNew, eFaturaResult.resultMsg));
                        EFaturaRepository.UpdateZarfDurum("0", eFaturaResult.resultMsg, envelopeIdNew);
                        return new documentReturnType() { msg = "ZARF(INVOICE) GONDERIMINDE HATA OLUSTU: " + eFaturaResult.resultMsg };
                    }
                }
            }
        }

        public override documentReturnType SendDespatchEnvelope(string fileName, bool receipt)
        {
            string envelopeId = Path.GetFileNameWithoutExtension(fileName);

            using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                var bytes = new byte[fs.Length];

                var totalNum = (int)fs.Length;
                int curNum = 0;
                while (totalNum > 0)
                {
                    int count = fs.Read(bytes, curNum, totalNum);
                    if (count == 0)
                        break;
                    curNum += count;
                    totalNum -= count;
                }
                var binaryData = new base64Binary { Value = bytes, contentType = Contenttype };

                string[] tag = new string[3];
                tag[0] = receipt ? "DOCUMENTTYPE=RECEIPTADVICEENVELOPE" : "DOCUMENTTYPE=DESPATCHADVICEENVELOPE";

                string hash = MD5Hash.GetMD5Hash(fileName);

                long id;
                eFaturaWebServiceResultType eFaturaResult = _fClient.SendDocument(out id, _sessionId, tag, new EFaturaLogoService.DocumentType
                {
                    binaryData = new EFaturaLogoService.base64BinaryData { contentType = Contenttype, Value = binaryData.Value },
                    fileName = Path.GetFileName(fileName),
                    hash = hash
                });
                if (eFaturaResult.resultCode == 1)
                {
                    EFaturaRepository.InsertLog(string.Format("{0} numaralı zarf gönderimi başarılı ({1}).", envelopeId, eFaturaResult.resultMsg));
                    return new documentReturnType() { msg = "ZARF(INVOICE) BASARIYLA ALINDI" };
                }
                else
                {
                    EFaturaRepository.InsertLog(string.Format("{0} numaralı zarf gönderiminde hata oluştu ({1}).", envelopeId, eFaturaResult.resultMsg));
                    return new documentReturnType() { msg = "ZARF(INVOICE) GONDERIMINDE HATA OLUSTU: " + eFaturaResult.resultMsg };
                }
            }
        }

        public override void GetMustahsilStatus(string uuID, out int responseCode, out string responseDesc)
        {
            string[] tag = new string[3];
            tag[0] = "DOCUMENTTYPE=PRODUCERRECEIPT";
            DocumentStatusType outputList = new DocumentStatusType();
            eFaturaWebServiceResultType returnValue = new eFaturaWebServiceResultType();

            returnValue = _fClient.GetDocumentStatus1(_sessionId, uuID, tag, out outputList);

            responseCode = outputList.code;
            responseDesc = outputList.description;
        }
        public override void GetDocumentList(DateTime startDate, DateTime endDate, int dateBy, int userId)
        {
            string[] tag = { "DOCUMENTTYPE=EINVOICE", "BEGINDATE=" + startDate.ToString("yyyy-MM-dd"), "ENDDATE=" + endDate.ToString("yyyy-MM-dd"), "OPTYPE=2", "DATEBY=" + dateBy.ToString() };

            Document[] outputList;
            eFaturaWebServiceResultType returnValue = _fClient.GetDocumentList(out outputList, _sessionId, tag);
            if (returnValue.resultCode != 1)
            {
                string error = returnValue.resultMsg;
                return;
            }

            if (outputList.Length != 0)
            {
                List<TBLENTEGEFAT> entegEFatList = new List<TBLENTEGEFAT>();
                for (int i = 0; i < outputList.Length; i++)
                {
                    string envelopeId = outputList[i].docInfo[0].Split("=".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)[1];
                    TBLENTEGEFAT saveObj = new TBLENTEGEFAT
                    {
                        ZARFID = envelopeId,
                        UUID = outputList[i].documentUuid,
                        USERID = userId
                    };
                    entegEFatList.Add(saveObj);
                }

                EFaturaRepository.UpdateEntegEFat(entegEFatList, userId);
            }
        }
        public override void GetIVDDocumentList(DateTime beginDate, DateTime endDate, int branch)
        {
            string[] tag = { "DOCUMENTTYPE=IVDARCHIVE", "BEGINDATE=" + beginDate.ToString("yyyy-MM-dd"), "ENDDATE=" + endDate.ToString("yyyy-MM-dd") };
            try
            {
                EFaturaRepository.InsertLog("IVD e-arşiv faturaları sorgulanıyor.");
                Document[] outputList;
                eFaturaWebServiceResultType returnValue = _fClient.GetDocumentList(out outputList, _sessionId, tag);
                if (returnValue.resultCode != 1)
                {
                    returnValue.resultMsg = returnValue.resultMsg.Replace("Kayıtların Listelenmesi için \"Filtrele\" butonuna basınız.", "");
                    EFaturaRepository.InsertLog("IVD e-arşiv faturaları sorgulanırken hata oluştu. Hata mesajı: " + returnValue.resultMsg);
                    throw new Exception(returnValue.resultMsg);
                }
                EArsivRepository eArsivRepo = new EArsivRepository();
                EFaturaRepository.InsertLog("IVD e-arşiv faturaları başarı ile sorgulandı.");
                if (outputList.Length != 0)
                {
                    var invalidInvoices = EFaturaRepository.GetIVDEArchiveDocs(beginDate, endDate, branch);
                    foreach (var item in outputList)
                    {
                        IVDEArchiveDocument document = Newtonsoft.Json.JsonConvert.DeserializeObject<IVDEArchiveDocument>(item.documentJSon);
                        var ivdEarchiveRecord = new TBLEARSIVIVD
                        {
                            SUBE_KODU = (short)branch,
                            GIB_FATIRS_NO = document.FaturaNo,
                            TARIH = DateTime.Parse(document.DuzenlenmeTarihi),
                            UNVAN = document.Unvan,
                            VKNTCKN = document.MukellefVkn,
                            TESISATNO = document.TesisatNumarasi,
                            VERGIDAHILTUTAR = Convert.ToSingle(document.ToplamTutar),
                            VERGITUTAR = Convert.ToSingle(document.VergilerTutari),
                            ODENECEKTUTAR = Convert.ToSingle(document.OdenecekTutar),
                            PARABIRIMI = document.ParaBirimi,
                            KAYITTARIHI = DateTime.Now,
                            KAYITYAPANKUL = "SERVIS"
                        };
                        switch (document.GonderimSekli)
                        {
                            case "ELEKTRONIK":
                                ivdEarchiveRecord.GONDERIMSEKLI = (byte)IVDEArchiveDocument.SendTypes.Elektronik;
                                break;
                            case "KAGIT":
                                ivdEarchiveRecord.GONDERIMSEKLI = (byte)IVDEArchiveDocument.SendTypes.Kagit;
                                break;
                            default:
                                ivdEarchiveRecord.GONDERIMSEKLI = (byte)IVDEArchiveDocument.SendTypes.Diger;
                                break;
                        }
                        var invalidInvoice = invalidInvoices.FirstOrDefault(x =>
                            x.GIB_FATIRS_NO == ivdEarchiveRecord.GIB_FATIRS_NO &&
                            x.TARIH == ivdEarchiveRecord.TARIH && x.VKNTCKN == ivdEarchiveRecord.VKNTCKN);

                        if (invalidInvoice == null)
                        {
                            eArsivRepo.InsertIVDEArsiv(ivdEarchiveRecord);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                EFaturaRepository.InsertLog($"IVD e-arşiv faturaları sorgulanırken veya kaydedilirken hata oluştu. Hata mesajı: {e.Message}");
                throw;
            }
        }
        public override void GetApplicationResponseInvoiceByList(List<EnvelopeParams> envelopeParams, bool downloadEnvelopesDevir, bool onlyResponse)
        {

            InvoiceStatus invoiceStatus = InvoiceStatus.RAW;
            AppRespStatus appRespStatus = AppRespStatus.RAW;
            string returnText = string.Empty;
            string invoiceUuid = string.Empty;
            string uuid = string.Empty;
            string responseCode = string.Empty;
            string responseDesc = string.Empty;
            DocumentType applicationResponse = null;

            for (int i = 0; i < envelopeParams.Count; i++)
            {
                try
                {
                    if (downloadEnvelopesDevir && !onlyResponse)
                        ReceiveFirst(envelopeParams[i].Inckeyno);

                    if (envelopeParams[i].Inckeyno == -1)
                        continue;

                    TBLEFATZARF tblefatZarf = EnvelopeHelper.Instance.GetEnvelope(envelopeParams[i].Inckeyno);
                    uuid = envelopeParams[i].InstanceIdentifier;
                    string newUuid; //< used in if clauses. Updated uuid is retrived from method call.
                    if (!_signatureSettings.SEAL_USAGE && tblefatZarf.TIP == 1)
                    {
                        newUuid = string.Empty;
                        try
                        {
                            if (tblefatZarf.ZARFTIP == 1)
                                _fClient.getInvoiceStatus(out invoiceStatus, out returnText, out newUuid, envelopeParams[i].InstanceIdentifier, _sessionId);
                            else if (tblefatZarf.ZARFTIP == 3)
                            {
                                uuid = GetAppResponseUuid(envelopeParams[i].Inckeyno);
                                _fClient.getAppRespStatus(out appRespStatus, out returnText, out newUuid, uuid, _sessionId);
                            }
                        }
                        catch (FaultException ex)
                        {
                            if (String.IsNullOrEmpty(newUuid))
                            {
                                responseCode = "-1";
                                responseDesc = ex.Message;
                                EFaturaRepository.UpdateZarfDurum(responseCode, responseDesc, envelopeParams[i].InstanceIdentifier);
                                continue;
                            }
                        }

                        if (String.IsNullOrEmpty(newUuid))
                        {
                            responseCode = tblefatZarf.ZARFTIP == 1 ? ((int)invoiceStatus).ToString() : ((int)appRespStatus).ToString();
                            responseDesc = returnText;
                            EFaturaRepository.UpdateZarfDurum(responseCode, responseDesc, envelopeParams[i].InstanceIdentifier);
                            if (string.Equals(responseCode, "1300", StringComparison.InvariantCultureIgnoreCase) || string.Equals(responseCode, "1220", StringComparison.InvariantCultureIgnoreCase))
                                EFaturaRepository.UpdateZarfGuncellemeTarihi(envelopeParams[i].InstanceIdentifier);
                            continue;
                        }
                        else
                            uuid = newUuid;

                    }
                    if (!_fClient.getApplicationResponse(out applicationResponse, uuid, _sessionId))
                        continue;

                    if (applicationResponse == null)
                        continue;

                    StandardBusinessDocument standardBusinessDocument =
                            (StandardBusinessDocument)Serialization.DeSerializeObject(ZipOperations.Extract(applicationResponse.binaryData.Value), typeof(StandardBusinessDocument));


                    if (EnumExtensions.GetXmlEnumFromString<ElementType>(standardBusinessDocument.Package.Elements[0].ElementType) ==
                            ElementType.etApplicationResponse)
                    {

                        ApplicationResponseType xmlApplicationResponse =
                            (ApplicationResponseType)Serialization.DeSerializeObject(standardBusinessDocument.Package.Elements[0].ElementList.Any[0].OuterXml, typeof(ApplicationResponseType));
                        responseCode = xmlApplicationResponse.GetResponseCode();
                        responseDesc = xmlApplicationResponse.GetResponseDesc();
                    }

                    if (!string.IsNullOrEmpty(responseCode))
                    {

                        EFaturaRepository.UpdateZarfDurum(responseCode, responseDesc, envelopeParams[i].InstanceIdentifier);

                        if (string.Equals(responseCode, "1300", StringComparison.InvariantCultureIgnoreCase) || string.Equals(responseCode, "1220", StringComparison.InvariantCultureIgnoreCase))
                            EFaturaRepository.UpdateZarfGuncellemeTarihi(envelopeParams[i].InstanceIdentifier);

                    }
                }
                catch (Exception ex)
                {
                    EFaturaRepository.UpdateZarfDurum("1141", ex.Message, envelopeParams[i].InstanceIdentifier);
                }
            }
            MarkAsUnreceived(failedDocList);
        }

        public override void GetApplicationResponseDespatchByList(List<EnvelopeParams> envelopeParams, bool downloadEnvelopesDevir, bool onlyResponse)
        {
            string invoiceUuid = string.Empty;
            eFaturaWebServiceResultType returnValue = new eFaturaWebServiceResultType();

            string uuid = string.Empty;
            string responseCode = string.Empty;
            string responseDesc = string.Empty;

            string[] tag = new string[3];
            DocumentStatusType outputList = new DocumentStatusType();
            DocumentType applicationResponse = null;

            for (int i = 0; i < envelopeParams.Count; i++)
            {
                if (downloadEnvelopesDevir && !onlyResponse)
                    ReceiveFirstDespatch(envelopeParams[i].Inckeyno);

                if (envelopeParams[i].Inckeyno == -1)
                    continue;

                TBLEFATZARF tblefatZarf = EnvelopeHelper.Instance.GetEnvelope(envelopeParams[i].Inckeyno);
                uuid = tblefatZarf.ZARFID;

                string returnError = string.Empty;
                try
                {
                    if (tblefatZarf.ZARFTIP == 1 && !_signatureSettings.SEAL_USAGE && tblefatZarf.TIP == 1)
                    {
                        tag[0] = "DOCUMENTTYPE=DESPATCHADVICE";
                        returnValue = _fClient.GetDocumentStatus1(_sessionId, uuid, tag, out outputList);
                        responseCode = outputList.code.ToString();
                        responseDesc = outputList.description;
                    }
                    else if (tblefatZarf.ZARFTIP == 3)
                    {
                        uuid = GetAppResponseUuid(envelopeParams[i].Inckeyno);
                        tag[0] = "DOCUMENTTYPE=RECEIPTADVICE";
                        returnValue = _fClient.GetDocumentStatus1(_sessionId, uuid, tag, out outputList);
                        responseCode = outputList.code.ToString();
                        responseDesc = outputList.description;
                    }
                    else if (tblefatZarf.ZARFTIP == 1)
                    {
                        if (!_fClient.getApplicationResponse(out applicationResponse, uuid, _sessionId))
                            continue;

                        if (applicationResponse == null)
                            continue;

                        StandardBusinessDocument standardBusinessDocument =
                                (StandardBusinessDocument)Serialization.DeSerializeObject(ZipOperations.Extract(applicationResponse.binaryData.Value), typeof(StandardBusinessDocument));


                        if (EnumExtensions.GetXmlEnumFromString<ElementType>(standardBusinessDocument.Package.Elements[0].ElementType) ==
                                ElementType.etApplicationResponse)
                        {

                            ApplicationResponseType xmlApplicationResponse =
                                (ApplicationResponseType)Serialization.DeSerializeObject(standardBusinessDocument.Package.Elements[0].ElementList.Any[0].OuterXml, typeof(ApplicationResponseType));
                            responseCode = xmlApplicationResponse.GetResponseCode();
                            responseDesc = xmlApplicationResponse.GetResponseDesc();
                        }
                    }
                }
                catch (FaultException ex)
                {
                    if (string.IsNullOrEmpty(returnError))
                    {
                        responseCode = "-1";
                        responseDesc = ex.Message;
                    }
                }

                if (!string.IsNullOrEmpty(responseCode))
                {
                    EFaturaRepository.UpdateZarfDurum(responseCode, responseDesc, uuid);

                    if (string.Equals(responseCode, "1300", StringComparison.InvariantCultureIgnoreCase) || string.Equals(responseCode, "1220", StringComparison.InvariantCultureIgnoreCase))
                        EFaturaRepository.UpdateZarfGuncellemeTarihi(uuid);
                }
            }
            MarkAsUnreceived(failedDocList);
        }

        public override void GetApplicationResponseDespatch(string instanceIdentifier, int inckeyno, bool downloadEnvelopes, ref string responseCode, ref string responseDesc)
        {
            string invoiceUuid = string.Empty;
            eFaturaWebServiceResultType returnValue = new eFaturaWebServiceResultType();

            string returnError = string.Empty;
            string uuid = string.Empty;

            string[] tag = new string[3];
            DocumentStatusType outputList = new DocumentStatusType();
            DocumentType applicationResponse = null;

            if (downloadEnvelopes)
                ReceiveFirstDespatch(inckeyno);
            MarkAsUnreceived(failedDocList);

            if (inckeyno == -1)
                return;

            TBLEFATZARF tblefatZarf = EnvelopeHelper.Instance.GetEnvelope(inckeyno);
            bool isExist = EFaturaRepository.GetInvoiceWithSameUuid(tblefatZarf.ZARFID);
            uuid = tblefatZarf.ZARFID;

            try
            {
                if (tblefatZarf.ZARFTIP == 1 && !_signatureSettings.SEAL_USAGE && tblefatZarf.TIP == 1 && isExist)
                {
                    tag[0] = "DOCUMENTTYPE=DESPATCHADVICE";
                    returnValue = _fClient.GetDocumentStatus1(_sessionId, uuid, tag, out outputList);
                    responseCode = outputList.code.ToString();
                    responseDesc = outputList.description;
                }
                else if (tblefatZarf.ZARFTIP == 3)
                {
                    uuid = GetAppResponseUuid(inckeyno);
                    tag[0] = "DOCUMENTTYPE=RECEIPTADVICE";
                    returnValue = _fClient.GetDocumentStatus1(_sessionId, uuid, tag, out outputList);
                    responseCode = outputList.code.ToString();
                    responseDesc = outputList.description;
                }
                else if (tblefatZarf.ZARFTIP == 1 && isExist)
                {
                    tag[0] = "DOCUMENTTYPE=DESPATCHADVICE";
                    returnValue = _fClient.GetDocumentStatus1(_sessionId, uuid, tag, out outputList);
                    responseCode = outputList.code.ToString();
                    responseDesc = outputList.description;
                }
                else if (tblefatZarf.ZARFTIP == 1)
                {
                    if (!_fClient.getApplicationResponse(out applicationResponse, uuid, _sessionId))
                        return;

                    if (applicationResponse == null)
                        return;

                    StandardBusinessDocument standardBusinessDocument =
                            (StandardBusinessDocument)Serialization.DeSerializeObject(ZipOperations.Extract(applicationResponse.binaryData.Value), typeof(StandardBusinessDocument));


                    if (EnumExtensions.GetXmlEnumFromString<ElementType>(standardBusinessDocument.Package.Elements[0].ElementType) ==
                            ElementType.etApplicationResponse)
                    {

                        ApplicationResponseType xmlApplicationResponse =
                            (ApplicationResponseType)Serialization.DeSerializeObject(standardBusinessDocument.Package.Elements[0].ElementList.Any[0].OuterXml, typeof(ApplicationResponseType));
                        responseCode = xmlApplicationResponse.GetResponseCode();
                        responseDesc = xmlApplicationResponse.GetResponseDesc();
                    }
                }
            }
            catch (FaultException ex)
            {
                if (string.IsNullOrEmpty(returnError))
                {
                    responseCode = "-1";
                    responseDesc = ex.Message;
                }
            }
        }

        public override void GetDownloadDocuments(int BelgeTip)
        {
            if (BelgeTip == 1)
                ReceiveFirstDespatch(-1);
            else
                ReceiveFirst(-1);
            MarkAsUnreceived(failedDocList);
        }
        
        public override void Get2FACode(out int responseCode, out string responseDesc)
        {
            eFaturaWebServiceResultType returnValue = _fClient.Get2FACode(_sessionId, "");

            responseCode = returnValue.resultCode;
            responseDesc = returnValue.resultMsg;
        }

        public void Dispose()
        {
            ((IDisposable)_fClient)?.Dispose();
        }

        public override bool UpdateGIBUser(bool isEFatura, string vknTckn, bool isPasifGuncelle, bool isManuelPasifGuncelle)
        {
            string[] vkn = new string[] { vknTckn };
            GibUserType[] allRegister;
            _fClient.CheckGibUser(out allRegister, null, vkn);
            int register = 0;

            CompanyRepository companyRepo = new CompanyRepository();
            if (isEFatura)
            {
                var registerList = companyRepo.GetTblEfatCari(vknTckn);
                foreach (var item in allRegister[0].InvoicePkList)
                {
                    var saveObj = new TBLEFATCARI
                    {
                        IDENTIFIER = item.Identifier,
                        ALIAS = item.Alias,
                        TITLE = item.Title,
                        EFATTYPE = item.Type,
                        TARIH = item.FirstCreationTime,
                        PROFILEID = 0,
                        AKTIF = "E"
                    };
                    if (!registerList.Any(row => row.IDENTIFIER == saveObj.IDENTIFIER && row.ALIAS == saveObj.ALIAS))
                    {
                        companyRepo.Save(saveObj);
                        register++;
                    }

                }

                foreach (var item in registerList)
                {
                    var isExistInResult =
                            allRegister[0].InvoicePkList.Any(
                                invoicePk =>
                                invoicePk.Identifier == item.IDENTIFIER && invoicePk.Alias == item.ALIAS);

                    //Gelmeyenlerin hepsi pasif yapılıyor.
                    if (!isExistInResult && item.AKTIF == "E")
                        companyRepo.UpdateEFatCariAktif(item.IDENTIFIER, item.ALIAS, "H");

                    //Belirtilen pasifleri aktif yap. YEDEK1 alanı =E ise aktife çevrilmiş tedarikçidir.
                    if ((isPasifGuncelle & isExistInResult) && item.AKTIF == "H" && (item.C_YEDEK1 != "E" | isManuelPasifGuncelle))
                    {
                        companyRepo.UpdateEFatCariAktif(item.IDENTIFIER, item.ALIAS, "E");
                        register++;
                    }
                    if (item.AKTIF == "E" & isExistInResult)
                    {
                        register++;
                    }
                }
            }
            else
            {
                var registerList = companyRepo.GetTblEIrsCari(vknTckn);
                foreach (var item in allRegister[0].DespatchAdvicePkList)
                {
                    var saveObj = new TBLEIRSCARI
                    {
                        IDENTIFIER = item.Identifier,
                        ALIAS = item.Alias,
                        TITLE = item.Title,
                        EFATTYPE = item.Type,
                        TARIH = item.FirstCreationTime,
                        PROFILEID = 0,
                        AKTIF = "E"
                    };
                    if (!registerList.Any(row => row.IDENTIFIER == saveObj.IDENTIFIER && row.ALIAS == saveObj.ALIAS))
                    {
                        companyRepo.Save(saveObj);
                        register++;
                    }
                }

                foreach (var item in registerList)
                {
                    var isExistInResult =
                            allRegister[0].DespatchAdvicePkList.Any(
                                despatchAdvicePk =>
                                despatchAdvicePk.Identifier == item.IDENTIFIER && despatchAdvicePk.Alias == item.ALIAS);

                    //Gelmeyenlerin hepsi pasif yapılıyor.
                    if (!isExistInResult && item.AKTIF == "E")
                        companyRepo.UpdateEIrsCariAktif(item.IDENTIFIER, item.ALIAS, "H");

                    //Belirtilen pasifleri aktif yap. YEDEK1 alanı =E ise aktife çevrilmiş tedarikçidir.
                    if ((isPasifGuncelle & isExistInResult) && item.AKTIF == "H" && (item.C_YEDEK1 != "E" | isManuelPasifGuncelle))
                    {
                        companyRepo.UpdateEIrsCariAktif(item.IDENTIFIER, item.ALIAS, "E");
                        register++;
                    }

                    if (item.AKTIF == "E" & isExistInResult)
                    {
                        register++;
                    }
                }
            }

            return register > 0;
        }
    }

}
