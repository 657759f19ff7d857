/*
 * Pulls envelope records and their XML through repositories, then reads receiver contacts, single
 * UBL documents and application-response details out of that XML. XPath lookups bind the cbc and
 * cac UBL namespaces and match a UUID without regard to ASCII case by lowering both sides. The
 * period check reads the shared class fields _devirsizSirketYili, _ozelDonemAy and _sirketYili,
 * loading _devirsizSirketYili on first use, and may switch the connection to an older schema.
 * InsertEnvelopeRequest deserializes its XmlString into a StandardBusinessDocument and parses the
 * package elements only when they are first read, keeps both, and drops them on Clear.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;
using EFatura.Enums;
using Dorlevel.EFatura.DataObjects;
using Dorlevel.EFatura.DataObjects.Entity;
using Dorlevel.EFatura.DataObjects.Repository;
using Dorlevel.EFatura.Envelope;
using Dorlevel.EFatura.MainDoc;
using Dorlevel.EFatura.Utility;
using Dorlevel.Framework.Utils.Extensions;
using EFaturaContracts;

namespace EFatura.Utility
{
    public partial class EnvelopeHelper
    {
        /// <summary>
        /// Returns the Contact of the first receiver contact typed itIdentifier. It returns an
        /// empty string for id 0, for a missing envelope record, or when no receiver has such a
        /// contact.
        /// </summary>
        public string GetReceiverVKNByZarfId(int zarfInckeyno)
        {
            // Zero is treated as "no envelope", so the repository is never queried for it.
            if (zarfInckeyno == 0)
            {
                return string.Empty;
            }

            #region Repository

            EFatZarfRepository zarfRepo = new EFatZarfRepository();
            TBLEFATZARF tblZarf = zarfRepo.GetEnvelopeXml(zarfInckeyno);
            if (tblZarf == null)
            {
                return string.Empty;
            }
            #endregion

            #region VKN bilgisini parse etmek için gerekli
            XmlDocument xXmlDoc = new XmlDocument { PreserveWhitespace = true };
            xXmlDoc.LoadXml(tblZarf.ConvertXmlBytesToXmlVeri());
            // LoadXml above throws XmlException on malformed bytes before this deserialization is
            // reached, and nothing in this method catches it.
            StandardBusinessDocument standardBusinessDocument = (StandardBusinessDocument)Serialization.DeSerializeObject(tblZarf.ConvertXmlBytesToXmlVeri(), typeof(StandardBusinessDocument));
            #endregion
            
            var taxIdAsPk = (from r in standardBusinessDocument.StandardBusinessDocumentHeader.Receiver from x in r.ContactInformation where x.ContactTypeIdentifier == ContactTypeIdentifierType.itName select x).ToArray();
            if (!taxIdAsPk.Any())
            {
                var ss = string.Empty;
            }
            else
            {
                var ss = taxIdAsPk.First().Contact;
            }

            // Each ContactInformation of each Receiver is flattened into one sequence, so the
            // first itIdentifier match in document order wins, even across several receivers.
            var taxIdAsEmail = (from r in standardBusinessDocument.StandardBusinessDocumentHeader.Receiver from x in r.ContactInformation where x.ContactTypeIdentifier == ContactTypeIdentifierType.itIdentifier select x).ToArray();
            if (!taxIdAsEmail.Any())
            {
                return string.Empty;
            }
            else
            {
                return taxIdAsEmail.First().Contact;
            }
        }

        /// <summary>
        /// Finds the cbc:UUID element whose text equals uuid ignoring ASCII case and returns the
        /// outer XML of its parent. That parent is the UBL document that owns the UUID, such as an
        /// Invoice inside the envelope. A null zarf or no match gives an empty string.
        /// </summary>
        public string GetXmlByZarfAndUuid(TBLEFATZARF zarf, string uuid)
        {
            if (zarf == null) { return string.Empty; }
            XmlDocument xXmlDoc = new XmlDocument { PreserveWhitespace = true };
            xXmlDoc.LoadXml(zarf.ConvertXmlBytesToXmlVeri());
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(xXmlDoc.NameTable);
            nsmgr.AddNamespace("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");
            // translate lowers only A–Z in the node text, and the argument is lowered with
            // ToLowerInvariant, so both sides meet in lowercase: "AB12" in the XML matches "ab12"
            // or "Ab12" passed in. A null uuid throws here.
            var node = xXmlDoc.SelectSingleNode($"//cbc:UUID[translate(text(), 'ABCDEFGHIJKLMNOPQRSTUVWXYZ','abcdefghijklmnopqrstuvwxyz')='{uuid.ToLowerInvariant()}']", nsmgr);
            if (node == null || node.ParentNode == null) { return string.Empty; }

            return node.ParentNode.OuterXml;
        }

        /// <summary>
        /// Runs the same case-insensitive UUID lookup on a raw envelope string rather than a stored
        /// record. If no UUID matches, it falls back to matching cbc:ID. SelectSingleNode takes the
        /// first match in document order in both cases.
        /// </summary>
        public string GetInvoiceXmlFromEnvelopeXml(string envelopeXml, string uuid)
        {
            XmlDocument xXmlDoc = new XmlDocument { PreserveWhitespace = true };
            xXmlDoc.LoadXml(envelopeXml);
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(xXmlDoc.NameTable);
            nsmgr.AddNamespace("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");
            var node = xXmlDoc.SelectSingleNode(string.Format("//cbc:UUID[translate(text(), 'ABCDEFGHIJKLMNOPQRSTUVWXYZ','abcdefghijklmnopqrstuvwxyz')='{0}']", uuid.ToLowerInvariant()), nsmgr);
            string xml = node != null && node.ParentNode != null ? node.ParentNode.OuterXml : string.Empty;

            if (!string.IsNullOrEmpty(xml))
            {
                return xml;
            }

            // The same lowered value is compared against cbc:ID, so a caller may pass a document
            // number instead of a UUID. The parent of the first matching cbc:ID is returned,
            // whichever element that is.
            node = xXmlDoc.SelectSingleNode($"//cbc:ID[translate(text(), 'ABCDEFGHIJKLMNOPQRSTUVWXYZ','abcdefghijklmnopqrstuvwxyz')='{uuid.ToLowerInvariant()}']", nsmgr);
            if (node == null || node.ParentNode == null) { return string.Empty; }

            xml = node.ParentNode.OuterXml;

            return xml;
        }

        /// <summary>
        /// Walks the response records tied to the given id and loads each one's XML by its YEDEK3
        /// value and YANITID. It returns the first LineResponse description from the first record
        /// whose ProfileID is TICARIFATURA, ignoring case. It returns empty when no record
        /// qualifies.
        /// </summary>
        public string GetAppResponseReason(string yanitId)
        {
            EFatYanitRepository yanitRepo = new EFatYanitRepository();
            var yanitlar = yanitRepo.GetByRefZarfId(yanitId);
            foreach (var tblEFatYanit in yanitlar)
            {
                // YEDEK3 supplies the integer key for the XML lookup, so rows without it cannot be
                // resolved and are skipped rather than ending the loop.
                if (tblEFatYanit == null || tblEFatYanit.YEDEK3 == null) continue;

                string xXml = GetXmlByZarfInckeynoAndUuid(tblEFatYanit.YEDEK3.Value, tblEFatYanit.YANITID);

                XmlDocument xXmlDoc = new XmlDocument { PreserveWhitespace = true };
                // LoadXml throws XmlException if the returned string is empty or not XML, and the
                // loop does not catch it.
                xXmlDoc.LoadXml(xXml);
                XmlNamespaceManager nsmgr = new XmlNamespaceManager(xXmlDoc.NameTable);
                nsmgr.AddNamespace("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");
                nsmgr.AddNamespace("cac", "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2");

                // The search spans the whole document and reads only the first ProfileID found.
                XmlNode profileIdNode = xXmlDoc.SelectSingleNode("//cbc:ProfileID", nsmgr);
                if (profileIdNode != null && !string.IsNullOrEmpty(profileIdNode.InnerText) && profileIdNode.InnerText.Equals("TICARIFATURA", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The first record carrying the profile ends the loop, even when it has no
                    // description node; in that case the result is an empty string.
                    XmlNode xReasonNode = xXmlDoc.SelectSingleNode("//cac:LineResponse/cac:Response/cbc:Description", nsmgr);
                    return xReasonNode != null ? xReasonNode.InnerText : string.Empty;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the outer XML of the export response document for an invoice. On failure it
        /// returns an empty string and puts the reason in errMessage. errMessage stays empty only
        /// when the response is found.
        /// </summary>
        public string GetExportAppResponseXml(string invoiceUuid, out string errMessage)
        {
            errMessage = string.Empty;
            EFatYanitRepository yanitRepo = new EFatYanitRepository();
            var yanitlar = yanitRepo.GetByRefZarfId(invoiceUuid);
            foreach (var tblEFatYanit in yanitlar)
            {

                // Unlike GetAppResponseReason, an unusable row ends the whole search at once with
                // an error, even if later rows could match.
                if (tblEFatYanit == null || tblEFatYanit.YEDEK3 == null)
                {
                    errMessage = invoiceUuid + " UUID li E-Fatura ya ait İhracat yanıt kaydı bulunamadı";
                    return string.Empty;
                }

                string xXml = GetXmlByZarfInckeynoAndUuid(tblEFatYanit.YEDEK3.Value, tblEFatYanit.YANITID);

                XmlDocument xXmlDoc = new XmlDocument { PreserveWhitespace = true };
                xXmlDoc.LoadXml(xXml);
                XmlNamespaceManager nsmgr = new XmlNamespaceManager(xXmlDoc.NameTable);
                nsmgr.AddNamespace("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");
                nsmgr.AddNamespace("cac", "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2");

                XmlNode profileIdNode = xXmlDoc.SelectSingleNode("//cbc:ProfileID", nsmgr);
                // Records with another ProfileID are passed over. The first IHRACAT record decides
                // the outcome, either success or the error below.
                if (profileIdNode != null && !string.IsNullOrEmpty(profileIdNode.InnerText) && profileIdNode.InnerText.Equals("IHRACAT", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The match uses the response's own YANITID, not the invoice UUID, so the
                    // element returned is the response document itself.
                    XmlNode responseUuidNode = xXmlDoc.SelectSingleNode($"//cbc:UUID[translate(text(), 'ABCDEFGHIJKLMNOPQRSTUVWXYZ','abcdefghijklmnopqrstuvwxyz')='{tblEFatYanit.YANITID.ToLowerInvariant()}']", nsmgr);
                    if (responseUuidNode?.ParentNode != null)
                    {
                        return responseUuidNode.ParentNode.OuterXml;
                    }
                    errMessage = invoiceUuid + " UUID li E-Fatura ya ait İhracat yanıt xml içerisinde " + tblEFatYanit.YANITID + " UUID değerine sahip içerik bulunamadı";
                    return string.Empty;
                }
            }

            // Reached when there are no records at all or none carries the IHRACAT profile. The
            // message is the same as for the unusable-row case.
            errMessage = invoiceUuid + " UUID li E-Fatura ya ait İhracat yanıt kaydı bulunamadı";
            return string.Empty;
        }

        /// <summary>
        /// Sends a denial notice only when email parameters exist and the envelope lookup by
        /// refZarfId, branchCode and 1 finds a record. The body and subject are built from the
        /// invoice's TARIH and GIB_FATIRS_NO and the given reason.
        /// </summary>
        public void SendEmailForDeniedInvoices(string refZarfId, short branchCode, string reason)
        {
            if (_emailParams == null) { return; }
            EFatZarfRepository zarfRepo = new EFatZarfRepository();
            Dorlevel.EFatura.DataObjects.TBLEFATZARF senderZarf = zarfRepo.GetEnvelopeFromApplicationResponse(refZarfId, branchCode, 1);
            if (senderZarf == null) { return; }
            EFatRepository invoiceRepo = new EFatRepository();
            var inv = invoiceRepo.GetInvoiceByUUIDAndBranchCode(refZarfId, branchCode);
            string body = $"{inv.TARIH} tarihli ve {inv.GIB_FATIRS_NO} numaralı faturanız için \"{reason}\" açıklaması ile red yanıtı gelmiştir.";
            string subject = inv.GIB_FATIRS_NO + " numaralı fatura red yanıtı";
            EmailClient.SendMail(_emailParams, body, subject);
        }

        /// <summary>
        /// Builds one registry row for the current machine, company and entity. Both passwords are
        /// encrypted with NCipherUtility.Encrypt&lt;AesManaged&gt;, and null or empty passwords are
        /// stored as null. Convert.ToInt16 throws OverflowException for an entity outside
        /// -32768..32767.
        /// </summary>
        private TBLEIMZAREG MapRegistryToTable(NEFaturaRegistryInfo registryInfo, string company, int entity)
        {
            return new TBLEIMZAREG
            {
                COMPUTERNAME = Environment.MachineName,
                SIRKET = company,
                ISLETME_KODU = Convert.ToInt16(entity),
                TEST = registryInfo.Test,
                SEAL_USAGE = registryInfo.SealUsage,
                SEAL_LIBRARY = registryInfo.LibraryPath,
                SEAL_PASSWORD = string.IsNullOrEmpty(registryInfo.Password) ? null : NCipherUtility.Encrypt<AesManaged>(registryInfo.Password),
                SLOTID = registryInfo.SlotId,
                CERTIFICATE_HANDLE = registryInfo.CertificateHandle,
                PUBLICKEY_HANDLE = registryInfo.PublicKeyHandle,
                PRIVATEKEY_HANDLE = registryInfo.PrivateKeyHandle,
                INTEGRATOR_USER = registryInfo.IntegratorUser,
                INTEGRATOR_PASSWORD = string.IsNullOrEmpty(registryInfo.IntegratorPassword) ? null : NCipherUtility.Encrypt<AesManaged>(registryInfo.IntegratorPassword),
                INTEGRATOR_VERSION = registryInfo.IntegratorVersion
            };
        }

        /// <summary>
        /// Splices replace in place of the last case-insensitive match. For example, source
        /// "a.XML.xml", find "XML" and replace "txt" give place 6 and the result "a.XML.txt". If
        /// find is absent, place is -1 and Remove throws ArgumentOutOfRangeException.
        /// </summary>
        private string ReplaceLastOccurrence(string source, string find, string replace)
        {
            int place = source.LastIndexOf(find, StringComparison.InvariantCultureIgnoreCase);
            return source.Remove(place, find.Length).Insert(place, replace);
        }

        //Bu fonksiyon istetip donemde gibdeki Master indeker guncelleme durumlarında
        //gonderilen faturanin IssueDateyine gore donemi tespit ediyor.
        //Artik txt dosyasi ile ozel donem info gondermeye gerek yok
        private bool CheckOzelDonem(DateTime invoiceDateTime, string oldSchema, string revertConnectionString, string revertSchema)
        {
            // Any exception in the body turns into false through the catch below, for example a
            // non-numeric _ozelDonemAy in Convert.ToInt32 or an invalid DateTime.
            try
            {
                int ozelDonemAy = 0;
                int ozelDonemYil = 0;

                // -1 means not yet loaded, so only the first call reaches the repository and later
                // calls reuse the value.
                if (_devirsizSirketYili == -1)
                {
                    _devirsizSirketYili = EFaturaRepository.GetDevirsizYil();
                }
                // The OzelDonemAyYil app setting, when present, takes precedence over the
                // _ozelDonemAy field.
                if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["OzelDonemAyYil"]))
                {
                    string ozelDonem = ConfigurationManager.AppSettings["OzelDonemAyYil"];

                    // The month is everything before the last four characters, and the year comes
                    // from GetLast(ozelDonem, 4). For "122024", ay becomes "12". A setting shorter
                    // than four characters makes Substring throw, which ends in false.
                    string yil = GetLast(ozelDonem, 4);
                    string ay = ozelDonem.Substring(0, (ozelDonem.Length - 4));
                    int.TryParse(yil, out ozelDonemYil);
                    int.TryParse(ay, out ozelDonemAy);
                    // TryParse leaves 0 when parsing fails, so an unreadable month or year returns
                    // false. A month above 12 makes the DateTime constructor throw, which is also
                    // caught as false.
                    if (ozelDonemYil == 0 || ozelDonemAy == 0)
                    {
                        return false;
                    }
                    DateTime activeYearBeginDate = new DateTime(ozelDonemYil, ozelDonemAy, 1);

                    // Both branches return true. For an invoice dated before the configured start,
                    // the connection is first switched to oldSchema.
                    if (invoiceDateTime >= activeYearBeginDate)
                    {
                        return true;
                    }
                    else
                    {
                        ChangeConnectionForOldSchema(oldSchema, out revertConnectionString, out revertSchema);
                        return true;
                    }
                }
                else
                {
                    // Without the setting, _ozelDonemAy drives the decision, and an empty value
                    // falls through to false.
                    if (!string.IsNullOrEmpty(_ozelDonemAy))
                    {
                        int _ozelDonemAyInt = Convert.ToInt32(_ozelDonemAy);
                        // A start month of 0 or 1 means a calendar-year period, so an invoice
                        // between 1 January and 31 December of _sirketYili is accepted.
                        if (_ozelDonemAyInt == 0 || _ozelDonemAyInt == 1)
                        {
                            DateTime activeYearBeginDate = new DateTime(_sirketYili, 1, 1);
                            DateTime activeYearEndDate = new DateTime(_sirketYili, 12, 31);
                            if ((invoiceDateTime.CompareTo(activeYearBeginDate) == 1 || invoiceDateTime.CompareTo(activeYearBeginDate) == 0)
                                && (invoiceDateTime.CompareTo(activeYearEndDate) == -1 || invoiceDateTime.CompareTo(activeYearEndDate) == 0))
                            {
                                return true;
                            }

                            // When _devirsizSirketYili is known, the lower bound moves to 1
                            // January of that year. An invoice strictly after it is then accepted
                            // only if CheckOldDataYear finds oldSchema registered for the
                            // invoice's year.
                            if (_devirsizSirketYili > 0)
                            {
                                activeYearBeginDate = new DateTime(_devirsizSirketYili, activeYearBeginDate.Month, activeYearBeginDate.Day);
                            }

                            //invoicedate, şirket açılış yılından sonra ve devredilmiş şirket ise
                            if (invoiceDateTime.CompareTo(activeYearBeginDate) == 1 && CheckOldDataYear(invoiceDateTime, oldSchema))
                            {
                                return true;
                            }

                            return false;

                        }
                        else
                        {
                            // Otherwise the period starts in month M of the previous year and ends
                            // on the last day of month M-1. With _sirketYili 2024 and M 4,
                            // endMonthBegin is 2024-03-01, endMonthNext is 2024-04-01, and the
                            // range is 2023-04-01 to 2024-03-31.
                            DateTime beginDate = new DateTime(_sirketYili - 1, _ozelDonemAyInt, 1);
                            DateTime endMonthBegin = new DateTime(_sirketYili, _ozelDonemAyInt - 1, 1);
                            DateTime endMonthNext = endMonthBegin.AddMonths(1);
                            DateTime endDate = endMonthNext.AddDays(-1);
                            if ((invoiceDateTime.CompareTo(beginDate) == 1 || invoiceDateTime.CompareTo(beginDate) == 0)
                                && (invoiceDateTime.CompareTo(endDate) == -1 || invoiceDateTime.CompareTo(endDate) == 0))
                            {
                                return true;
                            }

                            if (_devirsizSirketYili > 0)
                            {
                                endDate = new DateTime(_devirsizSirketYili, endDate.Month, endDate.Day);
                            }

                            // Outside the range, an invoice before endDate is rejected when
                            // oldSchema holds its year. endDate is moved into _devirsizSirketYili
                            // first when that value is set. Every other date returns true.
                            if (invoiceDateTime.CompareTo(endDate) == -1 && CheckOldDataYear(invoiceDateTime, oldSchema))
                            {
                                return false;
                            }


                            return true;
                        }

                    }

                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        public string CheckMuhaPrmOzelDonem(int entityId)
        {
            return EFaturaRepository.GetMuhaPrmBasAy(entityId);
        }

        /// <summary>
        /// Returns true only when SIRKETLER30 has a company equal to oldSchema, ignoring case,
        /// whose SIRKETYILI equals the invoice's year. An empty oldSchema returns false before the
        /// company list is loaded.
        /// </summary>
        private bool CheckOldDataYear(DateTime invoiceIssueDate, string oldSchema)
        {
            if (string.IsNullOrEmpty(oldSchema))
            {
                return false;
            }

            CompanyRepository companyRepo = new CompanyRepository();
            List<SIRKETLER30> sirketler = companyRepo.GetSirketler30();


            return sirketler.Any(t => t.SIRKET.Equals(oldSchema, StringComparison.InvariantCultureIgnoreCase) && t.SIRKETYILI != null && t.SIRKETYILI == invoiceIssueDate.Year);
        }

        /// <summary>
        /// Takes the first company whose name matches, ignoring case, and converts its SIRKETYILI
        /// with ToInt. The current year is returned when no company matches.
        /// </summary>
        public int GetSirketyili(string company) //bu fonksiyon şirket açılış yılını dönüyor.
        {
            CompanyRepository companyRepo = new CompanyRepository();
            List<SIRKETLER30> sirketler = companyRepo.GetSirketler30();

            foreach (var item in sirketler)
            {
                if (item.SIRKET.Equals(company, StringComparison.InvariantCultureIgnoreCase))
                {
                    return (item.SIRKETYILI).ToInt();
                }
            }

            return DateTime.Now.Year;
        }
    }

    /// <summary>
    /// Bundles an envelope insert request with the connection string, schema and test flag it is to
    /// run under.
    /// </summary>
    public class CallBackObj
    {
        public InsertEnvelopeRequest InsertEnvelopeRequest { get; set; }
        public string ConnectionString { get; set; }
        public string Schema { get; set; }
        public bool Test { get; set; }
    }

    /// <summary>
    /// Carries the stored envelope row and the invoice or despatch rows keyed by their parsed UBL
    /// documents. IoType is a string here, while the request holds it as a byte.
    /// </summary>
    public class InsertEnvelopeResult
    {
        public TBLEFATZARF Zarf { get; set; }

        public Dictionary<InvoiceType, TBLEFATURA> InvoiceItems { get; set; }

        public Dictionary<DespatchAdviceType, TBLEFATURA> DespatchItems { get; set; }

        public string IoType { get; set; }
    }


    /// <summary>
    /// Set XmlString before reading StandardBusinessDocument, EnvelopeId or PackageElements. Once
    /// parsed, the document is kept, so changing XmlString has no effect until Clear or the setter
    /// resets the stored value.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class InsertEnvelopeRequest
    {
        private StandardBusinessDocument _standardBusinessDocument;

        private List<BaseElement> _packageElements;

        private string _envelopeId;

        public StandardBusinessDocument StandardBusinessDocument
        {
            get
            {
                // Deserializes only while nothing is stored and XmlString is non-empty. With empty
                // XML, null is returned and parsing is retried on the next read.
                if (_standardBusinessDocument == null && !string.IsNullOrEmpty(XmlString))
                {
                    _standardBusinessDocument = (StandardBusinessDocument)Serialization.DeSerializeObject(XmlString, typeof(StandardBusinessDocument));
                }
                return _standardBusinessDocument;
            }
            set => _standardBusinessDocument = value;
        }

        public string EnvelopeId
        {
            get
            {
                if (!string.IsNullOrEmpty(_envelopeId))
                {
                    return _envelopeId;
                }
                // Reading StandardBusinessDocument here can trigger deserialization. The id is the
                // header's InstanceIdentifier, and the result is null when there is no XML.
                if (StandardBusinessDocument != null)
                {
                    return StandardBusinessDocument.StandardBusinessDocumentHeader.DocumentIdentification
                        .InstanceIdentifier;
                }
                return null;
            }
        }

        public string XmlString { get; set; }

        public byte[] XsltBytes { get; set; }

        public StateCodeType StateCode { get; set; }

        public string StateDesc { get; set; }

        public bool CheckAppResonseDate { get; set; }

        public byte IoType { get; set; }

        public short BranchCode { get; set; }

        public DateTime CurrentDate { get; set; }

        public List<BaseElement> PackageElements
        {
            get
            {
                // The package is parsed once, and only after a document is available, whether
                // deserialized or assigned.
                if (_packageElements == null && StandardBusinessDocument != null)
                {
                    _packageElements = StandardBusinessDocument.Package.ParseElements();
                }
                return _packageElements;
            }
            set => _packageElements = value;
        }

        /// <summary>
        /// Resets the stored objects through their setters so the next read parses whatever
        /// XmlString is set afterwards. _envelopeId is left as it is.
        /// </summary>
        public void Clear()
        {
            XmlString = null;
            StandardBusinessDocument = null;
            XsltBytes = null;
            PackageElements = null;
        }
    }
}
