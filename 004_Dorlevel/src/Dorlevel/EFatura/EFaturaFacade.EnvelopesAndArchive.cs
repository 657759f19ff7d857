/*
 * Imports and stores incoming electronic documents and envelopes, builds and sends custom
 * application responses, pulls XSLT and other embedded attachments out of document XML, and pushes
 * e-archive and e-mustahsil records to remote services before saving their reply ids and statuses.
 * Several methods write XML into the system temp folder, register the paths with EDocFileHelper,
 * zip them with ZipFile, and pass the zip to an envelope or send step. Remote work mostly follows
 * one shape: get a service, make one call, then Logout. Many entry points first refuse to run when
 * RegistryKey is empty while _fromWindows is set. The attachment methods share one approach: load
 * the XML, select every cbc:EmbeddedDocumentBinaryObject node, and filter on its filename
 * attribute.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using EFaturaContracts;
using EFaturaMigrater;
using EFatura.EFaturaWebService;
using EFatura.Utility;
using Microsoft.Win32;
using Dorlevel.EFatura.Common;
using Dorlevel.EFatura.DataObjects;
using Dorlevel.EFatura.DataObjects.Repository;
using Dorlevel.EFatura.DataObjects.Utility;
using Dorlevel.EFatura.Envelope;
using Dorlevel.EFatura.Service;
using Dorlevel.EFatura.Utility;

namespace Dorlevel.EFatura
{
    public partial class EFaturaFacade
    {
        /// <summary>
        /// Imports one e-archive invoice file into the archive table. It returns true only after
        /// the row is saved. It returns false when the profile is not EARSIVFATURA, when the
        /// profile cannot be read, or when the UUID is already stored. The stored row keeps both
        /// the zipped bytes and the raw XML text.
        /// </summary>
        public bool AddEArchiveDocument(string filePath, int sube, string connectionString)
        {
            var binaryDocument = new global::EFatura.Utility.InsertInvoiceRequest();
            // Reading the file and converting it happen before the try, so an exception here never
            // reaches the finally block that calls Clear.
            binaryDocument.XmlString = Conversions.XmlByteArrayToString(File.ReadAllBytes(filePath));
            try
            {
                var builder = new System.Data.Common.DbConnectionStringBuilder { ConnectionString = connectionString };
                List<TBLEARSIV> invoicesToAdd = new List<TBLEARSIV>();

                // The presence of an "initial catalog" key picks the provider. For example, "Data
                // Source=s;Initial Catalog=db" selects SqlClient with an empty user. A string with
                // only "Data Source=orcl;User Id=ABC" selects the Oracle client and passes "ABC".
                BaseRepository.Configure(connectionString, builder.ContainsKey("initial catalog") ? string.Empty : builder["user id"].ToString(), builder.ContainsKey("initial catalog") ? ProviderType.SystemDataSqlClient : ProviderType.SystemDataOracleClient);
                // One log object is reused for the start, skip and end messages; only its text and
                // time change between inserts.
                var logMessage = new TBLEFATURALOG();
                logMessage.INFOLOG = string.Format("{0} dosyası veritabanına kayıt işlemi başladı.", filePath);
                logMessage.TARIH = DateTime.Now;
                EFaturaRepository.InsertLog(logMessage);
                try
                {
                    if (!binaryDocument.Invoice.ProfileID.Value.Equals("EARSIVFATURA", StringComparison.InvariantCultureIgnoreCase))
                    {
                        logMessage.INFOLOG = string.Format("{0} dosyası e-Arşiv belgesi olmadığı için kayıt yapılmadı.", filePath);
                        logMessage.TARIH = DateTime.Now;
                        EFaturaRepository.InsertLog(logMessage);
                        return false;
                    }
                }
                catch (Exception) // biri quotationın xml i hariç binaryInvoice.Invoice.ProfileID.Value İnvalidOperationException fırlattığı için
                {
                    // This path returns false without writing a log entry, unlike the
                    // non-e-archive case above it.
                    return false;
                }
                var repository = new EArsivRepository();
                // The duplicate check uses the UUID together with FTIRSIP "2", the same code
                // written into the new row below. Importing the same file a second time therefore
                // returns false.
                if (repository.CheckDuplicateEArchive(binaryDocument.Invoice.UUID.Value, "2"))
                {
                    return false;
                }
                // The temp zip is named after the invoice UUID and is registered with
                // EDocFileHelper before ZipFile writes it. Its bytes are read back into XMLBYTES.
                string tempFileName = Path.Combine(Path.GetTempPath(), binaryDocument.Invoice.UUID.Value + ".zip");
                EDocFileHelper.Instance.AddTempFile(tempFileName);
                ZipFile(filePath, tempFileName);
                // TIP, DURUM and RESPONSECODE are fixed here for every imported row, and no
                // registering user is recorded.
                var inv = new TBLEARSIV()
                {
                    SUBE_KODU = (short)sube,
                    GIB_FATIRS_NO = binaryDocument.Invoice.ID.Value,
                    FTIRSIP = "2",
                    TIP = 0,
                    TARIH = binaryDocument.Invoice.IssueDate.Value,
                    XMLBYTES = File.ReadAllBytes(tempFileName),
                    XMLVERI = binaryDocument.XmlString,
                    DURUM = 2,
                    UUID = binaryDocument.Invoice.UUID.Value,
                    KAYITYAPANKUL = null,
                    RESPONSECODE = 555
                };
                // CARI_KODU is set only when the supplier party carries identifications; otherwise
                // it stays at its default.
                if (binaryDocument.Invoice.AccountingSupplierParty != null && binaryDocument.Invoice.AccountingSupplierParty.Party != null && binaryDocument.Invoice.AccountingSupplierParty.Party.PartyIdentification != null && binaryDocument.Invoice.AccountingSupplierParty.Party.PartyIdentification.Any())
                {
                    // Only VKN or TCKN schemes count, compared without regard to case. For
                    // example, the list [MERSISNO 0123, VKN 1234567890] gives "1234567890". A list
                    // with neither scheme gives an empty string.
                    var identifications = binaryDocument.Invoice.AccountingSupplierParty.Party.PartyIdentification.Where(t => t.ID.schemeID.Equals("VKN", StringComparison.InvariantCultureIgnoreCase) || t.ID.schemeID.Equals("TCKN", StringComparison.InvariantCultureIgnoreCase));
                    inv.CARI_KODU = identifications.Any() ? identifications.First().ID.Value : string.Empty;

                }
                invoicesToAdd.Add(inv);


                repository.Save(inv);
                logMessage.INFOLOG = string.Format("{0} dosyası veritabanına kayıt işlemi bitti.", filePath);
                logMessage.TARIH = DateTime.Now;
                EFaturaRepository.InsertLog(logMessage);
                return true;
            }
            finally
            {
                // This runs on every exit from the inner block, including the false returns and
                // exceptions thrown after the try starts.
                binaryDocument.Clear();
            }
        }

        /// <summary>
        /// Registers a zipped envelope file under a branch. It hashes the file with MD5, wraps the
        /// bytes as an application/zip document, and routes the document by module. GibOnline
        /// builds an insert-envelope request and calls ProcessDocument. Other modules call
        /// ProcessDocumentWithoutResponse with a success state code and a final argument of 2. Any
        /// non-empty message from either path is rethrown as an exception.
        /// </summary>
        public void AddEnvelope(string filePath, int branch, string connectionString)
        {
            #region Hash Hesaplama
            string hash = MD5Hash.GetMD5Hash(filePath);
            #endregion

            var document = new global::EFatura.EFaturaWebService.documentType();
            document.binaryData = new global::EFatura.EFaturaWebService.base64Binary();
            document.binaryData.Value = File.ReadAllBytes(filePath);
            document.binaryData.contentType = "application/zip";
            document.fileName = Path.GetFileName(filePath);
            document.hash = hash;

            // Processing goes through EnvelopeHelper; the service obtained here is used only for
            // the Logout call afterwards.
            var service = GetService();

            #region Alınan Belgeyi Kaydet
            string responseMessage;
            if (_efModel.EFModule == EFaturaContracts.Enums.EFModule.GibOnline)
            {
                var insertEnvelopeRequest = EnvelopeHelper.Instance.GetInsertEnvelopeRequest(document.binaryData.Value);
                responseMessage = EnvelopeHelper.Instance.ProcessDocument(insertEnvelopeRequest, document.fileName, (short)branch, "");
            }
            else
            {
                responseMessage = EnvelopeHelper.Instance.ProcessDocumentWithoutResponse(document, (short)branch, "", DateTime.MinValue, global::EFatura.Enums.StateCodeType.stEnvelopeHandledSuccessfully, 2);
            }
            #endregion
            // Logout runs before the message check, so the session is closed even when processing
            // returns an error text. It is not closed when processing itself throws.
            service.Logout();

            if (!string.IsNullOrEmpty(responseMessage))
                throw new Exception(responseMessage);
        }

        /// <summary>
        /// Does the same as the non-GibOnline path of AddEnvelope, but opens no service session and
        /// passes 1 as the final argument instead of 2. It returns the envelope id read from a
        /// request built from the same bytes.
        /// </summary>
        public string AddSelfEnvelope(string filePath, int branch)
        {
            #region Hash Hesaplama
            string hash = MD5Hash.GetMD5Hash(filePath);
            #endregion

            var document = new global::EFatura.EFaturaWebService.documentType();
            document.binaryData = new global::EFatura.EFaturaWebService.base64Binary();
            document.binaryData.Value = File.ReadAllBytes(filePath);
            document.binaryData.contentType = "application/zip";
            document.fileName = Path.GetFileName(filePath);
            document.hash = hash;

            #region Alınan Belgeyi Kaydet
            string responseMessage;
            // The request is built only so that its EnvelopeId can be returned; processing below
            // uses the document object.
            var insertEnvelopeRequest = EnvelopeHelper.Instance.GetInsertEnvelopeRequest(document.binaryData.Value);
            responseMessage = EnvelopeHelper.Instance.ProcessDocumentWithoutResponse(document, (short)branch, "", DateTime.MinValue, global::EFatura.Enums.StateCodeType.stEnvelopeHandledSuccessfully, 1);
            #endregion

            if (!string.IsNullOrEmpty(responseMessage))
                throw new Exception(responseMessage);

            return insertEnvelopeRequest.EnvelopeId;
        }

        /// <summary>
        /// Wraps a single invoice file into a new envelope with the given id and stores it through
        /// AddEnvelope. The envelope XML is written to %TEMP%\&lt;InstanceIdentifier&gt;.xml and
        /// zipped to the matching .zip, using BaseRepository's current connection string.
        /// </summary>
        public void AddInvoiceToOnline(string filePath, int branch, string envelopeId)
        {
            #region Registry Kontrol
            if (string.IsNullOrEmpty(RegistryKey) && _fromWindows)
            {
                throw new Exception("Registry Key Not Found");
            }
            #endregion

            byte[] b = File.ReadAllBytes(filePath);
            var requ = EnvelopeHelper.Instance.GetInsertInvoiceRequest(b);

            // A null result means no envelope could be built from this invoice, so the method
            // stops before any temp file is created.
            var envelop = requ.CreateEnvelopeFromInvoice(envelopeId);

            if (envelop == null)
                throw new Exception("Eklenen invoice dosyasindan zarf olusturulamadi");


            // Both temp paths share the envelope's instance identifier. For example, identifier
            // "ABC" gives ABC.xml and ABC.zip in the temp folder, so a second call with the same
            // identifier overwrites them.
            string zarfpath = Path.Combine(Path.GetTempPath(), envelop.StandardBusinessDocumentHeader.DocumentIdentification.InstanceIdentifier + ".xml");
            string zippath = Path.Combine(Path.GetTempPath(), envelop.StandardBusinessDocumentHeader.DocumentIdentification.InstanceIdentifier + ".zip");

            #region Temp olarak oluşturulan dosyaları düşür
            var helper1 = EDocFileHelper.Instance;
            helper1.AddTempFile(zarfpath);
            helper1.AddTempFile(zippath);
            #endregion

            // UTF8Encoding(false) writes no byte-order mark. The using block closes the file
            // before ZipFile reads it.
            using (XmlTextWriter writer = new XmlTextWriter(zarfpath, new UTF8Encoding(false)))
            {
                // Loading the serialized text into an XmlDocument with PreserveWhitespace keeps
                // the serializer's whitespace when the document is saved.
                XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
                doc.LoadXml(Serialization.SerializeObject(envelop));
                doc.Save(writer);

            }

            ZipFile(zarfpath, zippath);

            #region Gelen Belgenin Kaydedilmesi
            AddEnvelope(zippath, branch, BaseRepository.ConnectionString);
            #endregion

        }

        /// <summary>
        /// Builds a custom application response to a referenced envelope, writes it as XML, zips it
        /// and sends it with SendDocument. The send attempt and the result message are both logged,
        /// and the message is returned to the caller.
        /// </summary>
        public string CreateAndSendCustomApplicationResponse(string senderIdentifier, string receiverIdentifier,
            string receiverAlias, string referenceEnvolopeId, int stateCode)
        {
            #region Registry Kontrol
            if (string.IsNullOrEmpty(RegistryKey) && _fromWindows)
            {
                throw new Exception("Registry Key Not Found");
            }
            #endregion

            // Enum.Parse of a numeric string accepts any integer, even one that is not a named
            // member. So stateCode 999 yields a StateCodeType holding 999 rather than an
            // exception.
            global::EFatura.Enums.StateCodeType sct = (global::EFatura.Enums.StateCodeType)Enum.Parse(typeof(global::EFatura.Enums.StateCodeType), stateCode.ToString());
            var env = EnvelopeHelper.Instance.CreateCustomResponse(senderIdentifier, receiverIdentifier, receiverAlias,
                referenceEnvolopeId, sct);
            string zarfpath = Path.Combine(Path.GetTempPath(),
                env.StandardBusinessDocumentHeader.DocumentIdentification.InstanceIdentifier + ".xml");
            string zippath = Path.Combine(Path.GetTempPath(),
                env.StandardBusinessDocumentHeader.DocumentIdentification.InstanceIdentifier + ".zip");

            #region Temp olarak oluşturulan dosyaları düşür
            var helper = EDocFileHelper.Instance;
            helper.AddTempFile(zarfpath);
            helper.AddTempFile(zippath);
            #endregion

            string serializedEnv = Serialization.SerializeObject(env);

            using (XmlTextWriter writer = new XmlTextWriter(zarfpath, new UTF8Encoding(false)))
            {
                XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
                doc.LoadXml(serializedEnv);
                doc.Save(writer);
            }

            ZipFile(zarfpath, zippath);

            // The log line is written before sending, so a send that throws still leaves a record
            // of the attempt and the zip path.
            EFaturaRepository.InsertLog(string.Format("{0} Trying to send response from {1}", referenceEnvolopeId,
                zippath));

            documentReturnType docReturn = SendDocument(zippath, "");

            EFaturaRepository.InsertLog(string.Format("{0} send response result:{1}", referenceEnvolopeId, docReturn.msg));

            return docReturn.msg;
        }

        /// <summary>
        /// Writes the stylesheet for an envelope file next to that file and returns its path, or an
        /// empty string when none is found. The stylesheet comes from the first embedded binary
        /// with a .xslt or .xsl filename and non-empty content. The stored envelope's XSLTVERI is
        /// used only when the file has no embedded binaries at all.
        /// </summary>
        public string GetXsltPath(string zarfPath, int inckeyno)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(zarfPath);
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsmgr.AddNamespace("ext", "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2");
            nsmgr.AddNamespace("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");
            nsmgr.AddNamespace("sh", "http://www.unece.org/cefact/namespaces/StandardBusinessDocumentHeader");

            XmlNodeList binaryNodeList = doc.SelectNodes("//cbc:EmbeddedDocumentBinaryObject", nsmgr);
            byte[] resultBuffer = null;

            if (binaryNodeList != null && binaryNodeList.Count > 0)
            {
                for (int i = 0; i < binaryNodeList.Count; i++)
                {
                    XmlNode binaryNode = binaryNodeList[i];
                    if (binaryNode.Attributes != null && binaryNode.Attributes["filename"] != null && (binaryNode.Attributes["filename"].Value.EndsWith(".xslt", StringComparison.InvariantCultureIgnoreCase) || binaryNode.Attributes["filename"].Value.EndsWith(".xsl", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        if (string.IsNullOrEmpty(binaryNode.InnerText))
                            continue;

                        // The base64 content is decoded to text and re-encoded with the same
                        // Encoding.Default, so removing the namespace below is the only intended
                        // change.
                        string val = System.Text.Encoding.Default.GetString(Convert.FromBase64String(binaryNode.InnerText));
                        // Only this exact DespatchAdvice default-namespace declaration is removed;
                        // any other spelling stays in the stylesheet.
                        val = val.Replace("xmlns=\"urn:oasis:names:specification:ubl:schema:xsd:DespatchAdvice-2\"", "");
                        resultBuffer = System.Text.Encoding.Default.GetBytes(val);
                        break;
                    }
                }

            }
            else
            {
                // A missing envelope is not an error here; the buffer stays null and the method
                // returns an empty string.
                try
                {
                    var env = EnvelopeHelper.Instance.GetEnvelope(inckeyno);
                    if (env != null)
                    {
                        resultBuffer = env.XSLTVERI;
                    }
                }
                catch (EnvelopeNotFoundException)
                {
                }
            }

            if (resultBuffer == null)
                return string.Empty;

            FileInfo fi = new FileInfo(zarfPath);
            DirectoryInfo dir = fi.Directory;
            string extension = fi.Extension;
            // String.Replace swaps every occurrence of the extension. For example, "z.xml" becomes
            // "z.xslt", and "z.xml.xml" becomes "z.xslt.xslt".
            string fileName = fi.Name.Replace(extension, ".xslt");
            string fullPath = Path.Combine(dir.FullName, fileName);


            // WriteAllBytes overwrites any stylesheet already saved under this name.
            File.WriteAllBytes(fullPath, resultBuffer);

            return fullPath;
        }

        /// <summary>
        /// Passes the request through to the service for the given key. The session is closed
        /// before the service's result is returned.
        /// </summary>
        public documentReturnType SendApplicationResponse(int inckeyno)
        {
            #region Registry Kontrol
            if (string.IsNullOrEmpty(RegistryKey) && _fromWindows)
            {
                throw new Exception("Registry Key Not Found");
            }
            #endregion
            var service = GetService();
            var result = service.SendApplicationResponse(inckeyno);
            service.Logout();
            return result;
        }

        public void SendIntegratorApplicationResponse(string fileName)
        {
            #region Registry Kontrol
            if (string.IsNullOrEmpty(RegistryKey) && _fromWindows)
            {
                throw new Exception("Registry Key Not Found");
            }
            #endregion
            var service = GetService();
            service.SendIntegratorApplicationResponse(fileName);
            service.Logout();
        }

        /// <summary>
        /// This method and the two that follow get a service, make one rebuild call, log out and
        /// return the service's text.
        /// </summary>
        public string ReCreateMasAndKalem(int inckeyno)
        {
            var service = GetService();
            var result = service.ReCreateMasAndKalem(inckeyno);
            service.Logout();
            return result;
        }
        public string ReCreateMasAndKalemForInvoice(int invoiceInckeyno, int profileId)
        {
            var service = GetService();
            // The cast to byte wraps in an unchecked context, so profileId 300 reaches the service
            // as 44.
            var result = service.ReCreateMasAndKalemFromInvoice(invoiceInckeyno, (byte)profileId);
            service.Logout();
            return result;
        }

        public string ReCreateMasAndKalemForDespatch(int invoiceInckeyno, int profileId)
        {
            var service = GetService();
            var result = service.ReCreateMasAndKalemFromDespatch(invoiceInckeyno, (byte)profileId);
            service.Logout();
            return result;
        }

        /// <summary>
        /// Returns the seal usage flag already held in _sealUsage, after the same registry check as
        /// the other entry points but with a different message.
        /// </summary>
        public bool GetSealUsage()
        {
            #region Registry Kontrol
            if (string.IsNullOrEmpty(RegistryKey) && _fromWindows)
            {
                throw new Exception("Registry Key Not Set");
            }
            #endregion
            return _sealUsage;
        }

        /// <summary>
        /// Shows the migration form modally for the given branch, so the caller waits until it
        /// closes. The using block disposes the form afterwards.
        /// </summary>
        public void OpenMigrater(int branchCode)
        {
            using (var form = new MigrationForm(branchCode) { StartPosition = FormStartPosition.CenterScreen })
            {
                form.ShowDialog();
            }
        }

        public string GetInvoiceXmlByZarfInckeynoAndUuid(int zarfInckeyno, string uuid)
        {
            return EnvelopeHelper.Instance.GetXmlByZarfInckeynoAndUuid(zarfInckeyno, uuid);
        }

        public string GetInvoiceXmlByZarfIdAndUuid(string zarfId, string uuid)
        {
            return EnvelopeHelper.Instance.GetXmlByZarfIdAndUuid(zarfId, uuid);
        }

        /// <summary>
        /// Uses the same helper lookup as the invoice variant, with the response id passed in the
        /// uuid position.
        /// </summary>
        public string GetResponseXmlByZarfInckeynoAndUuid(int zarfInckeyno, string yanitId)
        {
            return EnvelopeHelper.Instance.GetXmlByZarfInckeynoAndUuid(zarfInckeyno, yanitId);
        }

        public string GetResponseXmlByZarfIdAndUuid(string zarfId, string yanitId)
        {
            return EnvelopeHelper.Instance.GetXmlByZarfIdAndUuid(zarfId, yanitId);
        }

        public string GetEnvelopeXmlByZarfId(string zarfId)
        {
            return EnvelopeHelper.Instance.GetEnvelopeXmlByZarfId(zarfId);
        }

        public string GetEnvelopeXmlByZarfInckeyno(int zarfInckeyno)
        {
            return EnvelopeHelper.Instance.GetEnvelopeXmlByZarfInckeyno(zarfInckeyno);
        }

        /// <summary>
        /// Parsing happens before saving, so malformed XML throws XmlException and no file is
        /// written. PreserveWhitespace keeps the original layout.
        /// </summary>
        public void WriteToFile(string xmlContent, string filePath)
        {
            XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(xmlContent);
            doc.Save(filePath);
        }

        /// <summary>
        /// Reports whether an invoice carries an embedded binary other than a .xslt stylesheet. The
        /// XML is read from the envelope by UUID when zarfInckeyNo is non-zero, and from the
        /// invoice's stored XMLVERI otherwise. For example, nodes [a.xslt, b.pdf] give true and
        /// [a.xslt] alone gives false.
        /// </summary>
        public bool HasOtherAttachmentByZarfInckeyNoEfatInckeyNo(int zarfInckeyNo, int efatInckeyNo)
        {
            if (zarfInckeyNo == 0 && efatInckeyNo == 0)
                return false;

            var invoiceRepo = new EFatRepository();
            var invoice = invoiceRepo.GetInvoice(efatInckeyNo);

            if (invoice == null)
                return false;

            string xml = zarfInckeyNo != 0 ? this.GetInvoiceXmlByZarfInckeynoAndUuid(zarfInckeyNo, invoice.UUID) : invoice.XMLVERI;
            if (string.IsNullOrEmpty(xml))
                return false;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            var nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsmgr.AddNamespace("ext", "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2");
            nsmgr.AddNamespace("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");
            nsmgr.AddNamespace("sh", "http://www.unece.org/cefact/namespaces/StandardBusinessDocumentHeader");

            XmlNodeList binaryNodeList = doc.SelectNodes("//cbc:EmbeddedDocumentBinaryObject", nsmgr);

            if (binaryNodeList == null || binaryNodeList.Count <= 0)
                return false;

            for (int i = 0; i < binaryNodeList.Count; i++)
            {
                var binaryNode = binaryNodeList[i];
                // A node counts only when it has a filename attribute, does not end in .xslt and
                // has content. A .xsl file does count as an attachment here, although GetXsltPath
                // treats it as a stylesheet.
                if (binaryNode.Attributes == null || binaryNode.Attributes["filename"] == null || binaryNode.Attributes["filename"].Value.EndsWith(".xslt", StringComparison.InvariantCultureIgnoreCase) || string.IsNullOrEmpty(binaryNode.InnerText))
                    continue;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the same lookup and filter as HasOtherAttachmentByZarfInckeyNoEfatInckeyNo, then
        /// skips executable types. Each remaining attachment is decoded to a temp file and opened,
        /// so one invoice can open several files.
        /// </summary>
        public void ShowOtherAttachmentsByZarfInckeyNoEfatInckeyNo(int zarfInckeyNo, int efatInckeyNo)
        {
            if (zarfInckeyNo == 0 && efatInckeyNo == 0)
                return;

            var invoiceRepo = new EFatRepository();
            var invoice = invoiceRepo.GetInvoice(efatInckeyNo);

            if (invoice == null)
                return;

            string xml = zarfInckeyNo != 0 ? this.GetInvoiceXmlByZarfInckeynoAndUuid(zarfInckeyNo, invoice.UUID) : invoice.XMLVERI;
            if (string.IsNullOrEmpty(xml))
                return;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            var nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsmgr.AddNamespace("ext", "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2");
            nsmgr.AddNamespace("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");
            nsmgr.AddNamespace("sh", "http://www.unece.org/cefact/namespaces/StandardBusinessDocumentHeader");

            XmlNodeList binaryNodeList = doc.SelectNodes("//cbc:EmbeddedDocumentBinaryObject", nsmgr);

            if (binaryNodeList == null || binaryNodeList.Count <= 0)
                return;

            for (int i = 0; i < binaryNodeList.Count; i++)
            {
                var binaryNode = binaryNodeList[i];
                if (binaryNode.Attributes == null || binaryNode.Attributes["filename"] == null || binaryNode.Attributes["filename"].Value.EndsWith(".xslt", StringComparison.InvariantCultureIgnoreCase) || string.IsNullOrEmpty(binaryNode.InnerText))
                    continue;

                // Only the final path segment of the attribute is checked, which is the same name
                // used to build the temp file below.
                if (IsExecutableAttachment(Path.GetFileName(binaryNode.Attributes["filename"].Value)))
                    continue;

                // The GUID prefix keeps attachments with equal names apart. Path.GetFileName drops
                // any folders in the attribute, so "..\\x\\r.pdf" is written as <guid>_r.pdf in
                // the temp folder.
                string fileName = Path.Combine(Path.GetTempPath(), string.Format("{0}_{1}", Guid.NewGuid(), Path.GetFileName(binaryNode.Attributes["filename"].Value)));
                File.WriteAllBytes(fileName, Convert.FromBase64String(binaryNode.InnerText));
                // On .NET Framework this opens the file through the shell, so the application
                // associated with the extension handles it.
                System.Diagnostics.Process.Start(fileName);
            }
        }

        /// <summary>
        /// Looks up the invoice XML by envelope id and UUID, and requires both to be non-empty. It
        /// applies the same attachment filter as the key-based variant.
        /// </summary>
        public bool HasOtherAttachmentByZarfIdUuid(string zarfId, string uuid)
        {
            if (string.IsNullOrEmpty(zarfId) || string.IsNullOrEmpty(uuid))
                return false;

            string xml = GetInvoiceXmlByZarfIdAndUuid(zarfId, uuid);
            if (string.IsNullOrEmpty(xml))
                return false;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            var nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsmgr.AddNamespace("ext", "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2");
            nsmgr.AddNamespace("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");
            nsmgr.AddNamespace("sh", "http://www.unece.org/cefact/namespaces/StandardBusinessDocumentHeader");

            XmlNodeList binaryNodeList = doc.SelectNodes("//cbc:EmbeddedDocumentBinaryObject", nsmgr);

            if (binaryNodeList != null && binaryNodeList.Count > 0)
            {
                for (int i = 0; i < binaryNodeList.Count; i++)
                {
                    var binaryNode = binaryNodeList[i];
                    if (binaryNode.Attributes == null || binaryNode.Attributes["filename"] == null || binaryNode.Attributes["filename"].Value.EndsWith(".xslt", StringComparison.InvariantCultureIgnoreCase) || string.IsNullOrEmpty(binaryNode.InnerText))
                        continue;

                    return true;
                }

            }

            return false;
        }

        /// <summary>
        /// Does the same as ShowOtherAttachmentsByZarfInckeyNoEfatInckeyNo, but finds the XML by
        /// envelope id and UUID instead of by keys.
        /// </summary>
        public void ShowOtherAttachmentsByZarfIdUuid(string zarfId, string uuid)
        {
            if (string.IsNullOrEmpty(zarfId) || string.IsNullOrEmpty(uuid))
                return;

            string xml = GetInvoiceXmlByZarfIdAndUuid(zarfId, uuid);
            if (string.IsNullOrEmpty(xml))
                return;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            var nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsmgr.AddNamespace("ext", "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2");
            nsmgr.AddNamespace("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");
            nsmgr.AddNamespace("sh", "http://www.unece.org/cefact/namespaces/StandardBusinessDocumentHeader");

            XmlNodeList binaryNodeList = doc.SelectNodes("//cbc:EmbeddedDocumentBinaryObject", nsmgr);

            if (binaryNodeList == null || binaryNodeList.Count <= 0)
                return;

            for (int i = 0; i < binaryNodeList.Count; i++)
            {
                var binaryNode = binaryNodeList[i];
                if (binaryNode.Attributes == null || binaryNode.Attributes["filename"] == null || binaryNode.Attributes["filename"].Value.EndsWith(".xslt", StringComparison.InvariantCultureIgnoreCase) || string.IsNullOrEmpty(binaryNode.InnerText))
                    continue;

                if (IsExecutableAttachment(Path.GetFileName(binaryNode.Attributes["filename"].Value)))
                    continue;

                string fileName = Path.Combine(Path.GetTempPath(), string.Format("{0}_{1}", Guid.NewGuid(), Path.GetFileName(binaryNode.Attributes["filename"].Value)));
                File.WriteAllBytes(fileName, Convert.FromBase64String(binaryNode.InnerText));
                System.Diagnostics.Process.Start(fileName);
            }
        }

        /// <summary>
        /// Blocks a name when its lowercased extension is in the fixed list or matches any PATHEXT
        /// entry, ignoring case. Trailing dots and spaces are trimmed first, so "report.pdf.exe. "
        /// gives ".exe". A name with no extension is also blocked when PATHEXT is unset or has an
        /// empty entry, because splitting yields "", which equals the empty extension.
        /// </summary>
        private static bool IsExecutableAttachment(string fileName)
        {
            string extension = Path.GetExtension(fileName.TrimEnd('.', ' ')).ToLowerInvariant();
            string[] blocked = { ".exe", ".com", ".bat", ".cmd", ".scr", ".pif", ".msi", ".msp", ".cpl", ".hta", ".js", ".jse", ".vbs", ".vbe", ".wsf", ".wsh", ".ps1", ".psm1", ".lnk", ".reg", ".jar", ".dll", ".msc", ".url", ".inf", ".scf", ".application", ".appref-ms", ".gadget" };
            string pathExt = Environment.GetEnvironmentVariable("PATHEXT") ?? string.Empty;
            return blocked.Contains(extension) || pathExt.Split(';').Any(e => e.Equals(extension, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Sends or cancels one stored e-archive record and saves the returned response id on it.
        /// When EARSIVTIP is 1, a record with TIP 1 is cancelled by UUID and any other TIP is sent
        /// with the optional TFACode. Other types use the plain send call. The file name is always
        /// "&lt;UUID&gt;.zip", for example "u1.zip".
        /// </summary>
        public void SendToEArchive(int arsivInckeyNo, string TFACode = "")
        {
            #region Registry Kontrol
            if (string.IsNullOrEmpty(RegistryKey) && _fromWindows)
            {
                throw new Exception("Registry Key Not Found");
            }
            #endregion
            if (arsivInckeyNo == 0)
                return; // insert sırasında send to earsiv denirse gönderim yapılmasına gerek yoktur

            var earsivrepo = new EArsivRepository();
            var earsiv = earsivrepo.GetEArsiv(arsivInckeyNo);
            if (earsiv == null)
            {
                // An unknown non-zero key throws, while a zero key already returned silently
                // above.
                throw new Exception(string.Format("{0} Arsiv id li kayit bulunamadi", arsivInckeyNo));
            }

            var service = EArsivHelper.Instance.GetEArchiveService(_company, _entityId);

            long responseId;
            if (earsiv.EARSIVTIP == 1)
            {
                if (earsiv.TIP == 1)
                    responseId = service.CancelGIBEArchiveDocument(earsiv.UUID, "-");
                else
                {
                    responseId = service.SendGIBEArchiveDocument(string.Format("{0}.zip", earsiv.UUID), earsiv.XMLBYTES,
                        TFACode);
                }
            }
            else
            {
                responseId = service.SendEArchiveDocument(string.Format("{0}.zip", earsiv.UUID), earsiv.XMLBYTES);
            }


            // Logout comes before the database update, so a failing update still leaves the remote
            // session closed.
            service.Logout();

            // The response id is stored as returned, even when it is zero; SendToEMustahsil
            // instead skips a zero id.
            earsivrepo.UpdateEArsivId(arsivInckeyNo, responseId);
            GC.Collect();
        }

        /// <summary>
        /// Sends one stored e-mustahsil record as "&lt;UUID&gt;.zip" and logs out of the service.
        /// The response id is saved only when it is non-zero, so a zero reply leaves the record
        /// unchanged.
        /// </summary>
        public void SendToEMustahsil(int mustInckeyNo)
        {
            #region Registry Kontrol
            if (string.IsNullOrEmpty(RegistryKey) && _fromWindows)
            {
                throw new Exception("Registry Key Not Found");
            }
            #endregion
            if (mustInckeyNo == 0)
                return; // insert sırasında send to EMustahsil denirse gönderim yapılmasına gerek yoktur

            var eMustrepo = new EMustahsilRepository();
            var eMust = eMustrepo.GetEMustahsil(mustInckeyNo);
            if (eMust == null)
            {
                throw new Exception(string.Format("{0} Mustahsil id li kayit bulunamadi", mustInckeyNo));
            }

            var eMService = EMustahsilHelper.Instance.GetEMustService(_company, _entityId);

            var responseId = eMService.SendEMustahsilDocument(string.Format("{0}.zip", eMust.UUID), eMust.XMLBYTES);

            eMService.Logout();
            if (responseId != 0)
            {
                eMustrepo.UpdateEMustId(mustInckeyNo, responseId);
            }
            GC.Collect();
        }

        /// <summary>
        /// Asks the remote service for the status of one e-archive record and stores the status and
        /// message on it. Every exception, including the registry and missing-record errors, is
        /// logged with its full text and then rethrown with its original stack. Records that have
        /// no EARSIVID return without any remote call.
        /// </summary>
        public void GetEArchiveDocumentStatus(int arsivInckeyNo)
        {
            try
            {
                #region Registry Kontrol
                if (string.IsNullOrEmpty(RegistryKey) && _fromWindows)
                {
                    throw new Exception("Registry Key Not Found");
                }
                #endregion
                var earsivrepo = new EArsivRepository();
                // The record is loaded without its XML text, since only identifiers, types and
                // state are needed for the status query.
                var earsiv = earsivrepo.GetEArsivWithoutXmlText(arsivInckeyNo);
                if (earsiv == null)
                {
                    throw new Exception(string.Format("{0} Arsiv id li kayit bulunamadi", arsivInckeyNo));
                }
                if (earsiv.EARSIVID == null)
                    return; // Bu belgede bir e-Arşiv id yok sorgulama yapabilmek için boş dönme gerekir

                var service = EArsivHelper.Instance.GetEArchiveService(_company, _entityId);
                int status;
                string message;
                if (earsiv.EARSIVTIP == 1)
                {
                    string newUuid;
                    service.GetGIBDocumentStatus(earsiv.UUID, out status, out message, out newUuid);
                    // For this type, the new UUID is stored and the signed document is fetched
                    // only at status 40. Any other status is just recorded below.
                    if (status == 40)
                    {
                        // The provider is chosen from the registry database type rather than from
                        // the connection string. "MSSQL" in any case selects SqlClient, and any
                        // other value selects the Oracle client.
                        earsivrepo.UpdateGIBFatirsNo(arsivInckeyNo, newUuid, earsiv.FATIRS_NO, earsiv.FTIRSIP,
                            EFaturaContracts.NRegistry.GetTemelsetInfo().RegistryInfo.DatabaseType.Equals("MSSQL", StringComparison.InvariantCultureIgnoreCase) ? ProviderType.SystemDataSqlClient : ProviderType.SystemDataOracleClient);

                        service.GetSignedDocument(earsiv.INCKEYNO, earsiv.UUID, status, earsiv.DURUM);
                    }

                }
                else
                {
                    string discarded;
                    // The first out value is not used; for this type the signed document is
                    // fetched whatever status comes back.
                    service.GetDocumentStatus(earsiv.EARSIVID.Value, earsiv.UUID, out discarded, out status, out message);
                    service.GetSignedDocument(earsiv.INCKEYNO, earsiv.UUID, status, earsiv.DURUM);
                }

                // Both branches end here, so status and message are saved even when no signed
                // document was fetched.
                earsivrepo.UpdateResponseStatus(arsivInckeyNo, status, message);
                service.Logout();
                GC.Collect();
            }
            catch (Exception exception)
            {
                EFaturaRepository.InsertLog(string.Format("GetEArchiveDocumentStatus hatasi: {0}", exception));
                throw;
            }
        }

    }
}
