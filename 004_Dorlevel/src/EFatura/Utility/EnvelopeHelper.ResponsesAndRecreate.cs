/*
 * Builds a system application response for a received envelope, unpacks zipped document payloads
 * into insert-request objects, and rebuilds records for a stored envelope or a single stored
 * document. PrepareApplicationResponse reads the envelope header and the first invoice in the
 * package, then reverses the roles: the header's Sender becomes the response's ReceiverParty and
 * the header's Receiver becomes its SenderParty, each tagged VKN or TCKN. The three Get...Request
 * methods share one unpacking pattern: they take the first XML entry as a string and the first
 * XSLT entry as raw bytes. The ReCreate methods load stored rows through repositories and
 * deserialize each row's stored XML into an InvoiceType or a DespatchAdviceType. They gather these
 * into an InsertEnvelopeResult keyed by the deserialized document and return whatever string
 * CreateMasAndKalem or CreateMasAndKalemForDespatch produces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EFatura.Enums;
using Dorlevel.EFatura.Common;
using Dorlevel.EFatura.DataObjects;
using Dorlevel.EFatura.DataObjects.Repository;
using Dorlevel.EFatura.Envelope;
using Dorlevel.EFatura.MainDoc;
using Dorlevel.EFatura.Utility;

namespace EFatura.Utility
{
    public partial class EnvelopeHelper
    {
        /// <summary>
        /// Returns a single-document, single-line response for the envelope. It reports the
        /// request's StateCode and StateDesc against the envelope's InstanceIdentifier, dated
        /// today.
        /// </summary>
        public ApplicationResponseType PrepareApplicationResponse(InsertEnvelopeRequest request)
        {
            // This UUID becomes the ID of both the document-level and the line-level
            // DocumentReference. It is read outside the try block, so a missing header here is not
            // swallowed.
            string uuid = request.StandardBusinessDocument.StandardBusinessDocumentHeader
                .DocumentIdentification.InstanceIdentifier;
            StateCodeType stateCodeType = request.StateCode;
            // A null or empty StateDesc falls back to the standard description for the state code.
            // A non-empty description is used unchanged.
            string stateDesc = string.IsNullOrEmpty(request.StateDesc)
                ? StateCodeValue.GetStateDescription(stateCodeType)
                : request.StateDesc;
            // These defaults stay in place when no VKN or TCKN scheme can be found, or when
            // detection throws. The sender type ends up on the response's SenderParty, which
            // stands for the original receiver. The receiver type ends up on ReceiverParty, which
            // stands for the original sender.
            string savedSenderCustomerType = "VKN";
            string savedReceiverCustomerType = "VKN";

            // Any exception while detecting the schemes is swallowed. Values already assigned keep
            // them, and the rest stay at "VKN", so building the response continues regardless.
            try
            {
                // The outer test matches only elements whose runtime type is exactly InvoiceType.
                // OfType below also accepts subclasses. Only the first invoice is examined.
                if (request.PackageElements.Any(t => t.GetType() == typeof(InvoiceType)))
                {
                    var invoices = request.PackageElements.OfType<InvoiceType>();

                    if (invoices.Any())
                    {
                        var invoice = invoices.First();

                        if (invoice.AccountingCustomerParty != null &&
                            invoice.AccountingCustomerParty.Party != null &&
                            invoice.AccountingCustomerParty.Party.PartyIdentification != null &&
                            invoice.AccountingCustomerParty.Party.PartyIdentification.Any())
                        {
                            // Keeps identifications whose schemeID is VKN or TCKN in any letter
                            // case. The first match's schemeID is copied as written, so "tckn"
                            // stays lowercase. With no match, the "VKN" default stands.
                            var partyIdentifications = invoice.AccountingCustomerParty.Party.PartyIdentification
                                .Where(t => t.ID.schemeID.Equals("VKN", StringComparison.InvariantCultureIgnoreCase) ||
                                            t.ID.schemeID.Equals("TCKN", StringComparison.InvariantCultureIgnoreCase));
                            savedSenderCustomerType = partyIdentifications.Any()
                                ? partyIdentifications.First().ID.schemeID
                                : savedSenderCustomerType;
                        }
                        else if (request.StandardBusinessDocument != null &&
                                 request.StandardBusinessDocument.StandardBusinessDocumentHeader != null &&
                                 request.StandardBusinessDocument.StandardBusinessDocumentHeader.Receiver != null &&
                                 request.StandardBusinessDocument.StandardBusinessDocumentHeader.Receiver.Any())
                        {
                            // Used when the invoice has no customer identifications: the header's
                            // first Receiver is read instead. If that Receiver has no itIdentifier
                            // contact, a new ContactInformation stands in. A Contact longer than
                            // 10 characters gives TCKN, and 10 or fewer gives VKN. For example, 11
                            // characters yields TCKN, while 10 characters yields VKN.
                            savedSenderCustomerType = request.StandardBusinessDocument
                                .StandardBusinessDocumentHeader
                                .Receiver[0].ContactInformation
                                .Where(t => t.ContactTypeIdentifier == ContactTypeIdentifierType.itIdentifier)
                                .DefaultIfEmpty(new ContactInformation()).First().Contact.Length > 10
                                ? "TCKN"
                                : "VKN";
                        }

                        // The supplier party of the invoice decides the receiver type, because the
                        // response is addressed back to the original sender.
                        if (invoice.AccountingSupplierParty != null &&
                            invoice.AccountingSupplierParty.Party != null &&
                            invoice.AccountingSupplierParty.Party.PartyIdentification != null &&
                            invoice.AccountingSupplierParty.Party.PartyIdentification.Any())
                        {
                            var partyIdentifications = invoice.AccountingSupplierParty.Party.PartyIdentification
                                .Where(t => t.ID.schemeID.Equals("VKN", StringComparison.InvariantCultureIgnoreCase) ||
                                            t.ID.schemeID.Equals("TCKN", StringComparison.InvariantCultureIgnoreCase));
                            savedReceiverCustomerType = partyIdentifications.Any()
                                ? partyIdentifications.First().ID.schemeID
                                : savedReceiverCustomerType;
                        }
                        else if (request.StandardBusinessDocument != null &&
                                 request.StandardBusinessDocument.StandardBusinessDocumentHeader != null &&
                                 request.StandardBusinessDocument.StandardBusinessDocumentHeader.Sender != null &&
                                 request.StandardBusinessDocument.StandardBusinessDocumentHeader.Sender.Any())
                        {
                            // Used when the invoice has no supplier identifications: the header's
                            // first Sender is read. The same rule applies: more than 10 characters
                            // in the identifier contact means TCKN, otherwise VKN.
                            savedReceiverCustomerType = request.StandardBusinessDocument
                                .StandardBusinessDocumentHeader
                                .Sender[0].ContactInformation
                                .Where(t => t.ContactTypeIdentifier == ContactTypeIdentifierType.itIdentifier)
                                .DefaultIfEmpty(new ContactInformation()).First().Contact.Length > 10
                                ? "TCKN"
                                : "VKN";
                        }
                    }
                }
                else
                {
                    // With no exact InvoiceType in the package, only the envelope header is
                    // consulted. The same more-than-10-characters rule applies to Receiver[0] for
                    // the sender type and to Sender[0] for the receiver type.
                    if (request.StandardBusinessDocument != null &&
                        request.StandardBusinessDocument.StandardBusinessDocumentHeader != null &&
                        request.StandardBusinessDocument.StandardBusinessDocumentHeader.Receiver != null &&
                        request.StandardBusinessDocument.StandardBusinessDocumentHeader.Receiver.Any())
                    {
                        savedSenderCustomerType = request.StandardBusinessDocument.StandardBusinessDocumentHeader
                            .Receiver[0].ContactInformation
                            .Where(t => t.ContactTypeIdentifier == ContactTypeIdentifierType.itIdentifier)
                            .DefaultIfEmpty(new ContactInformation()).First().Contact.Length > 10
                            ? "TCKN"
                            : "VKN";
                    }

                    if (request.StandardBusinessDocument != null &&
                        request.StandardBusinessDocument.StandardBusinessDocumentHeader != null &&
                        request.StandardBusinessDocument.StandardBusinessDocumentHeader.Sender != null &&
                        request.StandardBusinessDocument.StandardBusinessDocumentHeader.Sender.Any())
                    {
                        savedReceiverCustomerType = request.StandardBusinessDocument.StandardBusinessDocumentHeader
                            .Sender[0].ContactInformation
                            .Where(t => t.ContactTypeIdentifier == ContactTypeIdentifierType.itIdentifier)
                            .DefaultIfEmpty(new ContactInformation()).First().Contact.Length > 10
                            ? "TCKN"
                            : "VKN";
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }

            // Fixes UBL version 2.1, customization TR1.2 and the schema location for every
            // response built here.
            var applicationResponse = new ApplicationResponseType
            {
                UBLVersionID = {Value = "2.1"},
                CustomizationID = {Value = "TR1.2"},
                xsiSchemaLocation =
                    "urn:oasis:names:specification:ubl:schema:xsd:ApplicationResponse-2  ../xsdrt/maindoc/UBL-ApplicationResponse-2.1.xsd"
            };

            // ReceiverParty is filled only when the header lists at least one Sender. Only the
            // first Sender is used.
            if (request.StandardBusinessDocument != null &&
                request.StandardBusinessDocument.StandardBusinessDocumentHeader != null &&
                request.StandardBusinessDocument.StandardBusinessDocumentHeader.Sender != null &&
                request.StandardBusinessDocument.StandardBusinessDocumentHeader.Sender.Any())
            {
                // The itIdentifier contact supplies the party identification and the itName
                // contact supplies the party name. Either falls back to a new ContactInformation
                // when no entry of that type exists.
                var receiverContactInformationUrn = request.StandardBusinessDocument.StandardBusinessDocumentHeader
                    .Sender[0].ContactInformation
                    .Where(t => t.ContactTypeIdentifier == ContactTypeIdentifierType.itIdentifier)
                    .DefaultIfEmpty(new ContactInformation()).First();
                var receiverContactInformationAlias = request.StandardBusinessDocument.StandardBusinessDocumentHeader
                    .Sender[0].ContactInformation
                    .Where(t => t.ContactTypeIdentifier == ContactTypeIdentifierType.itName)
                    .DefaultIfEmpty(new ContactInformation()).First();

                applicationResponse.ReceiverParty = new PartyType();
                applicationResponse.ReceiverParty.AddPartyIdentification(new PartyIdentificationType(
                    receiverContactInformationUrn.Contact,
                    savedReceiverCustomerType));
                applicationResponse.ReceiverParty.PartyName = new PartyNameType
                {
                    Name = new NameType1 {Value = receiverContactInformationAlias.Contact}
                };
                // Every address element, down to the country name, is instantiated with no value,
                // so each element object is present even though the header carries no address
                // data.
                applicationResponse.ReceiverParty.PostalAddress = new AddressType();
                applicationResponse.ReceiverParty.PostalAddress.StreetName = new StreetNameType();
                applicationResponse.ReceiverParty.PostalAddress.CitySubdivisionName =
                    new CitySubdivisionNameType();
                applicationResponse.ReceiverParty.PostalAddress.CityName = new CityNameType();
                applicationResponse.ReceiverParty.PostalAddress.PostalZone = new PostalZoneType();
                applicationResponse.ReceiverParty.PostalAddress.Region = new RegionType();
                applicationResponse.ReceiverParty.PostalAddress.Country = new CountryType();
                applicationResponse.ReceiverParty.PostalAddress.Country.Name = new NameType1();
            }

            // SenderParty mirrors the block above but is taken from the header's first Receiver,
            // the party now answering. It is tagged with the sender customer type detected
            // earlier.
            if (request.StandardBusinessDocument != null &&
                request.StandardBusinessDocument.StandardBusinessDocumentHeader != null &&
                request.StandardBusinessDocument.StandardBusinessDocumentHeader.Receiver != null &&
                request.StandardBusinessDocument.StandardBusinessDocumentHeader.Receiver.Any())
            {
                var senderContactInformationUrn = request.StandardBusinessDocument.StandardBusinessDocumentHeader
                    .Receiver[0].ContactInformation
                    .Where(t => t.ContactTypeIdentifier == ContactTypeIdentifierType.itIdentifier)
                    .DefaultIfEmpty(new ContactInformation()).First();
                var senderContactInformationAlias = request.StandardBusinessDocument.StandardBusinessDocumentHeader
                    .Receiver[0].ContactInformation
                    .Where(t => t.ContactTypeIdentifier == ContactTypeIdentifierType.itName)
                    .DefaultIfEmpty(new ContactInformation()).First();

                applicationResponse.SenderParty = new PartyType();
                applicationResponse.SenderParty.AddPartyIdentification(new PartyIdentificationType(
                    senderContactInformationUrn.Contact,
                    savedSenderCustomerType));
                applicationResponse.SenderParty.PartyName = new PartyNameType
                {
                    Name = new NameType1 {Value = senderContactInformationAlias.Contact}
                };
                applicationResponse.SenderParty.PostalAddress = new AddressType();
                applicationResponse.SenderParty.PostalAddress.StreetName = new StreetNameType();
                applicationResponse.SenderParty.PostalAddress.CitySubdivisionName =
                    new CitySubdivisionNameType();
                applicationResponse.SenderParty.PostalAddress.CityName = new CityNameType();
                applicationResponse.SenderParty.PostalAddress.PostalZone = new PostalZoneType();
                applicationResponse.SenderParty.PostalAddress.Region = new RegionType();
                applicationResponse.SenderParty.PostalAddress.Country = new CountryType();
                applicationResponse.SenderParty.PostalAddress.Country.Name = new NameType1();
            }

            // Exactly one DocumentResponse is created, so index 0 below is always that entry. It
            // carries the fixed code S_APR with a fixed description.
            applicationResponse.AddDocumentResponse(new DocumentResponseType());
            applicationResponse.DocumentResponse[0].Response = new ResponseType();
            applicationResponse.DocumentResponse[0].Response.ResponseCode = new ResponseCodeType {Value = "S_APR"};
            applicationResponse.DocumentResponse[0].Response.AddDescription(new DescriptionType
            {
                Value = "Sistem Uygulama Yaniti"
            });
            // The document reference points at the envelope UUID with today's date and the type
            // SENDERENVELOPE, both in the code and the name field.
            applicationResponse.DocumentResponse[0].DocumentReference = new DocumentReferenceType();
            applicationResponse.DocumentResponse[0].DocumentReference.ID = new IDType {Value = uuid};
            applicationResponse.DocumentResponse[0].DocumentReference.IssueDate =
                new IssueDateType {Value = DateTime.Today};
            applicationResponse.DocumentResponse[0].DocumentReference.DocumentTypeCode =
                new DocumentTypeCodeType {Value = "SENDERENVELOPE"};
            applicationResponse.DocumentResponse[0].DocumentReference.DocumentType =
                new DocumentTypeType {Value = "SENDERENVELOPE"};
            // One LineResponse with LineID "0" is created. It references the same envelope UUID
            // and today's date.
            applicationResponse.DocumentResponse[0].AddLineResponse(new LineResponseType());
            applicationResponse.DocumentResponse[0].LineResponse[0].LineReference = new LineReferenceType();
            applicationResponse.DocumentResponse[0].LineResponse[0].LineReference.LineID =
                new LineIDType {Value = "0"};
            applicationResponse.DocumentResponse[0].LineResponse[0].LineReference.DocumentReference =
                new DocumentReferenceType();
            applicationResponse.DocumentResponse[0].LineResponse[0].LineReference.DocumentReference.ID =
                new IDType {Value = uuid};
            applicationResponse.DocumentResponse[0].LineResponse[0].LineReference.DocumentReference.IssueDate =
                new IssueDateType {Value = DateTime.Today};
            // The line response code is the state code's numeric value as text. For example, an
            // enum member whose underlying value is 1200 becomes "1200".
            applicationResponse.DocumentResponse[0].LineResponse[0].AddResponse(new ResponseType
            {
                ResponseCode = new ResponseCodeType {Value = ((short) stateCodeType).ToString()}
            });
            // The chosen state description is attached to the line's response, not to the
            // document-level response.
            applicationResponse.DocumentResponse[0].LineResponse[0].Response[0].AddDescription(new DescriptionType
            {
                Value = stateDesc
            });

            // UBLExtensions is set to null explicitly, so the returned response carries no
            // extensions object.
            applicationResponse.UBLExtensions = null;

            return applicationResponse;
        }


        /// <summary>
        /// Unpacks a zipped envelope payload. An archive with no entries returns a new request with
        /// neither XmlString nor XsltBytes assigned.
        /// </summary>
        public InsertEnvelopeRequest GetInsertEnvelopeRequest(byte[] documentRequest)
        {
            var returnEnvelopeRequest = new InsertEnvelopeRequest();

            var documentZipContents = ZipOperations.ExtractAll(documentRequest);

            if (!documentZipContents.Any())
            {
                return returnEnvelopeRequest;
            }

            // Only the first XML entry is used. If there is none, the ContentBytes of a new
            // ZipContent are passed to the string conversion instead.
            returnEnvelopeRequest.XmlString =
                Conversions.XmlByteArrayToString(documentZipContents.Where(t => t.Type == ZipContentType.Xml)
                    .DefaultIfEmpty(new ZipContent()).First().ContentBytes);
            // The first XSLT entry is kept as raw bytes. If there is none, the ContentBytes of a
            // new ZipContent are assigned.
            returnEnvelopeRequest.XsltBytes =
                documentZipContents.Where(t => t.Type == ZipContentType.Xslt)
                    .DefaultIfEmpty(new ZipContent()).First()
                    .ContentBytes;

            return returnEnvelopeRequest;
        }

        /// <summary>
        /// Unpacks an invoice payload using the same first-XML and first-XSLT rules as
        /// GetInsertEnvelopeRequest. It returns an InsertInvoiceRequest, and an empty archive
        /// yields an unfilled one.
        /// </summary>
        public InsertInvoiceRequest GetInsertInvoiceRequest(byte[] documentRequest)
        {
            var returnEnvelopeRequest = new InsertInvoiceRequest();

            var documentZipContents = ZipOperations.ExtractAll(documentRequest);

            if (!documentZipContents.Any())
            {
                return returnEnvelopeRequest;
            }

            returnEnvelopeRequest.XmlString =
                Conversions.XmlByteArrayToString(documentZipContents.Where(t => t.Type == ZipContentType.Xml)
                    .DefaultIfEmpty(new ZipContent()).First().ContentBytes);
            returnEnvelopeRequest.XsltBytes =
                documentZipContents.Where(t => t.Type == ZipContentType.Xslt)
                    .DefaultIfEmpty(new ZipContent()).First()
                    .ContentBytes;

            return returnEnvelopeRequest;
        }

        /// <summary>
        /// Unpacks a despatch payload using the same extraction rules, filling an
        /// InsertDespatchRequest. An empty archive yields an unfilled request.
        /// </summary>
        public InsertDespatchRequest GetInsertDespatchRequest(byte[] documentRequest)
        {
            var returnEnvelopeRequest = new InsertDespatchRequest();

            var documentZipContents = ZipOperations.ExtractAll(documentRequest);

            if (!documentZipContents.Any())
            {
                return returnEnvelopeRequest;
            }

            returnEnvelopeRequest.XmlString =
                Conversions.XmlByteArrayToString(documentZipContents.Where(t => t.Type == ZipContentType.Xml)
                    .DefaultIfEmpty(new ZipContent()).First().ContentBytes);
            returnEnvelopeRequest.XsltBytes =
                documentZipContents.Where(t => t.Type == ZipContentType.Xslt)
                    .DefaultIfEmpty(new ZipContent()).First()
                    .ContentBytes;

            return returnEnvelopeRequest;
        }

        /// <summary>
        /// Rebuilds records for every document of one stored envelope, identified by its key. If no
        /// documents are stored for it, the method returns an empty string without calling either
        /// builder.
        /// </summary>
        public string ReCreateMasAndKalem(int zarfInckeyno)
        {
            var repository = new EFatZarfRepository();

            // The repository returns the envelope's documents and, through the out parameter, the
            // profile id that picks the despatch or invoice path below.
            TBLEFATURA[] invoices  =repository.GetEnvelopeInvoices(zarfInckeyno, out byte profileId);

            if (invoices == null || !invoices.Any())
            {
                return string.Empty;
            }

            // The envelope row is loaded separately by key. IoType starts as the first row's
            // FTIRSIP and is replaced once any row passes the direction filter.
            var invoiceTransferringModel = new InsertEnvelopeResult
            {
                InvoiceItems = new Dictionary<InvoiceType, TBLEFATURA>(),
                DespatchItems = new Dictionary<DespatchAdviceType, TBLEFATURA>(),
                Zarf = EFaturaRepository.GetEnvelopeWithInckeyNo(zarfInckeyno),
                IoType = invoices.First().FTIRSIP
            };

            // The profile id from the document query overwrites the one stored on the envelope row
            // before the builders see it.
            invoiceTransferringModel.Zarf.PROFILEID = profileId;

            // Profile 4 takes the despatch path, and the method returns without reaching the
            // invoice loop. An envelope with TIP 1 accepts rows with FTIRSIP "3" or "8", and TIP 2
            // accepts "4". Other rows are skipped.
            if (profileId == 4)
            {
                foreach (TBLEFATURA invoice in invoices)
                {
                    if ((invoiceTransferringModel.Zarf.TIP == 1 &&
                         (invoice.FTIRSIP == "3" ||
                          invoice.FTIRSIP == "8")) ||
                        (invoiceTransferringModel.Zarf.TIP == 2 &&
                         invoice.FTIRSIP == "4"))
                    {
                        // IoType becomes "1" for TIP 1 and "2" for TIP 2. TIP is the same for
                        // every row, so every matching row assigns the same value.
                        invoiceTransferringModel.IoType =
                            invoiceTransferringModel.Zarf.TIP == 1
                                ? "1"
                                : "2";

                        // Each accepted row's XML is fetched by envelope key and document UUID and
                        // deserialized. The deserialized object is the dictionary key, and the row
                        // is its value.
                        var despatchAdvice =
                            (DespatchAdviceType) Serialization.DeSerializeObject(
                                GetXmlByZarfInckeynoAndUuid(zarfInckeyno, invoice.UUID),
                                typeof(DespatchAdviceType));
                        invoiceTransferringModel.DespatchItems.Add(despatchAdvice, invoice);
                    }
                }

                return CreateMasAndKalemForDespatch(invoiceTransferringModel);
            }

            // Other profiles are treated as invoices. TIP 1 accepts FTIRSIP "1", "3" or "P", and
            // TIP 2 accepts "2". So "3" counts as a despatch row under profile 4 and as an invoice
            // row otherwise.
            foreach (TBLEFATURA invoice in invoices)
            {
                if ((invoiceTransferringModel.Zarf.TIP == 1 &&
                     (invoice.FTIRSIP == "1" ||
                      invoice.FTIRSIP == "3" ||
                      invoice.FTIRSIP == "P")) ||
                    (invoiceTransferringModel.Zarf.TIP == 2 &&
                     invoice.FTIRSIP == "2"))
                {
                    invoiceTransferringModel.IoType =
                        invoiceTransferringModel.Zarf.TIP == 1
                            ? "1"
                            : "2";

                    // Each accepted invoice row's XML is fetched by envelope key and UUID and
                    // deserialized to InvoiceType before being paired with its row.
                    var item = (InvoiceType) Serialization.DeSerializeObject(
                        GetXmlByZarfInckeynoAndUuid(zarfInckeyno, invoice.UUID),
                        typeof(InvoiceType));
                    invoiceTransferringModel.InvoiceItems.Add(item, invoice);
                }
            }

            return CreateMasAndKalem(invoiceTransferringModel);
        }

        /// <summary>
        /// Rebuilds records for one stored invoice. An unknown key returns a message containing
        /// that key instead of the builder's result; for example, key 42 yields "42 INCKEYNO ...".
        /// </summary>
        public string ReCreateMasAndKalemFromInvoice(int efaturaInckeyno, byte profileId)
        {
            var repository = new EFatRepository();
            var invoice = repository.GetInvoice(efaturaInckeyno);

            if (invoice == null)
            {
                return $"{efaturaInckeyno} INCKEYNO degerine sahip efatura bulunamadi";
            }

            // The envelope is a new row holding only the given profile id and the invoice's
            // ZARFID, not a copy loaded from the database. IoType is taken straight from FTIRSIP
            // with no TIP mapping. DespatchItems is left unset.
            var invoiceTransferringModel = new InsertEnvelopeResult
            {
                InvoiceItems = new Dictionary<InvoiceType, TBLEFATURA>(),
                Zarf = new TBLEFATZARF
                {
                    PROFILEID = profileId,
                    ZARFID = invoice.ZARFID
                },
                IoType = invoice.FTIRSIP
            };

            // XML stored on the row itself is preferred. Only when XMLVERI is null or empty is it
            // looked up by envelope id and UUID.
            var item = (InvoiceType) Serialization.DeSerializeObject(
                string.IsNullOrEmpty(invoice.XMLVERI) ? GetXmlByZarfIdAndUuid(invoice.ZARFID, invoice.UUID) : invoice.XMLVERI,
                typeof(InvoiceType));
            invoiceTransferringModel.InvoiceItems.Add(item, invoice);

            return CreateMasAndKalem(invoiceTransferringModel);
        }

        /// <summary>
        /// Works like ReCreateMasAndKalemFromInvoice but deserializes a DespatchAdviceType and
        /// hands it to the despatch builder. InvoiceItems is left unset, and an unknown key returns
        /// the same not-found message.
        /// </summary>
        public string ReCreateMasAndKalemFromDespatch(int efaturaInckeyno, byte profileId)
        {
            var repository = new EFatRepository();
            var invoice = repository.GetInvoice(efaturaInckeyno);

            if (invoice == null)
            {
                return $"{efaturaInckeyno} INCKEYNO degerine sahip efatura bulunamadi";
            }

            var invoiceTransferringModel = new InsertEnvelopeResult
            {
                DespatchItems = new Dictionary<DespatchAdviceType, TBLEFATURA>(),
                Zarf = new TBLEFATZARF
                {
                    PROFILEID = profileId,
                    ZARFID = invoice.ZARFID
                },
                IoType = invoice.FTIRSIP
            };

            // As with invoices, non-empty XMLVERI on the row wins over the lookup by envelope id
            // and UUID.
            var despatchAdvice = (DespatchAdviceType) Serialization.DeSerializeObject(
                string.IsNullOrEmpty(invoice.XMLVERI) ? GetXmlByZarfIdAndUuid(invoice.ZARFID, invoice.UUID) : invoice.XMLVERI,
                typeof(DespatchAdviceType));
            invoiceTransferringModel.DespatchItems.Add(despatchAdvice, invoice);

            return CreateMasAndKalemForDespatch(invoiceTransferringModel);
        }
    }
}
