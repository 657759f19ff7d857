/*
 * Turns the facade's current document object (fObj) into UBL XML and validates it, signs XML,
 * sends invoices and despatches through web service clients, and fetches application responses. It
 * also renders documents through XSLT, converts HTML to PDF, and imports offline invoice or
 * despatch files into the database tables. Several members share state on the facade: fObj,
 * RegistryKey, SignatureSettings, PkcsInfo, envelopeParams and the _sealUsage, _fromWindows and
 * Test flags. DeSerializeObject must set fObj before SerializeObject runs. AddEnvelopeParams fills
 * envelopeParams, and GetApplicationResponseByList then uses the list and clears it. Each service
 * method gets a client from GetService and calls Logout on it when done.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Channels;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using EFatura.Base;
using EFatura.Enums;
using EFatura.EFaturaWebService;
using EFatura.Utility;
using Microsoft.Win32;
using NReco.PdfGenerator;
using Dorlevel.EFatura.DataObjects;
using Dorlevel.EFatura.DataObjects.Repository;
using Dorlevel.EFatura.DataObjects.Utility;
using Dorlevel.EFatura.Envelope;
using Dorlevel.EFatura.MainDoc;
using Dorlevel.EFatura.Service;
using Dorlevel.EFatura.Utility;

namespace Dorlevel.EFatura
{
    public partial class EFaturaFacade
    {
        /// <summary>
        /// Serializes fObj through CheckUblExtensions and then rewrites the text by document type.
        /// UBL 2.1 invoices and application responses, and version 1.2 business document packages,
        /// get a fixed xsi:schemaLocation on the root. E-archive profiles skip validation. Every
        /// other result goes through Schematron, and if errors are found the XML is written to a
        /// temp file and an exception listing them is thrown.
        /// </summary>
        public string SerializeObject()
        {
            GC.Collect();
            string xml = CheckUblExtensions();
            // Only invoices and credit notes set profileId, so every other document type always
            // reaches the Schematron check.
            string profileId = string.Empty;

            if (fObj.GetType() == typeof(InvoiceType))
            {
                InvoiceType model = (InvoiceType)fObj;

                if (model.ProfileID != null)
                {
                    profileId = model.ProfileID.Value;
                }

                // Only version 2.1 invoices are rewritten; invoices with another UBLVersionID keep
                // the serializer's text unchanged.
                if (model.UBLVersionID.Value.Equals("2.1"))
                {
                    XmlDocument doc = new XmlDocument();
                    // PreserveWhitespace keeps the serialized layout when the text is reloaded and
                    // written back through InnerXml, so only the targeted attribute and nodes
                    // change.
                    doc.PreserveWhitespace = true;
                    doc.LoadXml(xml);
                    // These prefixes let the XPath queries name UBL elements; the queries in this
                    // method use the cbc prefix.
                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
                    nsmgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
                    nsmgr.AddNamespace("ext", "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2");
                    nsmgr.AddNamespace("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");
                    nsmgr.AddNamespace("sh", "http://www.unece.org/cefact/namespaces/StandardBusinessDocumentHeader");

                    if (doc.DocumentElement != null)
                    {
                        // Replaces whatever schemaLocation the serializer wrote with a relative
                        // path to the invoice XSD.
                        doc.DocumentElement.Attributes["xsi:schemaLocation"].Value = "urn:oasis:names:specification:ubl:schema:xsd:Invoice-2 ..\\xsd\\maindoc\\UBL-Invoice-2.1.xsd";
                        // Matches only TaxAmount elements whose text is exactly "0". For example,
                        // <cbc:TaxAmount>0</cbc:TaxAmount> becomes 0.00, while "0.0" or "18" do
                        // not match and stay as they are.
                        XmlNodeList nodes = doc.SelectNodes("//cbc:TaxAmount[text()='0']", nsmgr);

                        if (nodes != null)
                            foreach (XmlNode node in nodes)
                            {
                                node.InnerText = "0.00";
                            }

                        // The edited text replaces xml, so the profile check and Schematron below
                        // see the rewritten document.
                        xml = doc.InnerXml;
                    }
                }
            }

            if (fObj.GetType() == typeof(ApplicationResponseType))
            {
                ApplicationResponseType model = (ApplicationResponseType)fObj;

                if (model.UBLVersionID.Value.Equals("2.1"))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.PreserveWhitespace = true;
                    // Same reload-and-rewrite pattern as the invoice branch, but without the
                    // TaxAmount adjustment.
                    doc.LoadXml(xml);
                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
                    nsmgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
                    nsmgr.AddNamespace("ext", "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2");
                    nsmgr.AddNamespace("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");
                    nsmgr.AddNamespace("sh", "http://www.unece.org/cefact/namespaces/StandardBusinessDocumentHeader");

                    if (doc.DocumentElement != null)
                    {
                        doc.DocumentElement.Attributes["xsi:schemaLocation"].Value = "urn:oasis:names:specification:ubl:schema:xsd:ApplicationResponse-2  ../xsdrt/maindoc/UBL-ApplicationResponse-2.1.xsd";
                        xml = doc.InnerXml;
                    }
                }
            }

            // Business document packages are rewritten only when the header's TypeVersion is
            // "1.2"; other versions pass through unchanged.
            if (fObj.GetType() == typeof(StandardBusinessDocument) && ((StandardBusinessDocument)fObj).StandardBusinessDocumentHeader.DocumentIdentification.TypeVersion.Equals("1.2"))
            {
                XmlDocument doc = new XmlDocument();
                doc.PreserveWhitespace = true;
                doc.LoadXml(xml);
                XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
                nsmgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
                nsmgr.AddNamespace("ext", "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2");
                nsmgr.AddNamespace("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");
                nsmgr.AddNamespace("sh", "http://www.unece.org/cefact/namespaces/StandardBusinessDocumentHeader");

                if (doc.DocumentElement != null)
                {
                    doc.DocumentElement.Attributes["xsi:schemaLocation"].Value = "http://www.unece.org/cefact/namespaces/StandardBusinessDocumentHeader PackageProxy_1_2.xsd";
                    xml = doc.InnerXml;
                }
            }

            // Credit notes contribute only their profile; their XML is not rewritten.
            if (fObj.GetType() == typeof(CreditNoteType))
            {
                CreditNoteType model = (CreditNoteType)fObj;

                if (model.ProfileID != null)
                {
                    profileId = model.ProfileID.Value;
                }
            }

            if (!string.IsNullOrEmpty(profileId))
            {
                // The comparison ignores case, so a profile such as "earsivbelge" also returns the
                // XML without Schematron validation.
                if (profileId.Equals("EARSIVFATURA", StringComparison.InvariantCultureIgnoreCase) || profileId.Equals("EARSIVBELGE", StringComparison.InvariantCultureIgnoreCase))
                {
                    return xml;
                }
            }

            SchematronValidator sv = new SchematronValidator();

            var errors = sv.Validate(xml);

            // An empty error collection means the document passed and the text is returned as is.
            if (!errors.Any())
            {
                return xml;
            }

            // The failing XML is kept in a temp file registered with AddTempFile, and each error's
            // ToString forms one line of the exception message.
            string filePath = EnvelopeHelper.Instance.GetTempFileName();

            File.WriteAllText(filePath, xml, Encoding.UTF8);

            EDocFileHelper.Instance.AddTempFile(filePath);

            throw new Exception(string.Join(Environment.NewLine, errors.Select(t => t.ToString())));
        }

        /// <summary>
        /// Replaces fObj with the object parsed from xml as the given type; SerializeObject and the
        /// type checks in it work on this object.
        /// </summary>
        public void DeSerializeObject(string xml, Type type)
        {
            fObj = Serialization.DeSerializeObject(xml, type);
            GC.Collect();
        }

        /// <summary>
        /// Requires RegistryKey. It picks a signer in this order: TestPfxSigner if
        /// efaturatestsign.dat sits in the assembly's folder, otherwise LocalSigner when
        /// CanRunOnLocal allows it, otherwise NXmlSign. The signers change xmlDocument in place,
        /// and its OuterXml is returned.
        /// </summary>
        public string SignXml(string xml, string identifier)
        {
            try
            {
                if (string.IsNullOrEmpty(RegistryKey))
                {
                    throw new Exception("Registry Key Not Found");
                }
                else
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    // Whitespace is kept so the text written back after signing matches the text
                    // the signature was computed over.
                    xmlDocument.PreserveWhitespace = true;

                    xmlDocument.LoadXml(xml);

                    // CodeBase is a URI, so it is turned into a local path before its directory is
                    // taken.
                    if (File.Exists(Path.Combine(Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath), "efaturatestsign.dat")))
                    {
                        TestPfxSigner testSigner = new TestPfxSigner(xmlDocument, identifier);
                        testSigner.SignDocument();
                    }
                    else if (CanRunOnLocal())
                    {
                        LocalSigner signer = new LocalSigner(xmlDocument, identifier, SignatureSettings);
                        // PkcsInfo is handed to the signer and read back afterwards, so a later
                        // SignXml call on the same facade starts from the updated value.
                        signer.PkcsInfo = PkcsInfo;
                        signer.SignDocument(false);
                        PkcsInfo = signer.PkcsInfo;
                        signer = null;
                    }
                    else
                    {
                        NXmlSign xmlSignature = new NXmlSign(xmlDocument, identifier, SignatureSettings);
                        xmlSignature.SignDocument(false);
                    }

                    xml = xmlDocument.OuterXml;
                    xmlDocument = null;

                    GC.Collect();

                    return xml;
                }
            }
            catch (Exception)
            {
                GC.Collect();
                throw;
            }
        }

        /// <summary>
        /// Returns true only when the SEAL_LIBRARY DLL is reported as not 64-bit. A null answer,
        /// missing SignatureSettings or any other exception returns false, which sends SignXml to
        /// the NXmlSign path.
        /// </summary>
        private bool CanRunOnLocal()
        {
            try
            {
                if (SignatureSettings == null)
                {
                    throw new Exception(string.Format("{0} Registry degeri bulunamadi", _registryKey));
                }

                bool? is64Bit = EFaturaContracts.Helpers.UnmanagedDllIs64Bit(SignatureSettings.SEAL_LIBRARY);

                return is64Bit == null ? false : !is64Bit.Value;

            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// Passes the XSD path together with the facade's _sealUsage and Test flags to the
        /// validator.
        /// </summary>
        public void ValidateXml(string xml, string xsdPath)
        {
            XMLValidator xmlValidator = new XMLValidator();
            xmlValidator.Validate(xml, xsdPath, _sealUsage, Test);

            GC.Collect();
        }

        public X509Certificate2 FindCertificateBySerialNumber(string serialNumber)
        {
            return XMLSign.OpenStoreAndGetCertificate(serialNumber);
        }

        /// <summary>
        /// Reads the source file as UTF-8, applies ConvertToTurkish to the text, and zips that text
        /// into zipFilePath.
        /// </summary>
        public void ZipFile(string sourceFilePath, string zipFilePath)
        {
            using (StreamReader sr = new StreamReader(sourceFilePath, Encoding.UTF8))
            {
                string xml = sr.ReadToEnd().ConvertToTurkish();

                ZipOperations.ZipContent(xml, zipFilePath);
            }
        }

        public string SaveEnvelopeZip(int envelopeInckeyno, string zipFilePath)
        {
            return EnvelopeHelper.Instance.SaveEnvelopeZip(envelopeInckeyno, zipFilePath);
        }

        public string SaveInvoiceZip(int invoiceInckeyno, string zipFilePath)
        {
            return EnvelopeHelper.Instance.SaveInvoiceZip(invoiceInckeyno, zipFilePath);
        }

        /// <summary>
        /// The RegistryKey check applies only when _fromWindows is set. _sealUsage picks
        /// SendDocument; otherwise SendInvoice is called with the alias. The finally block logs the
        /// client out even when sending throws.
        /// </summary>
        public global::EFatura.EFaturaWebService.documentReturnType SendDocument(string fileName, string alias = "")
        {
            if (string.IsNullOrEmpty(RegistryKey) && _fromWindows)
            {
                throw new Exception("Registry Key Not Found");
            }

            EFaturaServiceBase client = GetService();

            global::EFatura.EFaturaWebService.documentReturnType d;

            try
            {
                if (_sealUsage)
                {
                    d = client.SendDocument(fileName);
                }
                else
                {
                    d = client.SendInvoice(fileName, alias);
                }
            }
            finally
            {
                client.Logout();
            }

            GC.Collect();

            return d;
        }

        /// <summary>
        /// Same pattern as SendDocument. With _sealUsage set it sends an envelope with the receipt
        /// flag; otherwise it calls SendDespatch, which always receives _sealUsage as false on that
        /// path.
        /// </summary>
        public global::EFatura.EFaturaWebService.documentReturnType SendDespatchAdvice(string fileName, bool receipt, string alias = "")
        {
            if (string.IsNullOrEmpty(RegistryKey) && _fromWindows)
            {
                throw new Exception("Registry Key Not Found");
            }

            global::EFatura.Base.EFaturaServiceBase svc = GetService();
            global::EFatura.EFaturaWebService.documentReturnType d;

            try
            {
                if (_sealUsage)
                {
                    d = svc.SendDespatchEnvelope(fileName, receipt);
                }
                else
                {
                    d = svc.SendDespatch(fileName, alias, _sealUsage, receipt);
                }
            }
            finally
            {
                svc.Logout();
            }

            GC.Collect();

            return d;
        }

        /// <summary>
        /// Builds an EFaturaService directly from the Test flag instead of using GetService, and
        /// makes no Logout call.
        /// </summary>
        public global::EFatura.EFaturaWebService.documentReturnType SendDocumentWithInvalidHash(string fileName)
        {
            if (string.IsNullOrEmpty(RegistryKey) && _fromWindows)
            {
                throw new Exception("Registry Key Not Found");
            }

            global::EFatura.Utility.EFaturaService client = new global::EFatura.Utility.EFaturaService(Test);

            return client.SendDocumentWithInvalidHash(fileName);
        }

        /// <summary>
        /// Logout here is not in a finally block, so it runs only after GetApplicationResponse
        /// returns normally.
        /// </summary>
        public global::EFatura.EFaturaWebService.getAppRespResponseType GetApplicationResponse(string instanceIdentifier)
        {
            if (string.IsNullOrEmpty(RegistryKey) && _fromWindows)
            {
                throw new Exception("Registry Key Not Found");
            }

            global::EFatura.Base.EFaturaServiceBase client = GetService();
            global::EFatura.EFaturaWebService.getAppRespResponseType resp = client.GetApplicationResponse(instanceIdentifier);

            client.Logout();

            return resp;
        }

        /// <summary>
        /// Calls StartDownloadReceivedEnvelopes for this inckeyno before the client is created; the
        /// service reports its results through the two ref strings.
        /// </summary>
        public void GetApplicationResponseEnvelope(string instanceIdentifier, int inckeyno, bool downloadEnvelopes, ref string responseCode, ref string responseDesc)
        {
            if (string.IsNullOrEmpty(RegistryKey) && _fromWindows)
            {
                throw new Exception("Registry Key Not Found");
            }

            StartDownloadReceivedEnvelopes(inckeyno);

            global::EFatura.Base.EFaturaServiceBase client = GetService();

            client.GetApplicationResponseEnvelope(instanceIdentifier, inckeyno, downloadEnvelopes, ref responseCode, ref responseDesc);

            client.Logout();
        }

        public void GetDownloadEnvelopes(int BelgeTip)
        {
            if (string.IsNullOrEmpty(RegistryKey) && _fromWindows)
            {
                throw new Exception("Registry Key Not Found");
            }

            // -1 is passed here, where the single-document methods pass their inckeyno.
            StartDownloadReceivedEnvelopes(-1);

            global::EFatura.Base.EFaturaServiceBase client = GetService();

            client.GetDownloadDocuments(BelgeTip);

            client.Logout();
        }

        /// <summary>
        /// Queues one request for GetApplicationResponseByList with downloadEnvelopes false. A null
        /// responseDesc is stored as an empty string.
        /// </summary>
        public void AddEnvelopeParams(string instanceIdentifier, int inckeyno, string responseDesc)
        {
            EnvelopeParams ep = new EnvelopeParams();
            ep.downloadEnvelopes = false;
            ep.Inckeyno = inckeyno;
            ep.InstanceIdentifier = instanceIdentifier;
            ep.responseDesc = responseDesc == null ? string.Empty : responseDesc;

            envelopeParams.Add(ep);
        }

        /// <summary>
        /// belgeTip 1 asks for despatch responses and 0 for invoice responses; any other value
        /// calls neither, but the queued list is still cleared. With onlyResponse true, the
        /// envelope download start is skipped.
        /// </summary>
        public void GetApplicationResponseByList(int belgeTip, bool downloadEnvelopesDevir, bool onlyResponse)
        {
            if (string.IsNullOrEmpty(RegistryKey) && _fromWindows)
            {
                throw new Exception("Registry Key Not Found");
            }

            if (!onlyResponse) StartDownloadReceivedEnvelopes(-1);

            global::EFatura.Base.EFaturaServiceBase client = GetService();

            if (belgeTip == 1)
            {
                client.GetApplicationResponseDespatchByList(envelopeParams, downloadEnvelopesDevir, onlyResponse);
            }

            if (belgeTip == 0)
            {
                client.GetApplicationResponseInvoiceByList(envelopeParams, downloadEnvelopesDevir, onlyResponse);
            }

            client.Logout();

            // Clearing after Logout means each queued entry is used by one pass; if a service call
            // throws, this line is not reached and the entries stay queued.
            envelopeParams.Clear();
        }

        public void GetApplicationResponseDespatch(string instanceIdentifier, int inckeyno, bool downloadEnvelopes, ref string responseCode, ref string responseDesc)
        {
            if (string.IsNullOrEmpty(RegistryKey) && _fromWindows)
            {
                throw new Exception("Registry Key Not Found");
            }

            StartDownloadReceivedEnvelopes(inckeyno);

            global::EFatura.Base.EFaturaServiceBase client = GetService();

            client.GetApplicationResponseDespatch(instanceIdentifier, inckeyno, downloadEnvelopes, ref responseCode, ref responseDesc);

            client.Logout();
        }

        /// <summary>
        /// If the TUIK folder next to the application's parent folder exists, it first tries
        /// TransformXslBySaxon and decodes a non-null result with the default code page, removing
        /// "%0A". Otherwise, or when that returns null, it saves the XML to a temp file and runs
        /// the console's render command. That command's single output line is Base64 of UTF-8 HTML.
        /// </summary>
        public string Render(string xml, string xsltPath)
        {
            string appPath = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            string tuikPath = ConsoleUtility.GetNetworkLocation(Path.Combine(Path.Combine(Directory.GetParent(appPath).ToString(), "Temelset", "TUIK")));

            if (Directory.Exists(tuikPath))
            {
                byte[] result = TransformXslBySaxon(xml, xsltPath);

                if (result != null)
                {
                    return Encoding.Default.GetString(result).Replace("%0A", "");
                }
            }

            string filePath = EnvelopeHelper.Instance.GetTempFileName();

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            doc.Save(filePath);

            // Builds arguments such as render "C:\t\a.xml" "C:\x\inv.xslt"; quotes are stripped
            // from the XSLT path so they cannot break the argument quoting, and a null path
            // becomes an empty quoted argument.
            string result2 = RunConsole(string.Format("{0} \"{1}\" \"{2}\"", "render", filePath, (xsltPath ?? string.Empty).Replace("\"", string.Empty)));

            string rendered = Encoding.UTF8.GetString(Convert.FromBase64String(result2));

            // The temp file is registered and then DeleteTempFiles is called at once, since the
            // rendered text is already in memory.
            EDocFileHelper.Instance.AddTempFile(filePath);

            DeleteTempFiles();

            return rendered;
        }

        /// <summary>
        /// When the HTML declares charset windows-1254, the declaration becomes UTF-8 and the text
        /// round-trips through UTF-8 unchanged. Otherwise it is encoded with the system default
        /// code page and then read back as UTF-8 before NReco's converter builds the PDF.
        /// </summary>
        public string CreatePDFFile(string htmlCode)
        {
            int stringIndex = htmlCode.IndexOf("charset=windows-1254");

            if (stringIndex != -1)
            {
                htmlCode = htmlCode.Replace("charset=windows-1254", "charset=UTF-8");
            }

            HtmlToPdfConverter htmlToPdfConvert = new HtmlToPdfConverter();

            var arr = stringIndex != -1 ? Encoding.UTF8.GetBytes(htmlCode) : Encoding.Default.GetBytes(htmlCode);

            string reloadHtml = Encoding.UTF8.GetString(arr);

            var pdfBytes = htmlToPdfConvert.GeneratePdf(reloadHtml);

            // The PDF goes to the temp folder under a new GUID name, and the path is returned to
            // the caller, who owns the file.
            string file = Path.Combine(new[] { Path.GetTempPath() + Guid.NewGuid().ToString() + ".pdf" });

            File.WriteAllBytes(file, pdfBytes);

            return file;
        }

        /// <summary>
        /// Looks for EFaturaConsole.exe in a sibling folder of the application's parent:
        /// EFaturaConsole when a debugger is attached, otherwise Temelset. It falls back to the
        /// application folder. The exe's FileVersion must equal this assembly's exactly, and its
        /// standard output must hold exactly one non-empty line.
        /// </summary>
        private string RunConsole(string args)
        {
            string efaturaVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
            string appPath = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            string nPath = Debugger.IsAttached ? Path.Combine(Directory.GetParent(appPath).ToString(), "EFaturaConsole") : Path.Combine(Directory.GetParent(appPath).ToString(), "Temelset");
            string path = Path.Combine(nPath, "EFaturaConsole.exe");

            if (!File.Exists(path))
            {
                path = Path.Combine(appPath, "EFaturaConsole.exe");
            }

            if (!File.Exists(path))
            {
                throw new Exception("EFaturaConsole.exe bulunamadi");
            }

            string consoleVersion = FileVersionInfo.GetVersionInfo(path).FileVersion;

            if (!efaturaVersion.Equals(consoleVersion))
            {
                throw new Exception("EFaturaConsole.exe ve EFatura.dll versiyonlari uyusmamaktadir. Lutfen setten guncelleyiniz");
            }

            var psi = new ProcessStartInfo(path, args)
            {
                ErrorDialog = false,
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                CreateNoWindow = true,
                Verb = "runas"
            };

            string output;
            using (var proc = Process.Start(psi))
            {
                // Standard error is drained asynchronously while standard output is read to the
                // end, so output on stderr cannot fill its pipe and stall the child before stdout
                // closes.
                proc.BeginErrorReadLine();
                output = proc.StandardOutput.ReadToEnd();
                proc.Close();
            }

            if (string.IsNullOrEmpty(output))
            {
                throw new Exception(string.Format("Could not execute {0} with args {1} line 1", path, args));
            }

            // Splitting on both CR and LF and dropping empty entries turns "abc\r\n" into one
            // line, while "a\r\nb" gives two and throws.
            var lines = output.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            if (lines.Length != 1)
            {
                throw new Exception(string.Format("Could not execute {0} with args {1} line 2", path, args));
            }

            return lines[0];
        }


        /// <summary>
        /// Parses the despatch file and checks for an existing envelope with the same UUID, branch
        /// and IoType, throwing ExistingEnvelopeIdException if one exists. It then inserts one
        /// envelope, one response row and one document row in a single InsertEnvelope call and
        /// rebuilds the detail records from the new document's INCKEYNO. The finally block clears
        /// the request on success and on failure.
        /// </summary>
        public void AddOfflineDespatchDocument(string filePath, int sube, string connectionString)
        {
            InsertDespatchRequest request = EnvelopeHelper.Instance.GetInsertDespatchRequest(File.ReadAllBytes(filePath));

            try
            {
                DbConnectionStringBuilder connectionBuilder = new DbConnectionStringBuilder();
                connectionBuilder.ConnectionString = connectionString;
                List<TBLEFATYANIT> yanits = new List<TBLEFATYANIT>();
                List<TBLEFATURA> faturas = new List<TBLEFATURA>();

                // A connection string with an "initial catalog" key selects SqlClient with an
                // empty user value. Any other string selects the Oracle client and requires a
                // "user id" key, which is passed as the second argument. DbConnectionStringBuilder
                // matches these keys without regard to case.
                BaseRepository.Configure(connectionString, connectionBuilder.ContainsKey("initial catalog") ? string.Empty :
                    connectionBuilder["user id"].ToString(), connectionBuilder.ContainsKey("initial catalog") ? ProviderType.SystemDataSqlClient : ProviderType.SystemDataOracleClient);

                // One log object is inserted three times (received, processing, processed), with
                // its text and time updated before each insert.
                TBLEFATURALOG log = new TBLEFATURALOG() { INFOLOG = string.Format("{0} dosyası alindi.", filePath), TARIH = DateTime.Now };
                EFaturaRepository.InsertLog(log);

                request.StateCode = StateCodeType.stEnvelopeHandledSuccessfully;
                request.IoType = 2;
                log.INFOLOG = string.Format("{0} dosyası işleniyor.", filePath);
                log.TARIH = DateTime.Now;
                EFaturaRepository.InsertLog(log);

                // Despatches always get profile 4, and both the envelope and the document carry
                // FTIRSIP "4".
                byte profileId = 4;

                TBLEFATZARF returnEnvelope = EFaturaRepository.GetEnvelopeWithBranch(request.Despatch.UUID.Value, (byte)sube, request.IoType);

                if (returnEnvelope != null)
                {
                    throw new ExistingEnvelopeIdException();
                }

                // The envelope id is the despatch UUID, which the duplicate check above also uses;
                // status 1200 and types 2 are fixed for these imports.
                var newEnvelope = new TBLEFATZARF()
                {
                    ZARFID = request.Despatch.UUID.Value,
                    SUBE_KODU = (short)sube,
                    TARIH = request.Despatch.IssueDate.Value,
                    ZARFTIP = 2,
                    TIP = 2,
                    DURUM = 1200,
                    XMLVERI = request.XmlString,
                    KAYITTARIHI = DateTime.Now,
                    XSLTVERI = request.XsltBytes,
                    PROFILEID = profileId,
                    FTIRSIP = "4"
                };

                // The response row reuses the despatch UUID as both its own id and its referenced
                // envelope id, and stores a single space as its XML.
                var newYanit1 = new TBLEFATYANIT()
                {
                    YANITID = request.Despatch.UUID.Value,
                    TARIH = request.Despatch.IssueDate.Value,
                    XMLVERI = " ",
                    DURUM = 1,
                    ZARFID = newEnvelope.ZARFID,
                    REFZARFID = request.Despatch.UUID.Value,
                    YEDEK1 = "K"
                };

                yanits.Add(newYanit1);

                string senderName = string.Empty;
                string senderVkn = string.Empty;

                // The sender number is the first PartyIdentification whose schemeID is VKN or
                // TCKN, ignoring case; with no match it stays empty.
                if (request.Despatch.DespatchSupplierParty != null && request.Despatch.DespatchSupplierParty.Party != null && request.Despatch.DespatchSupplierParty.Party.PartyIdentification != null && request.Despatch.DespatchSupplierParty.Party.PartyIdentification.Any())
                {
                    var ids = request.Despatch.DespatchSupplierParty.Party.PartyIdentification.Where(t => t.ID.schemeID.Equals("VKN", StringComparison.InvariantCultureIgnoreCase) || t.ID.schemeID.Equals("TCKN", StringComparison.InvariantCultureIgnoreCase));

                    senderVkn = ids.Any() ? ids.First().ID.Value : string.Empty;
                }

                if (request.Despatch.DespatchSupplierParty != null && request.Despatch.DespatchSupplierParty.Party != null && request.Despatch.DespatchSupplierParty.Party.PartyName != null)
                {
                    senderName = request.Despatch.DespatchSupplierParty.Party.PartyName.Name.Value;
                }

                var newDocument = new TBLEFATURA()
                {
                    SUBE_KODU = newEnvelope.SUBE_KODU,
                    GIB_FATIRS_NO = request.Despatch.ID.Value,
                    FTIRSIP = "4",
                    TARIH = request.Despatch.IssueDate.Value,
                    XMLVERI = " ",
                    DURUM = 1,
                    ZARFID = newEnvelope.ZARFID,
                    UUID = request.Despatch.UUID.Value,
                    SENDERNAME = senderName,
                    SENDERVNO = senderVkn
                };

                faturas.Add(newDocument);

                EFaturaRepository.InsertEnvelope(newEnvelope, yanits, faturas);

                // newDocument.INCKEYNO is read only after InsertEnvelope, and the detail rebuild
                // uses the same profile value stored on the envelope.
                EnvelopeHelper.Instance.ReCreateMasAndKalemFromDespatch(newDocument.INCKEYNO, profileId);

                log.INFOLOG = string.Format("{0} dosyası islendi.", filePath);
                log.TARIH = DateTime.Now;
                EFaturaRepository.InsertLog(log);
            }
            finally
            {
                request.Clear();
            }
        }
        /// <summary>
        /// Same import flow as AddOfflineDespatchDocument, but for invoices: the profile comes from
        /// ProfileID, the document's FTIRSIP is "2", the envelope sets no FTIRSIP, and details are
        /// rebuilt with ReCreateMasAndKalemFromInvoice.
        /// </summary>
        public void AddOfflineDocument(string filePath, int sube, string connectionString)
        {
            InsertInvoiceRequest request = EnvelopeHelper.Instance.GetInsertInvoiceRequest(File.ReadAllBytes(filePath));

            try
            {
                DbConnectionStringBuilder connectionBuilder = new DbConnectionStringBuilder();
                connectionBuilder.ConnectionString = connectionString;
                List<TBLEFATYANIT> yanits = new List<TBLEFATYANIT>();
                List<TBLEFATURA> faturas = new List<TBLEFATURA>();

                BaseRepository.Configure(connectionString, connectionBuilder.ContainsKey("initial catalog") ? string.Empty :
                    connectionBuilder["user id"].ToString(), connectionBuilder.ContainsKey("initial catalog") ? ProviderType.SystemDataSqlClient : ProviderType.SystemDataOracleClient);

                TBLEFATURALOG log = new TBLEFATURALOG() { INFOLOG = string.Format("{0} dosyası alindi.", filePath), TARIH = DateTime.Now };
                EFaturaRepository.InsertLog(log);

                request.StateCode = StateCodeType.stEnvelopeHandledSuccessfully;
                request.IoType = 2;
                log.INFOLOG = string.Format("{0} dosyası işleniyor.", filePath);
                log.TARIH = DateTime.Now;
                EFaturaRepository.InsertLog(log);

                byte profileId = 0;

                // Profiles map as TICARIFATURA to 1, TEMELFATURA to 0 and anything else to 3,
                // ignoring case. For example, "ticarifatura" gives 1 and "EARSIVFATURA" gives 3.
                if (request.Invoice.ProfileID.Value.Equals("TICARIFATURA", StringComparison.InvariantCultureIgnoreCase))
                {
                    profileId = 1;
                }
                else if (request.Invoice.ProfileID.Value.Equals("TEMELFATURA", StringComparison.InvariantCultureIgnoreCase))
                {
                    profileId = 0;
                }
                else
                {
                    profileId = 3;
                }

                // Duplicate check on invoice UUID, branch and IoType 2; a match stops the import
                // before any rows are written, though the two earlier log entries remain.
                TBLEFATZARF returnEnvelope = EFaturaRepository.GetEnvelopeWithBranch(request.Invoice.UUID.Value, (byte)sube, request.IoType);

                if (returnEnvelope != null)
                {
                    throw new ExistingEnvelopeIdException();
                }

                var newEnvelope = new TBLEFATZARF()
                {
                    ZARFID = request.Invoice.UUID.Value,
                    SUBE_KODU = (short)sube,
                    TARIH = request.Invoice.IssueDate.Value,
                    ZARFTIP = 2,
                    TIP = 2,
                    DURUM = 1200,
                    XMLVERI = request.XmlString,
                    KAYITTARIHI = DateTime.Now,
                    XSLTVERI = request.XsltBytes,
                    PROFILEID = profileId
                };

                var newYanit1 = new TBLEFATYANIT()
                {
                    YANITID = request.Invoice.UUID.Value,
                    TARIH = request.Invoice.IssueDate.Value,
                    XMLVERI = " ",
                    DURUM = 1,
                    ZARFID = newEnvelope.ZARFID,
                    REFZARFID = request.Invoice.UUID.Value,
                    YEDEK1 = "K"
                };

                yanits.Add(newYanit1);

                string senderName = string.Empty;
                string senderVkn = string.Empty;

                // The sender is chosen from AccountingSupplierParty by the same VKN or TCKN rule
                // as for despatches.
                if (request.Invoice.AccountingSupplierParty != null && request.Invoice.AccountingSupplierParty.Party != null && request.Invoice.AccountingSupplierParty.Party.PartyIdentification != null && request.Invoice.AccountingSupplierParty.Party.PartyIdentification.Any())
                {
                    var ids = request.Invoice.AccountingSupplierParty.Party.PartyIdentification.Where(t => t.ID.schemeID.Equals("VKN", StringComparison.InvariantCultureIgnoreCase) || t.ID.schemeID.Equals("TCKN", StringComparison.InvariantCultureIgnoreCase));

                    senderVkn = ids.Any() ? ids.First().ID.Value : string.Empty;
                }

                if (request.Invoice.AccountingSupplierParty != null && request.Invoice.AccountingSupplierParty.Party != null && request.Invoice.AccountingSupplierParty.Party.PartyName != null)
                {
                    senderName = request.Invoice.AccountingSupplierParty.Party.PartyName.Name.Value;
                }

                var newDocument = new TBLEFATURA()
                {
                    SUBE_KODU = newEnvelope.SUBE_KODU,
                    GIB_FATIRS_NO = request.Invoice.ID.Value,
                    FTIRSIP = "2",
                    TARIH = request.Invoice.IssueDate.Value,
                    XMLVERI = " ",
                    DURUM = 1,
                    ZARFID = newEnvelope.ZARFID,
                    UUID = request.Invoice.UUID.Value,
                    SENDERNAME = senderName,
                    SENDERVNO = senderVkn
                };

                faturas.Add(newDocument);

                // The envelope, its response row and the invoice row are passed together to
                // InsertEnvelope.
                EFaturaRepository.InsertEnvelope(newEnvelope, yanits, faturas);

                EnvelopeHelper.Instance.ReCreateMasAndKalemFromInvoice(newDocument.INCKEYNO, profileId);

                log.INFOLOG = string.Format("{0} dosyası islendi.", filePath);
                log.TARIH = DateTime.Now;
                EFaturaRepository.InsertLog(log);
            }
            finally
            {
                // Clearing the request in finally releases its parsed content whether the import
                // succeeded, found a duplicate or failed.
                request.Clear();
            }
        }
    }
}
