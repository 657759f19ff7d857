/*
 * Pulls invoice and envelope XML out of stored envelopes, zips it to disk, points the shared
 * BaseRepository at an older database schema and back, finds e-signature settings per machine,
 * builds system application responses, and checks XML signatures. SaveInvoiceZip prefers an
 * invoice's stored XML and otherwise cuts it out of its envelope through GetXmlByZarfIdAndUuid.
 * CheckEnvelopeForOldSchema calls ChangeConnectionForOldSchema, which reconfigures BaseRepository
 * for every later repository call. RevertConnectionString restores it from the values that call
 * captured. CreateCustomResponse must fill the document header first, because
 * PrepareCustomApplicationResponse reads the sender and receiver back from it.
 */
#region [ Using ]

using EFatura.Enums;
using Dorlevel.EFatura.Common;
using Dorlevel.EFatura.DataObjects;
using Dorlevel.EFatura.DataObjects.Entity;
using Dorlevel.EFatura.DataObjects.Repository;
using Dorlevel.EFatura.Envelope;
using Dorlevel.EFatura.MainDoc;
using Dorlevel.EFatura.Utility;
using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Xml;
using EFaturaContracts;

#endregion

namespace EFatura.Utility
{
    using InvoiceType = Dorlevel.EFatura.MainDoc.InvoiceType;

    public partial class EnvelopeHelper
    {
        /// <summary>
        /// Writes the envelope's XML as a zip named after its ZARFID and returns the full path
        /// written. If zipFilePath already ends with that name, it is taken as the file path
        /// itself: "C:\out" gives "C:\out\ABC.zip", while "C:\out\ABC.zip" is used unchanged, since
        /// Path.Combine with an empty second part returns the first.
        /// </summary>
        public string SaveEnvelopeZip(int envelopeInckeyno, string zipFilePath)
        {
            var envelope = GetEnvelope(envelopeInckeyno);

            string zipFileName = $"{envelope.ZARFID}.zip";
            if (zipFilePath.EndsWith(zipFileName, StringComparison.InvariantCultureIgnoreCase))
            {
                zipFileName = string.Empty;
            }
            string zipFileFullName = Path.Combine(zipFilePath, zipFileName);
            ZipOperations.ZipContent(envelope.ConvertXmlBytesToXmlVeri(), zipFileFullName);

            return zipFileFullName;
        }

        /// <summary>
        /// Returns the written zip path on success, but a message text when the invoice or its XML
        /// cannot be found, so callers must tell a path from an error text themselves.
        /// </summary>
        public string SaveInvoiceZip(int invoiceInckeyno, string zipFilePath)
        {
            EFatRepository repository = new EFatRepository();
            var invoice = repository.GetInvoice(invoiceInckeyno);
            if (invoice == null)
            {
                return string.Format("Invoice not found with inckeyno:{0}", invoiceInckeyno);
            }

            //Fatura Xmli bulunur.
            string invoiceXml = string.IsNullOrEmpty(invoice.XMLVERI) ? GetXmlByZarfIdAndUuid(invoice.ZARFID, invoice.UUID) : invoice.XMLVERI;
            // Reached when XMLVERI was empty and the UUID could not be matched inside the
            // envelope, or the envelope itself was not found.
            if (string.IsNullOrEmpty(invoiceXml))
            {
                return string.Format("Can't get invoice xml by zarfid:{0} and uuid:{1}", invoice.ZARFID, invoice.UUID);
            }

            // Same naming rule as SaveEnvelopeZip, keyed on the invoice UUID instead of the
            // envelope id.
            string zipFileName = $"{invoice.UUID}.zip";
            if (zipFilePath.EndsWith(zipFileName, StringComparison.InvariantCultureIgnoreCase))
            {
                zipFileName = string.Empty;
            }
            string zipFileFullName = Path.Combine(zipFilePath, zipFileName);

            ZipOperations.ZipContent(invoiceXml, zipFileFullName);

            return zipFileFullName;
        }

