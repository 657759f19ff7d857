/*
 * Receives e-invoice envelopes over SOAP and answers status queries for them. sendDocument checks
 * the MD5 hash and the .zip file name, then hands the request to EnvelopeManager.ProcessDocument.
 * That method saves a copy on disk, deserializes the StandardBusinessDocument, chooses a branch
 * code and passes everything to EnvelopeHelper. getApplicationResponse loads a stored envelope by
 * instance identifier, rebuilds the document from its saved XML, and returns a prepared
 * application response wrapped in a system envelope. Both web methods first call
 * InternalService.Configure so the background query timer is running, and both log each stage
 * through the shared EnvelopeHelper instance that EnvelopeManager's constructor configures.
 */
using Dorlevel.EFatura.Service;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using EFatura.Enums;
using EFatura.Utility;
using EFatura.EFaturaWebService;
using Dorlevel.EFatura.Common;
using Dorlevel.EFatura.DataObjects;
using Dorlevel.EFatura.DataObjects.Repository;
using Dorlevel.EFatura.Envelope;
using Dorlevel.EFatura.Enums;
using Dorlevel.EFatura.MainDoc;
using Dorlevel.EFatura.Utility;
using Dorlevel.EFatura.WebService.Wcf;
using EFaturaContracts;
using EFaturaContracts.Interface;

namespace Dorlevel.EFatura.WebService
{
    /// <summary>
    /// Summary description for EFaturaWebService
    /// </summary>
    [WebService(Namespace = "http://gib.gov.tr/vedop3/eFatura")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1, Name = "EFaturaWebServiceSoap",
        Namespace = "http://gib.gov.tr/vedop3/eFatura")]
    [System.ComponentModel.ToolboxItem(false)]
    public class EFaturaWebService : System.Web.Services.WebService
    {
        /// <summary>
        /// Built once per service instance; its constructor reads all configuration and sets up
        /// BaseRepository and EnvelopeHelper, so it has to exist before any logging or processing
        /// call.
        /// </summary>
        private readonly EnvelopeManager fEnvelopeManager;

        public EFaturaWebService()
        {
            // A missing DBConnectionString connection string or a missing Test app setting makes
            // this constructor throw, so construction of the web service itself fails.
            fEnvelopeManager = new EnvelopeManager();
        }

        /// <summary>
        ///     Sends an Envelope which could have various type of content such as Invoice, ApplicationResponse...
        /// </summary>
        /// <param name="documentRequest">Document to be sent</param>
        /// <returns>response Object</returns>
        [WebMethod]
        [SoapDocumentMethod(Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement(Namespace = "http://gib.gov.tr/vedop3/eFatura", ElementName = "documentResponse",
            IsNullable = true)]
        [System.ServiceModel.FaultContract(typeof(EFaturaFault), Name = "EFaturaFault", Namespace = "http://gib.gov.tr/vedop3/eFatura", Action = "http://gib.gov.tr/vedop3/eFatura/EFaturaFault")]
        public documentReturnType sendDocument(documentType documentRequest)
        {
            // Only EFaturaException is caught and turned into a SOAP fault here; any other
            // exception leaves the method without being logged by it.
            try
            {
                System.GC.Collect();
                // Configure returns at once after its first successful run, so calling it on every
                // request starts the query timer only the first time.
                InternalService.Configure();

                fEnvelopeManager.InsertLog(documentRequest.fileName + " dosyası alındı.");

                // The hash is checked before the file name, so a payload with a wrong hash and a
                // wrong extension is reported as an MD5 error.
                if (!documentRequest.binaryData.Value.VerifyMD5Hash(documentRequest.hash))
                    throw new MD5HashException();

                var ext = Path.GetExtension(documentRequest.fileName);
                // Path.GetExtension gives null only for a null name and an empty string when there
                // is no extension; both fail here. A name like "a.ZIP" passes, while "a.xml" or
                // "a" raises InvalidEnvelopeFileNameException.
                if (ext == null || !ext.Equals(".zip", StringComparison.InvariantCultureIgnoreCase))
                    throw new InvalidEnvelopeFileNameException();

                fEnvelopeManager.InsertLog(documentRequest.fileName + " dosyası işleniyor.");
                fEnvelopeManager.ProcessDocument(documentRequest);
                System.GC.Collect();

                fEnvelopeManager.InsertLog(documentRequest.fileName + " dosyası işlendi.");
                // The client's own hash is echoed back, not a newly computed one.
                return new documentReturnType { hash = documentRequest.hash, msg = "ZARF BASARIYLA ALINDI" };
            }
            catch (EFaturaException ex)
            {
                fEnvelopeManager.InsertLog(ex.Message);
                // The message is logged first; GetSoapException then turns the EFaturaException
                // into the SOAP fault thrown to the caller.
                throw EFaturaFault.GetSoapException(ex);
            }
        }

        /// <summary>
        ///     Sends an ApplicationResponse document
        /// </summary>
        /// <param name="getAppRespRequest">document to be sent</param>
        /// <returns>response Object</returns>
        [WebMethod]
        [SoapDocumentMethod("getApplicationResponse", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("getAppRespResponse", Namespace = "http://gib.gov.tr/vedop3/eFatura")]
        public getAppRespResponseType getApplicationResponse([XmlElement(Namespace = "http://gib.gov.tr/vedop3/eFatura")]getAppRespRequestType getAppRespRequest)
        {
            // Unlike sendDocument, every exception here is logged and rethrown as a client-fault
            // SoapException that carries only the message.
            try
            {
                InternalService.Configure();
                fEnvelopeManager.InsertLog(getAppRespRequest.instanceIdentifier + " nolu zarfa ait sorgulama yapıldı.");
                // The lookup uses the manager's current branch code; see GetEnvelope.
                var envelope = fEnvelopeManager.GetEnvelope(getAppRespRequest.instanceIdentifier);

                short intStatus = envelope.DURUM;
                StateCodeType stateCodeType;
                // The return value is ignored, so if DURUM cannot be parsed, stateCodeType keeps
                // its default value.
                Enum.TryParse(intStatus.ToString(), out stateCodeType);

                // The stored XML bytes are deserialized back into a StandardBusinessDocument, so
                // the response is built against the original envelope's header.
                var request = new InsertEnvelopeRequest
                {
                    BranchCode = envelope.SUBE_KODU,
                    StandardBusinessDocument = (StandardBusinessDocument)
                    envelope.ConvertXmlBytesToXmlVeri().DeSerializeObject(typeof(StandardBusinessDocument)),
                    StateCode = stateCodeType
                };
                ApplicationResponseType applicationResponse = fEnvelopeManager.PrepareApplicationResponse(request);

                // The received document is passed in as sendDocument so the system envelope is
                // built in relation to it; the result is then serialized into the response string.
                var outputEnvelope = fEnvelopeManager.CreateEnvelope(EnvelopeType.etSystemEnvelope, request.StandardBusinessDocument, applicationResponse);

                var getAppRespResponse = new getAppRespResponseType
                { applicationResponse = outputEnvelope.SerializeObject() };

                fEnvelopeManager.InsertLog(getAppRespRequest.instanceIdentifier + " nolu zarfa ait uygulama yanıtı hazırlandı.");
                return getAppRespResponse;
            }
            catch (Exception ex)
            {
                fEnvelopeManager.InsertLog(ex.Message);
                throw new SoapException(ex.Message, SoapException.ClientFaultCode);
            }
        }
    }

    /// <summary>
    /// Holds settings read once from configuration, plus the branch code used for incoming
    /// envelopes. ConfigureBranchCode can overwrite that code while a document is processed, and
    /// later calls on the same instance see the new value.
    /// </summary>
    public class EnvelopeManager
    {
        /// <summary>
        /// Şube Kodu Key
        /// </summary>
        private const string SUBE = "BranchCode";

        /// <summary>
        ///Db Schema Key
        /// </summary>
        private const string Schema = "Schema";


        /// <summary>
        /// Unvan Key
        /// </summary>
        private const string UNVAN = "Unvan";

        /// <summary>
        /// VNo Key
        /// </summary>
        private const string VNO = "VNo";

        /// <summary>
        /// Ulke Key
        /// </summary>
        private const string ULKE = "Ulke";

        /// <summary>
        /// Il Key
        /// </summary>
        private const string IL = "Il";

        /// <summary>
        /// Ilce Key
        /// </summary>
        private const string ILCE = "Ilce";

        /// <summary>
        /// Not readonly because ConfigureBranchCode replaces it with a code found in branch.config.
        /// </summary>
        private short _fSubeKodu;
        private readonly string fUnvan;
        private readonly string fVNO;
        private readonly string fUlke;
        private readonly string fIl;
        private readonly string _fIlce;
        private readonly string _connectionString;
        private readonly string _schema;
        private readonly bool _test;
        private readonly string _receivedDocumentPath;
        private readonly string _oldSchema;

        public EnvelopeManager()
        {
            //Bağlantı adresi
            _connectionString = System.Configuration.ConfigurationManager.ConnectionStrings["DBConnectionString"].ConnectionString;
            _schema = System.Configuration.ConfigurationManager.AppSettings.Get(Schema);

            // Test mode is on only when the setting is exactly "1".
            _test = System.Configuration.ConfigurationManager.AppSettings["Test"].Equals("1");
            var csb = new System.Data.Common.DbConnectionStringBuilder { ConnectionString = _connectionString };
            // A password that decrypts is replaced by its plain form; otherwise the stored value
            // is kept (see TryDecryptPassword).
            if (csb.ContainsKey("password"))
                csb["password"] = TryDecryptPassword(csb["password"].ToString());
            _connectionString = csb.ConnectionString;
            // The provider is inferred from the connection string: an "initial catalog" key
            // selects SqlClient, and anything else selects Oracle.
            BaseRepository.Configure(_connectionString, _schema, csb.ContainsKey("initial catalog") ? ProviderType.SystemDataSqlClient : ProviderType.OracleDataAccessClient);
            // Convert.ToInt16 turns a missing BranchCode setting into 0 and throws on a
            // non-numeric value.
            _fSubeKodu = Convert.ToInt16(System.Configuration.ConfigurationManager.AppSettings.Get(SUBE));
            fUnvan = System.Configuration.ConfigurationManager.AppSettings.Get(UNVAN);
            fVNO = System.Configuration.ConfigurationManager.AppSettings.Get(VNO);
            fUlke = System.Configuration.ConfigurationManager.AppSettings.Get(ULKE);
            fIl = System.Configuration.ConfigurationManager.AppSettings.Get(IL);
            _fIlce = System.Configuration.ConfigurationManager.AppSettings.Get(ILCE);
            // An empty or missing ReceivedDocumentsPath falls back to the system temp folder.
            _receivedDocumentPath = string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["ReceivedDocumentsPath"])
                ? Path.GetTempPath()
                : System.Configuration.ConfigurationManager.AppSettings["ReceivedDocumentsPath"];

            // Signature validation is on only when ValidateSignature is exactly "1"; a missing
            // value means off.
            var signatureValidation = !string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["ValidateSignature"])
                && System.Configuration.ConfigurationManager.AppSettings["ValidateSignature"].Equals("1");

            _oldSchema = System.Configuration.ConfigurationManager.AppSettings["OldSchema"];

            // EmailPort becomes 0 when empty, and EmailUseSsl follows the same exact-"1" rule as
            // ValidateSignature.
            var emailParam = new EmailParams
            {
                FromMail = System.Configuration.ConfigurationManager.AppSettings["EmailFrom"],
                ToMail = System.Configuration.ConfigurationManager.AppSettings["EmailTo"],
                Port = string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["EmailPort"])
                    ? 0
                    : Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["EmailPort"]),
                UserName = System.Configuration.ConfigurationManager.AppSettings["EmailUserName"],
                PassWord = System.Configuration.ConfigurationManager.AppSettings["EmailPassword"],
                EnableSsl = !string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["EmailUseSsl"])
                    && System.Configuration.ConfigurationManager.AppSettings["EmailUseSsl"].Equals("1"),
                HostName = System.Configuration.ConfigurationManager.AppSettings["EmailHost"]
            };
            // Configures the static EnvelopeHelper.Instance that every other method of this class
            // goes through; each newly constructed manager calls this again with its own settings.
            EnvelopeHelper.Configure(_test, string.Empty, signatureValidation, emailParam, 0);
        }

        public void InsertLog(string message)
        {
            EnvelopeHelper.Instance.InsertLog(message);
        }

        /// <summary>
        /// Writes the raw zip to a dated folder, parses it, resolves the branch and passes the
        /// request to EnvelopeHelper.ProcessDocument. A package with no elements returns after the
        /// file has been saved, and nothing is dispatched.
        /// </summary>
        public void ProcessDocument(documentType documentRequest)
        {
            string filePath = string.Empty;
            try
            {
                DateTime now = DateTime.Now;
                // The folder name is the year followed by the month and day, each padded to two
                // digits; for example month 3 and day 7 append "0307" after the year.
                var dailyPath = Path.Combine(_receivedDocumentPath, string.Format("{0}{1}{2}", now.Year, now.Month.ToString().PadLeft(2, '0'), now.Day.ToString().PadLeft(2, '0')));
                var dailyReceivedDocumentFolder = string.Empty;
                // If the daily folder cannot be checked or created, the folder variable stays
                // empty and the file goes straight into _receivedDocumentPath.
                try
                {
                    if (!Directory.Exists(dailyPath))
                    {
                        Directory.CreateDirectory(dailyPath);
                        dailyReceivedDocumentFolder = dailyPath;
                    }
                    else
                        dailyReceivedDocumentFolder = dailyPath;
                }
                catch { }


                // Path.GetFileName drops any directory part of the client-supplied name, so only
                // the bare file name is joined to the chosen folder.
                filePath = Path.Combine(string.IsNullOrEmpty(dailyReceivedDocumentFolder) ? _receivedDocumentPath : dailyReceivedDocumentFolder,
                    Path.GetFileName(documentRequest.fileName));
                File.WriteAllBytes(filePath, documentRequest.binaryData.Value);
            }
            catch
            {
                // If anything above fails, the file is written to the temp folder instead, and a
                // failure there propagates to sendDocument. In either case WriteAllBytes
                // overwrites an existing file with the same name.
                filePath = Path.Combine(Path.GetTempPath(),
                    Path.GetFileName(documentRequest.fileName));
                File.WriteAllBytes(filePath, documentRequest.binaryData.Value);
            }

            InsertEnvelopeRequest request = EnvelopeHelper.Instance.GetInsertEnvelopeRequest(documentRequest.binaryData.Value);
            request.CheckAppResonseDate = true;
            // The header has to be deserialized here because everything below reads
            // StandardBusinessDocumentHeader and Package from it.
            request.StandardBusinessDocument = (StandardBusinessDocument)request.XmlString.DeSerializeObject(typeof(StandardBusinessDocument));
            System.GC.Collect();

            string zarfId = request.StandardBusinessDocument.StandardBusinessDocumentHeader.DocumentIdentification.InstanceIdentifier;

            //configure branch code
            if (request.StandardBusinessDocument.StandardBusinessDocumentHeader.Receiver != null && request.StandardBusinessDocument.StandardBusinessDocumentHeader.Receiver.Any())
            {
                PartnerIdentification receiverAlias = request.StandardBusinessDocument.StandardBusinessDocumentHeader.Receiver.First().Identifier;
                ConfigureBranchCode(zarfId, receiverAlias.Value);
            }

            // -99 means no usable branch came from the invoice; in that case the manager's branch
            // code is used when dispatching.
            var intBranchNo = (short)-99;
            // Everything from here on, including EnvelopeHelper.ProcessDocument, is wrapped so
            // that any failure surfaces as DocumentCannotParseException with the original message.
            try
            {
                request.PackageElements = request.StandardBusinessDocument.Package.ParseElements();
                if (request.PackageElements.Count == 0)
                    return;

                // Branch detection and the content log look only at the first element, and only
                // when its exact type is InvoiceType.
                if (request.PackageElements[0].GetType() == typeof(InvoiceType))
                {
                    var invoiceType = (InvoiceType)request.PackageElements[0];
                    if (invoiceType.AccountingCustomerParty != null && invoiceType.AccountingCustomerParty.Party != null
                        && invoiceType.AccountingCustomerParty.Party.PartyIdentification != null
                        && invoiceType.AccountingCustomerParty.Party.PartyIdentification.Any())
                    {
                        // Matches customer party identifications whose scheme is SUBENO, ignoring
                        // case, and uses the first match.
                        IEnumerable<PartyIdentificationType> enumerable =
                            invoiceType.AccountingCustomerParty.Party.PartyIdentification.Where(
                                t => t.ID.schemeID.Equals("SUBENO", StringComparison.InvariantCultureIgnoreCase));
                        if (enumerable.Any())
                        {
                            // A non-numeric value resets the branch to -99, and a numeric value
                            // that is not a known branch is replaced by _fSubeKodu. For example,
                            // "12" stays 12 if branch 12 exists, while "x" gives -99 and later the
                            // default code.
                            intBranchNo = short.TryParse(enumerable.First().ID.Value, out intBranchNo)
                                ? intBranchNo
                                : (short)-99;

                            if (intBranchNo != -99)
                            {
                                intBranchNo = EFaturaRepository.BranchExists(intBranchNo)
                                    ? intBranchNo
                                    : _fSubeKodu;
                            }
                        }
                    }

                    var contentLogSb = new System.Text.StringBuilder();
                    contentLogSb.Append(string.Format("ZARFID: {0}", zarfId)).Append(" | ");
                    // Each invoice in the package adds its ID to the log line, or a placeholder
                    // when the ID is missing; null and non-invoice elements are skipped.
                    foreach (BaseElement element in request.PackageElements)
                    {
                        if (element == null || element.GetType() != typeof(InvoiceType))
                            continue;

                        var invoiceElement = (InvoiceType)element;
                        contentLogSb.Append(
                            string.Format("GIBFATIRSNO: {0}",
                                (invoiceElement.ID != null && invoiceElement.ID.Value != null)
                                    ? invoiceElement.ID.Value
                                    : "INVOICE ID NULL(GIB TEST ZARFI)")).Append(" | ");
                    }

                    contentLogSb.Append(string.Format("PATH: {0}", filePath));
                    InsertLog(string.Format("{0} CONTENT: {1}", zarfId, contentLogSb));
                }

                // The old schema setting is passed through unchanged for EnvelopeHelper to use.
                EnvelopeHelper.Instance.ProcessDocument(request, documentRequest.fileName, intBranchNo != -99 ? intBranchNo : _fSubeKodu, _oldSchema);
            }
            catch (Exception ex)
            {
                throw new DocumentCannotParseException(ex.Message);
            }
        }

        public TBLEFATZARF GetEnvelope(string instanceIdentifier)
        {
            // The branch code is the manager's current value, so a branch set earlier on this
            // instance by ConfigureBranchCode affects this lookup.
            return EnvelopeHelper.Instance.GetEnvelopeWithBranchCode(instanceIdentifier, _fSubeKodu,
                2);
        }

        public StandardBusinessDocument CreateEnvelope(EnvelopeType envelopeType, ApplicationResponseType applicationResponse)
        {
            // Overload for callers with no received document; it passes null in that place.
            return CreateEnvelope(envelopeType, null, applicationResponse);
        }

        /// <summary>
        ///     Uyg yanıt envelope'u oluşturur
        /// </summary>
        /// <param name="envelopeType">zarf tipi</param>
        /// <param name="sendDocument">gönderilen belge</param>
        /// <param name="applicationResponse">yanıt belge</param>
        /// <returns>standardbusinessdocument</returns>
        public StandardBusinessDocument CreateEnvelope(EnvelopeType envelopeType, StandardBusinessDocument sendDocument, ApplicationResponseType applicationResponse)
        {
            return EnvelopeHelper.Instance.CreateEnvelope(envelopeType, sendDocument, applicationResponse);
        }

        public ApplicationResponseType PrepareApplicationResponse(InsertEnvelopeRequest request)
        {
            return EnvelopeHelper.Instance.PrepareApplicationResponse(request);
        }

        /// <summary>
        /// Looks for branch.config in the parent of the directory holding the executing assembly
        /// and matches branch elements by alias, ignoring case. For example, a branch element with
        /// code 5 and alias "X" and a receiver alias "x" set _fSubeKodu to 5 if branch 5 exists. A
        /// missing file, no match, a non-numeric code or an unknown branch leaves the code
        /// unchanged, and any exception is only logged.
        /// </summary>
        private void ConfigureBranchCode(string envelopeId, string receiverAlias)
        {
            try
            {
                var location =
                    System.Reflection.Assembly.GetExecutingAssembly().CodeBase;

                // CodeBase is a URI, so it is turned into a local path before its directory is
                // taken.
                var actualPath = Path.GetDirectoryName(
                    new Uri(location).LocalPath);
                if (actualPath == null)
                    return;

                var directoryInfo = Directory.GetParent(actualPath);
                var fileName = Path.Combine(directoryInfo.FullName, "branch.config");

                if (!File.Exists(fileName))
                    return;

                using (var srFile = new StreamReader(fileName))
                {
                    IEnumerable<string> codes =
                        System.Xml.Linq.XDocument.Load(srFile).Descendants("branch").Where(
                            b => b.Attribute("code") != null && b.Attribute("alias") != null &&
                                b.Attribute("alias").Value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals(receiverAlias.ToLower(System.Globalization.CultureInfo.InvariantCulture))).Select<System.Xml.Linq.XElement, string>(b => b.Attribute("code").Value);

                    if (!codes.Any())
                        return;

                    var subeNo = (short)0;
                    // Only the first matching branch element is considered.
                    if ((short.TryParse(codes.First(), out subeNo)) &&
                        EFaturaRepository.BranchExists(subeNo))
                    {
                        _fSubeKodu = subeNo;
                    }
                }
            }
            catch (Exception ex)
            {
                InsertLog(String.Format("{0} Error on ConfigureBranch:{1}", envelopeId, ex));
            }
        }

        /// <summary>
        /// Builds the InternalService.svc address beside the current request's path, then calls
        /// Ping on it in the background and logs the result or the exception. For example, the
        /// segments "/", "app/" and "X.asmx" keep all but the last, giving scheme and authority
        /// followed by "/app/InternalService.svc".
        /// </summary>
        public void PingInternalService(HttpRequest request)
        {
            var urlBuilder = new System.Text.StringBuilder();
            urlBuilder.Append(request.IsSecureConnection ? "https://" : "http://");
            urlBuilder.Append(request.Url.Authority);

            if (request.Url.Segments.Length == 0)
            {
                urlBuilder.Append(@"/InternalService.svc");
            }
            else
            {
                for (var index = 0; index < request.Url.Segments.Length - 1; index++)
                {
                    urlBuilder.Append(request.Url.Segments[index]);
                }

                urlBuilder.Append(@"InternalService.svc");
            }

            // The caller does not wait for this task, and errors inside it are only logged.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    // The call waits two seconds before building the channel.
                    System.Threading.Thread.Sleep(2000);
                    var wsHttpBinding = new System.ServiceModel.WSHttpBinding();
                    var endPoint = new System.ServiceModel.EndpointAddress(urlBuilder.ToString());
                    var factory = new System.ServiceModel.ChannelFactory<IInternalService>(wsHttpBinding, endPoint);
                    try
                    {
                        IInternalService proxy = factory.CreateChannel();
                        var result = proxy.Ping();
                        ((System.ServiceModel.ICommunicationObject)proxy).Close();
                        InsertLog(string.Format("Internal Service Ping result:{0}", result));
                    }
                    finally
                    {
                        // Abort in finally releases the factory whether or not the call succeeded;
                        // on success the proxy has already been closed.
                        factory.Abort();
                    }
                }
                catch (Exception ex)
                {
                    InsertLog(string.Format("Internal Service Ping result:{0}", ex));
                }
            });
        }

        /// <summary>
        /// Returns the decrypted password, or the input unchanged when decryption throws or yields
        /// an empty string, so plain-text passwords in configuration keep working.
        /// </summary>
        private string TryDecryptPassword(string password)
        {
            try
            {
                string decryptPassword = NCipherUtility.Decrypt<System.Security.Cryptography.AesManaged>(password);
                return string.IsNullOrEmpty(decryptPassword) ? password : decryptPassword;
            }
            catch
            {
                return password;
            }
        }
    }

    public static class Extensions
    {
        /// <summary>
        /// Parses the value's string form with the current culture, and unparseable text gives 0.
        /// The value must not be null because ToString is called on it.
        /// </summary>
        public static decimal ToDecimal(this object value)
        {
            var result = 0m;
            if (decimal.TryParse(value.ToString(), out result))
                return result;

            return decimal.Zero;
        }
    }
}