        /// <summary>
        /// Decides from the first package element whether the repository should work against the
        /// old schema. It returns with the current connection untouched when oldSchema is empty or
        /// there are no elements. After a switch it leaves BaseRepository pointed at oldSchema for
        /// the rest of the caller's work, and it reverts only in the application-response paths
        /// where the old database did not have the envelope either.
        /// </summary>
        private void CheckEnvelopeForOldSchema(InsertEnvelopeRequest request, string oldSchema, int branchCode)
        {
            string connectionString = string.Empty, oldGibSchema = string.Empty;
            if (string.IsNullOrEmpty(oldSchema) || request.PackageElements == null)
            {
                return;
            }

            if (request.PackageElements.Count == 0)
            {
                return;
            }


            // GetType() equality means only exact InvoiceType, DespatchAdviceType and
            // ApplicationResponseType elements are handled. Derived types and any other element
            // type fall through with no switch.
            if (request.PackageElements[0].GetType() == typeof(InvoiceType))
            {
                InvoiceType invoice = (InvoiceType)request.PackageElements[0];
                if (invoice.ID == null || invoice.ID.Value == null)
                {
                    return;
                }

                // The switch happens only when CheckOzelDonem returns false and CheckOldDataYear
                // then returns true for the issue date.
                if (!CheckOzelDonem(invoice.IssueDate.Value, oldSchema, connectionString, oldGibSchema))
                {
                    if (CheckOldDataYear(invoice.IssueDate.Value, oldSchema))
                    {
                        ChangeConnectionForOldSchema(oldSchema, out connectionString, out oldGibSchema);
                    }
                }
            }
            else if (request.PackageElements[0].GetType() == typeof(DespatchAdviceType))
            {
                DespatchAdviceType despatchAdvice = (DespatchAdviceType)request.PackageElements[0];
                if (despatchAdvice.ID == null || despatchAdvice.ID.Value == null)
                {
                    return;
                }

                // Same rule as for invoices, applied to the despatch advice issue date.
                if (!CheckOzelDonem(despatchAdvice.IssueDate.Value, oldSchema, connectionString, oldGibSchema))
                {
                    if (CheckOldDataYear(despatchAdvice.IssueDate.Value, oldSchema))
                    {
                        ChangeConnectionForOldSchema(oldSchema, out connectionString, out oldGibSchema);
                    }
                }
            }
            else if (request.PackageElements[0].GetType() == typeof(ApplicationResponseType))
            {
                ApplicationResponseType applicationResponse = (ApplicationResponseType)request.PackageElements[0];
                // For responses, the lookup is by the referenced envelope id, not by date. The
                // current database is tried first, and the old one only if the envelope is not
                // found there.
                string referenceId = applicationResponse.GetReferenceId();
                //Ticarifatura ve İhracat senaryolari için eski veritabanında bu envelope var mı kontrol edilir.
                if (applicationResponse.ProfileID != null && !string.IsNullOrEmpty(applicationResponse.ProfileID.Value)
                    && (applicationResponse.ProfileID.Value.Equals("TICARIFATURA", StringComparison.InvariantCultureIgnoreCase) || applicationResponse.ProfileID.Value.Equals("IHRACAT", StringComparison.InvariantCultureIgnoreCase)))
                {
                    EFatZarfRepository eFatZarfRepository = new EFatZarfRepository();
                    var envelope = eFatZarfRepository.GetEnvelopeFromApplicationResponse(referenceId, branchCode, 1);
                    // Found in the current database with a real key, so no switch is needed.
                    if (envelope != null && envelope.INCKEYNO > 0)
                    {
                        return;
                    }

                    // The current settings are captured in the out values before switching, so the
                    // revert below can restore them exactly.
                    ChangeConnectionForOldSchema(oldSchema, out connectionString, out oldGibSchema);
                    envelope = eFatZarfRepository.GetEnvelopeFromApplicationResponse(referenceId, branchCode, 1);
                    // Only a null result reverts. A non-null envelope, even one with INCKEYNO 0,
                    // keeps the old schema active.
                    if (envelope == null)
                    {
                        RevertConnectionString(connectionString, oldGibSchema);
                    }
                }
                else
                {
                    //Temelfatura ve EArsiv icin eski veritabanında bu envelope var mı kontrol edilir.
                    var envelope = EFaturaRepository.GetEnvelopeWithBranch(referenceId, (short)branchCode, 1);
                    // This path uses the static EFaturaRepository lookup with the branch narrowed
                    // to short, and it has no INCKEYNO check.
                    if (envelope == null)
                    {
                        ChangeConnectionForOldSchema(oldSchema, out connectionString, out oldGibSchema);
                        envelope = EFaturaRepository.GetEnvelopeWithBranch(referenceId, (short)branchCode, 1);
                        if (envelope == null)
                        {
                            RevertConnectionString(connectionString, oldGibSchema);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Always sets the out values to the current connection and schema first, even when
        /// oldSchema is empty, so callers can pass them to RevertConnectionString without harm.
        /// </summary>
        public void ChangeConnectionForOldSchema(string oldSchema, out string revertConnectionString, out string revertSchema)
        {
            revertConnectionString = BaseRepository.ConnectionString;
            revertSchema = BaseRepository.Schema;

            if (string.IsNullOrEmpty(oldSchema))
            {
                return;
            }

            string connectionString = BaseRepository.ConnectionString;
            DbConnectionStringBuilder connectionStringBuilder = new DbConnectionStringBuilder
            {
                ConnectionString = connectionString
            };

            // A connection string with an "initial catalog" key has its catalog replaced by
            // oldSchema and is configured with the SqlClient provider. For example, "Data
            // Source=s;Initial Catalog=NEW" becomes "...;initial catalog=OLD".
            if (connectionStringBuilder.ContainsKey("initial catalog"))
            {
                connectionStringBuilder["initial catalog"] = oldSchema;
                BaseRepository.Configure(
                    connectionStringBuilder.ConnectionString,
                    oldSchema,
                    connectionStringBuilder.ContainsKey("initial catalog") ? ProviderType.SystemDataSqlClient : ProviderType.SystemDataOracleClient);
            }
            else
            {
                // With no catalog key, the connection string is kept as it is and only the schema
                // changes to oldSchema. The ternary here always chooses the Oracle provider,
                // because the key is known to be absent.
                BaseRepository.Configure(
                    connectionStringBuilder.ConnectionString,
                    oldSchema,
                    connectionStringBuilder.ContainsKey("initial catalog") ? ProviderType.SystemDataSqlClient : ProviderType.SystemDataOracleClient);
            }        
        }

        /// <summary>
        /// Restores BaseRepository from values captured by ChangeConnectionForOldSchema. The
        /// provider is inferred again from whether the saved connection string has an "initial
        /// catalog" key.
        /// </summary>
        public void RevertConnectionString(string connectionString, string schema)
        {
            DbConnectionStringBuilder connectionStringBuilder = new DbConnectionStringBuilder
            {
                ConnectionString = connectionString
            };

            BaseRepository.Configure(
                connectionStringBuilder.ConnectionString,
                schema,
                connectionStringBuilder.ContainsKey("initial catalog") ? ProviderType.SystemDataSqlClient : ProviderType.SystemDataOracleClient);
        }

        /// <summary>
        /// Looks up the e-signature row in three steps and stops at the first hit. In a remote
        /// session it tries the client machine's name, if that differs from this machine. It then
        /// tries this machine's name. Otherwise it saves a row for each registry entry and looks
        /// this machine up once more, which can still return null.
        /// </summary>
        public Dorlevel.EFatura.DataObjects.Entity.TBLEIMZAREG GetSignatureSettings(string company, int entity, NRegistryInfo registryInfo, int branch)
        {
            EImzaRepository imzaRepository = new EImzaRepository();
            Dorlevel.EFatura.DataObjects.Entity.TBLEIMZAREG eImza = null;
            if (Helpers.IsRemoteSession())
            {
                //Çalıştığı makina uygulamayı çalıştırmada kullanılan makine değilse
                string incoming = Helpers.GetComputerName();//Bağlanılan makine 
                string localMachine = Environment.MachineName;//Bulunulan makine 
                // When the client and this machine have the same name, the remote lookup is
                // skipped, because the next lookup covers it.
                if (!incoming.Equals(localMachine, StringComparison.InvariantCultureIgnoreCase))
                {
                    eImza = imzaRepository.Get(incoming, company, entity, branch);
                }
            }

            if (eImza != null)
            {
                return eImza;
            }

            eImza = imzaRepository.Get(Environment.MachineName, company,entity, branch);
            if (eImza != null)
            {
                return eImza;
            }

            foreach (NEFaturaRegistryInfo nEFaturaReg in registryInfo.EFaturaRegistryInfos)
            {
                // A label such as "ACME_3" splits into company "ACME" and 3. Empty parts are
                // dropped, so "ACME__3" gives the same result. Labels with fewer than two parts
                // are skipped and not saved.
                string[] spliterLog = nEFaturaReg.Label.Split("_".ToArray(), StringSplitOptions.RemoveEmptyEntries);
                int kasa = 0;
                if (spliterLog.Length >= 2)
                {
                    // A second part that is not a number leaves kasa at 0 and still saves the row.
                    int.TryParse(spliterLog[1], out kasa);
                    string registryCompany = spliterLog[0];
                    Dorlevel.EFatura.DataObjects.Entity.TBLEIMZAREG result = this.MapRegistryToTable(nEFaturaReg, registryCompany, kasa);
                    imzaRepository.Save(result);
                }
            }

            return imzaRepository.Get(Environment.MachineName, company, entity, branch);
        }


        /// <summary>
        /// Builds a system envelope that carries one application response for referenceEnvelopeId.
        /// It throws when either party is missing from the company table, and only the first match
        /// of each lookup is used.
        /// </summary>
        public StandardBusinessDocument CreateCustomResponse(string senderIdentifier, string receiverIdentifier, string receiverAlias, string referenceEnvelopeId, StateCodeType stateCodeType)
        {
            CompanyRepository companyRepository = new CompanyRepository();
            var list = companyRepository.GetTblEfatCari(senderIdentifier);
            var supplier = (list == null) ? null : (list.Any() ? list.First() : null);

            // The receiver is matched on alias and identifier together, while the supplier is
            // matched on identifier alone.
            var list2 = companyRepository.GetTblEfatCari(receiverAlias, receiverIdentifier);
            var customer = (list2 == null) ? null : (list2.Any() ? list2.First() : null);

            if (supplier == null)
            {
                throw new Exception(string.Format("supplier icin {0} identifier degeri bulunamadi", senderIdentifier));
            }
            else if (customer == null)
            {
                throw new Exception(string.Format("customer icin {0} alias {1} identifer degeri bulunamadi", receiverAlias, receiverIdentifier));
            }

            // Standart business document
            StandardBusinessDocument sbd = new StandardBusinessDocument();

            // Standart business document header
            sbd.StandardBusinessDocumentHeader = new StandardBusinessDocumentHeader()
            {
                DocumentIdentification =
                {
                    Type = Dorlevel.EFatura.Enums.EnvelopeType.etSystemEnvelope,
                    InstanceIdentifier = Guid.NewGuid().ToString(),
                    CreationDateAndTime = DateTime.Now
                }
            };

            //Sender
            string alias = customer.ALIAS;
            // Only the receiver alias is rewritten, with "pk" replaced by "gb" through
            // ReplaceLastOccurrence on the part before the first '@'. Because empty parts are
            // dropped, "x@@y" is rejoined as "x@y". Any exception leaves alias at its original
            // value, since alias is only reassigned after the call returns.
            try
            {
                string[] aliasArray;
                if (alias.IndexOf("@", StringComparison.InvariantCultureIgnoreCase) > -1)
                {
                    aliasArray = alias.Split("@".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    if (aliasArray.Length >= 1)
                    {
                        aliasArray[0] = this.ReplaceLastOccurrence(aliasArray[0], "pk", "gb");
                        alias = string.Join("@", aliasArray);
                    }
                }
                else
                {
                    alias = this.ReplaceLastOccurrence(alias, "pk", "gb");
                }
            }
            catch (Exception)
            {
            }

            // The sender keeps the supplier's alias unchanged, and each party gets exactly two
            // contacts: name and identifier. PrepareCustomApplicationResponse selects them by
            // these type values.
            Partner senderPartner = new Partner(supplier.ALIAS);

            senderPartner.AddContactInformation(new ContactInformation
            {
                Contact = supplier.TITLE,
                ContactTypeIdentifier = ContactTypeIdentifierType.itName
            });

            senderPartner.AddContactInformation(new ContactInformation
            {
                Contact = supplier.IDENTIFIER,
                ContactTypeIdentifier = ContactTypeIdentifierType.itIdentifier
            });

            sbd.StandardBusinessDocumentHeader.AddSender(senderPartner);

            //Receiver
            Partner receiverPartner = new Partner(alias);
            receiverPartner.AddContactInformation(new ContactInformation
            {
                Contact = customer.TITLE,
                ContactTypeIdentifier = ContactTypeIdentifierType.itName
            });

            receiverPartner.AddContactInformation(new ContactInformation
            {
                Contact = customer.IDENTIFIER,
                ContactTypeIdentifier = ContactTypeIdentifierType.itIdentifier
            });

            sbd.StandardBusinessDocumentHeader.AddReceiver(receiverPartner);

            //Body
            var applicationResponse = PrepareCustomApplicationResponse(sbd, referenceEnvelopeId, stateCodeType);

            // The response is serialized to text and added as the single package element, typed
            // through GetElementType.
            string gdBelgesi = Serialization.SerializeObject(applicationResponse);
            sbd.Package.AddElement(gdBelgesi, applicationResponse.GetElementType());//Belge

            return sbd;
        }

        /// <summary>
        /// Fills the sender and receiver parties from the first Sender and Receiver of the header
        /// when present. It then adds one document response and one line response that both
        /// reference referenceEnvelopeId, dated today. A missing contact type yields an empty
        /// ContactInformation through DefaultIfEmpty instead of failing the lookup.
        /// </summary>
        public ApplicationResponseType PrepareCustomApplicationResponse(StandardBusinessDocument std, string referenceEnvelopeId, StateCodeType stateCode)
        {
            string description = StateCodeValue.GetStateDescription(stateCode);
            ApplicationResponseType applicationResponse = new ApplicationResponseType();

            if (std != null && std.StandardBusinessDocumentHeader != null && std.StandardBusinessDocumentHeader.Sender != null && std.StandardBusinessDocumentHeader.Sender.Any())
            {
                var senderVkn = std.StandardBusinessDocumentHeader.Sender[0].ContactInformation.Where(t => t.ContactTypeIdentifier == ContactTypeIdentifierType.itIdentifier).DefaultIfEmpty(new ContactInformation()).First();
                var senderCustomerName = std.StandardBusinessDocumentHeader.Sender[0].ContactInformation.Where(t => t.ContactTypeIdentifier == ContactTypeIdentifierType.itName).DefaultIfEmpty(new ContactInformation()).First();
                applicationResponse.SenderParty = new PartyType();
                // The scheme is chosen by length: a 10-character identifier such as "1234567890"
                // is tagged VKN, and an 11-character one is tagged TCKN.
                applicationResponse.SenderParty.AddPartyIdentification(new PartyIdentificationType(senderVkn.Contact, senderVkn.Contact.Length > 10 ? "TCKN" : "VKN"));
                applicationResponse.SenderParty.PartyName = new PartyNameType { Name = new NameType1 { Value = senderCustomerName.Contact } };
                // The address parts are created but left without values.
                applicationResponse.SenderParty.PostalAddress = new AddressType();
                applicationResponse.SenderParty.PostalAddress.StreetName = new StreetNameType();
                applicationResponse.SenderParty.PostalAddress.CitySubdivisionName = new CitySubdivisionNameType();
                applicationResponse.SenderParty.PostalAddress.CityName = new CityNameType();
                applicationResponse.SenderParty.PostalAddress.PostalZone = new PostalZoneType();
                applicationResponse.SenderParty.PostalAddress.Region = new RegionType();
                applicationResponse.SenderParty.PostalAddress.Country = new CountryType();
                applicationResponse.SenderParty.PostalAddress.Country.Name = new NameType1();
            }


            if (std != null && std.StandardBusinessDocumentHeader != null && std.StandardBusinessDocumentHeader.Receiver != null && std.StandardBusinessDocumentHeader.Receiver.Any())
            {
                var receiverVkn = std.StandardBusinessDocumentHeader.Receiver[0].ContactInformation.Where(t => t.ContactTypeIdentifier == ContactTypeIdentifierType.itIdentifier).DefaultIfEmpty(new ContactInformation()).First();
                var receiverCustomerName = std.StandardBusinessDocumentHeader.Receiver[0].ContactInformation.Where(t => t.ContactTypeIdentifier == ContactTypeIdentifierType.itName).DefaultIfEmpty(new ContactInformation()).First();
                applicationResponse.ReceiverParty = new PartyType();
                applicationResponse.ReceiverParty.AddPartyIdentification(new PartyIdentificationType(receiverVkn.Contact, receiverVkn.Contact.Length > 10 ? "TCKN" : "VKN"));
                applicationResponse.ReceiverParty.PartyName = new PartyNameType { Name = new NameType1 { Value = receiverCustomerName.Contact } };
                applicationResponse.ReceiverParty.PostalAddress = new AddressType();
                applicationResponse.ReceiverParty.PostalAddress.StreetName = new StreetNameType();
                applicationResponse.ReceiverParty.PostalAddress.CitySubdivisionName = new CitySubdivisionNameType();
                applicationResponse.ReceiverParty.PostalAddress.CityName = new CityNameType();
                applicationResponse.ReceiverParty.PostalAddress.PostalZone = new PostalZoneType();
                applicationResponse.ReceiverParty.PostalAddress.Region = new RegionType();
                applicationResponse.ReceiverParty.PostalAddress.Country = new CountryType();
                applicationResponse.ReceiverParty.PostalAddress.Country.Name = new NameType1();
            }

            applicationResponse.AddDocumentResponse(new DocumentResponseType());
            applicationResponse.DocumentResponse[0].Response = new ResponseType();
            // The document-level response code is fixed at "S_APR". The state-specific code goes
            // on the line response below.
            applicationResponse.DocumentResponse[0].Response.ResponseCode = new ResponseCodeType { Value = "S_APR" };
            applicationResponse.DocumentResponse[0].Response.AddDescription(new DescriptionType { Value = "Sistem Uygulama Yaniti" });
            applicationResponse.DocumentResponse[0].DocumentReference = new DocumentReferenceType();
            applicationResponse.DocumentResponse[0].DocumentReference.ID = new IDType { Value = referenceEnvelopeId };
            applicationResponse.DocumentResponse[0].DocumentReference.IssueDate = new IssueDateType { Value = DateTime.Today };
            applicationResponse.DocumentResponse[0].DocumentReference.DocumentTypeCode = new DocumentTypeCodeType { Value = "SENDERENVELOPE" };
            applicationResponse.DocumentResponse[0].DocumentReference.DocumentType = new DocumentTypeType { Value = "SENDERENVELOPE" };

            applicationResponse.DocumentResponse[0].AddLineResponse(new LineResponseType());
            applicationResponse.DocumentResponse[0].LineResponse[0].LineReference = new LineReferenceType();
            applicationResponse.DocumentResponse[0].LineResponse[0].LineReference.LineID = new LineIDType { Value = "0" };
            applicationResponse.DocumentResponse[0].LineResponse[0].LineReference.DocumentReference = new DocumentReferenceType();
            applicationResponse.DocumentResponse[0].LineResponse[0].LineReference.DocumentReference.ID = new IDType { Value = referenceEnvelopeId };
            applicationResponse.DocumentResponse[0].LineResponse[0].LineReference.DocumentReference.IssueDate = new IssueDateType { Value = DateTime.Today };
            // The line response code is the numeric value of stateCode written as text, and its
            // description comes from StateCodeValue for the same state.
            applicationResponse.DocumentResponse[0].LineResponse[0].AddResponse(new ResponseType { ResponseCode = new ResponseCodeType { Value = ((short)stateCode).ToString() } });
            applicationResponse.DocumentResponse[0].LineResponse[0].Response[0].AddDescription(new DescriptionType { Value = description });

            // Extensions are cleared after building, so the response is returned without them.
            applicationResponse.UBLExtensions = null;
            return applicationResponse;
        }

        /// <summary>
        /// Returns the path of a newly created empty file named "efatura_&lt;guid&gt;.tmp" in the
        /// temp folder. CreateNew makes the file and the using block closes it before returning.
        /// Any failure falls back to Path.GetTempFileName, which also creates an empty file.
        /// </summary>
        public string GetTempFileName()
        {
            try
            {
                var tempFile = Path.Combine(Path.GetTempPath(), $"efatura_{Guid.NewGuid()}.tmp");
                if (File.Exists(tempFile)) File.Delete(tempFile);

                using (var oTempStream = new FileStream(tempFile, FileMode.CreateNew))
                {
                    return tempFile;
                }
            }
            catch (Exception)
            {
                return Path.GetTempFileName();
            }

        }

        /// <summary>
        /// Never throws. An invalid signature and any failure while parsing or verifying are each
        /// written to the log with their own message, both keyed by zarfId and uuid.
        /// </summary>
        public void ValidateSignature(string signedXml, string zarfId, string uuid)
        {
            try
            {
                var xmlDocument = new XmlDocument { PreserveWhitespace = true };
                //Since the elements of the xml node should not be containing any whitespace signature gets invalidated!
                XmlReaderSettings settings = new XmlReaderSettings { IgnoreWhitespace = true };
                XmlParserContext context = new XmlParserContext(null, null, "", XmlSpace.Preserve);
                // The reader drops whitespace-only nodes while the document keeps what the reader
                // passes on, so indentation between elements does not change the signed content
                // being checked.
                using (XmlReader reader = XmlReader.Create(new StringReader(signedXml), settings, context))
                {
                    xmlDocument.Load(reader);
                }
                using (SignatureVerifier.SignatureVerifier verifier = new SignatureVerifier.SignatureVerifier(xmlDocument))
                {
                    var verificationResults = verifier.Verify();
                    // One Nok result among all the signatures is enough to log the envelope as
                    // badly signed.
                    if (verificationResults.Any(t => t.Status == SignatureVerifier.VerificationStatus.Nok))
                    {
                        InsertLog(string.Format("{0} ZARFID HATALI IMZA ({1} UUID)", zarfId, uuid));
                    }
                }
            }
            catch
            {
                InsertLog(string.Format("{0} ZARFID Error on signature validation ({1} UUID)", zarfId, uuid));
            }
        }

        /// <summary>
        /// Returns the last tail_length characters, or the whole source when it is not longer than
        /// that. For example, "ABCDEF" with 3 gives "DEF". A negative tail_length makes Substring
        /// start past the end and throw.
        /// </summary>
        public string GetLast(string source, int tail_length)
        {
            if (tail_length >= source.Length)
                return source;
            return source.Substring(source.Length - tail_length);
        }

        /// <summary>
        /// Returns the outer XML of the element whose cbc:UUID, or failing that cbc:ID, equals uuid
        /// ignoring ASCII case. An id of 0, a missing envelope or no match gives an empty string.
        /// uuid must not be null.
        /// </summary>
        public string GetXmlByZarfInckeynoAndUuid(int zarfInckeyno, string uuid)
        {
            if (zarfInckeyno == 0)
                return string.Empty;

            EFatZarfRepository eFatZarfRepository = new EFatZarfRepository();
            TBLEFATZARF tblEfatZarf = eFatZarfRepository.GetEnvelopeXml(zarfInckeyno);
            if (tblEfatZarf == null)
            {
                return string.Empty;
            }

            // Load xml and build namespace manager
            XmlDocument xdocument = new XmlDocument { PreserveWhitespace = true };
            xdocument.LoadXml(tblEfatZarf.ConvertXmlBytesToXmlVeri());

            var nsmgr = new XmlNamespaceManager(xdocument.NameTable);
            nsmgr.AddNamespace("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");

            // translate lowercases only A to Z in the node text, and uuid is lowercased before
            // being compared, so "AB12" matches "ab12". Only the first match in document order is
            // used, and its parent is the document returned.
            var uuidNode = xdocument.SelectSingleNode(
                string.Format(
                    "//cbc:UUID[translate(text(), 'ABCDEFGHIJKLMNOPQRSTUVWXYZ','abcdefghijklmnopqrstuvwxyz')='{0}']",
                    uuid.ToLowerInvariant()), nsmgr);
            var invoice = uuidNode != null && uuidNode.ParentNode != null ? uuidNode.ParentNode.OuterXml : string.Empty;
            if (!string.IsNullOrEmpty(invoice))
            {
                return invoice;
            }

            //UUID olarak Id değerine de baktırıyoruz. E-Arşiv için müşteri tarafında UUID verilse E-Arşiv Gönderim zarfında ID oluyor.
            uuidNode = xdocument.SelectSingleNode(
                string.Format(
                "//cbc:ID[translate(text(), 'ABCDEFGHIJKLMNOPQRSTUVWXYZ','abcdefghijklmnopqrstuvwxyz')='{0}']",
                uuid.ToLowerInvariant()), nsmgr);
            // An ID match can hit any element with a cbc:ID in the envelope, so the parent
            // returned here is whatever contains the first such ID.
            if (uuidNode == null || uuidNode.ParentNode == null)
            {
                return string.Empty;
            }
            return uuidNode.ParentNode.OuterXml;
        }

        /// <summary>
        /// Same search as GetXmlByZarfInckeynoAndUuid, but the envelope is found by its ZARFID
        /// text. SaveInvoiceZip uses it when an invoice has no stored XML.
        /// </summary>
        public string GetXmlByZarfIdAndUuid(string zarfId, string uuid)
        {
            if (string.IsNullOrEmpty(zarfId))
                return string.Empty;

            EFatZarfRepository eFatZarfRepository = new EFatZarfRepository();
            TBLEFATZARF tblEfatZarf = eFatZarfRepository.GetEnvelopeXmlByZarfId(zarfId);
            if (tblEfatZarf == null)
            {
                return string.Empty;
            }

            XmlDocument xdocument = new XmlDocument { PreserveWhitespace = true };
            xdocument.LoadXml(tblEfatZarf.ConvertXmlBytesToXmlVeri());

            var nsmgr = new XmlNamespaceManager(xdocument.NameTable);
            nsmgr.AddNamespace("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");

            var uuidNode = xdocument.SelectSingleNode(string.Format("//cbc:UUID[translate(text(), 'ABCDEFGHIJKLMNOPQRSTUVWXYZ','abcdefghijklmnopqrstuvwxyz')='{0}']", uuid.ToLowerInvariant()), nsmgr);
            var invoice = uuidNode == null || uuidNode.ParentNode == null ? string.Empty : uuidNode.ParentNode.OuterXml;
            if (!string.IsNullOrEmpty(invoice))
            {
                return invoice;
            }

            //UUID olarak Id değerine de baktırıyoruz. E-Arşiv için müşteri tarafında UUID verilse E-Arşiv Gönderim zarfında ID oluyor.
            uuidNode = xdocument.SelectSingleNode(string.Format(
                "//cbc:ID[translate(text(), 'ABCDEFGHIJKLMNOPQRSTUVWXYZ','abcdefghijklmnopqrstuvwxyz')='{0}']",
                uuid.ToLowerInvariant()), nsmgr);
            if (uuidNode == null || uuidNode.ParentNode == null)
            {
                return string.Empty;
            }
            return uuidNode.ParentNode.OuterXml;
        }

        /// <summary>
        /// Returns the whole envelope XML for a ZARFID, or an empty string when the id is empty or
        /// no envelope is found.
        /// </summary>
        public string GetEnvelopeXmlByZarfId(string zarfId)
        {
            if (string.IsNullOrEmpty(zarfId))
                return string.Empty;

            EFatZarfRepository eFatZarfRepository = new EFatZarfRepository();
            var envelope = eFatZarfRepository.GetEnvelopeXmlByZarfId(zarfId);
            return envelope != null ? envelope.ConvertXmlBytesToXmlVeri() : string.Empty;
        }

        /// <summary>
        /// Returns the whole envelope XML by its key. A key of 0 returns an empty string without
        /// querying the database.
        /// </summary>
        public string GetEnvelopeXmlByZarfInckeyno(int zarfInckeyno)
        {
            if (zarfInckeyno == 0)
                return string.Empty;

            EFatZarfRepository eFatZarfRepository = new EFatZarfRepository();
            var envelope = eFatZarfRepository.GetEnvelopeXml(zarfInckeyno);
            return envelope != null ? envelope.ConvertXmlBytesToXmlVeri() : string.Empty;
        }
    }
}
