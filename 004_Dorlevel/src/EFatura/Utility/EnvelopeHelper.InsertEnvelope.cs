/*
 * Converts one incoming standard business document envelope into database rows and stores them
 * with one repository call: an envelope row, response rows (with line items for receipt advices),
 * and invoice or despatch rows. The sender name and tax identifier are first read from the header
 * contact information as fallbacks, and the package profile is mapped to a numeric code. An
 * envelope id already stored for the same branch and direction raises an exception before any row
 * is built. Each package element is then handled by its exact runtime type, and an invoice or
 * despatch with no ID returns early without storing anything. After the insert, XML payloads are
 * cleared and each parsed invoice and despatch is paired with its saved row by UUID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using EFatura.Enums;
using Dorlevel.EFatura.Common;
using Dorlevel.EFatura.DataObjects;
using Dorlevel.EFatura.DataObjects.Repository;
using Dorlevel.EFatura.Envelope;
using Dorlevel.EFatura.MainDoc;
using Dorlevel.EFatura.Service;
using Dorlevel.Framework.Utils.Extensions;

namespace EFatura.Utility
{
    public partial class EnvelopeHelper
    {
        /// <summary>
        /// Inserts the envelope.
        /// </summary>
        public InsertEnvelopeResult InsertEnvelope(InsertEnvelopeRequest request, short branchCode)
        {
            var doc = request.StandardBusinessDocument;
            // Flattens the contact entries of every sender in the header and keeps those of type
            // itName; the first one's Contact becomes the institution-name fallback, or an empty
            // string when there is none.
            var contactInformations =
                doc.StandardBusinessDocumentHeader.Sender.Select(r => new { Partner = r, r.ContactInformation })
                    .SelectMany(a => a.ContactInformation, (a, x) => new { a, x })
                    .Where(a => a.x.ContactTypeIdentifier == ContactTypeIdentifierType.itName).Select(a => a.x);
            // Reuses the sequence if it is already an array, otherwise materializes it once so Any
            // and First below do not run the query twice.
            var contactInformationsList = contactInformations as ContactInformation[] ?? contactInformations.ToArray();
            var contactInformationKurum = contactInformationsList.Any() ? contactInformationsList.First().Contact : string.Empty;



            // Same flattening as above but for itIdentifier entries; the first Contact is the
            // fallback sender tax number used when a document carries no VKN or TCKN
            // identification.
            var contactInformationsVKN =
            doc.StandardBusinessDocumentHeader.Sender.Select(r => new { Partner = r, r.ContactInformation })
                .SelectMany(a => a.ContactInformation, (a, x) => new { a, x })
                .Where(a => a.x.ContactTypeIdentifier == ContactTypeIdentifierType.itIdentifier).Select(a => a.x);
            var contactInformationsListVKN = contactInformationsVKN as ContactInformation[] ?? contactInformationsVKN.ToArray();
            var contactInformationVKN = contactInformationsListVKN.Any() ? contactInformationsListVKN.First().Contact : string.Empty;

            // packageType stays empty when there are no package elements; the empty string then
            // matches none of the profile names below and maps to "3".
            var packageType = string.Empty;
            var note = string.Empty;
            // Later decides whether an HKS profile also sets the despatch note on the envelope.
            var isDespTypeFound = false;

            if (request.PackageElements != null && request.PackageElements.Count > 0)
            {
                foreach (var element in request.PackageElements)
                {
                    // The match is on the exact runtime type, so subclasses are not counted; the
                    // profile is always taken from the first despatch advice in the list, so with
                    // several despatch advices only the first one's profile is used.
                    if (element.GetType() == typeof(DespatchAdviceType))
                    {

                        packageType = ((DespatchAdviceType)request.PackageElements.Where(t => t.GetType() == typeof(DespatchAdviceType))
                            .DefaultIfEmpty(new DespatchAdviceType
                            {
                                ProfileID = new ProfileIDType("TEMELIRSALIYE")
                            }).First()).ProfileID.Value;

                        isDespTypeFound = true;
                    }
                }

                // Runs when no despatch advice supplied a profile; if there is no invoice either,
                // the default supplies TEMELFATURA, so a package holding only responses maps to
                // "0".
                if (packageType == string.Empty)
                {
                    packageType = ((InvoiceType)request.PackageElements.Where(t => t.GetType() == typeof(InvoiceType))
                            .DefaultIfEmpty(new InvoiceType()
                            {
                                ProfileID = new ProfileIDType("TEMELFATURA")
                            }).First()).ProfileID.Value;
                }


            }

            // Accumulators filled by the element loop below; the parsed invoice and despatch
            // objects are kept so they can be paired with their saved rows at the end.
            var tbleftYanitList = new List<TBLEFATYANIT>();
            var listEFatura = new List<TBLEFATURA>();
            var listInvoiceTypes = new List<InvoiceType>();
            var listDespatchTypes = new List<DespatchAdviceType>();

            // The existence check is keyed on the envelope instance identifier, the branch and
            // IoType, so the same id can still be stored for another branch or direction.
            var isExistEnvelope = EFaturaRepository.GetEnvelopeWithBranch(doc.StandardBusinessDocumentHeader.DocumentIdentification.InstanceIdentifier, branchCode, request.IoType);
            if (isExistEnvelope != null)
            {
                throw new ExistingEnvelopeIdException();
            }

            // Profile names are compared case-insensitively and turned into the digit string that
            // byte.Parse stores in PROFILEID; any unrecognised profile falls through to "3".
            if (packageType.Equals("TICARIFATURA", StringComparison.InvariantCultureIgnoreCase))
            {
                packageType = "1";
            }
            else if (packageType.Equals("HKS", StringComparison.InvariantCultureIgnoreCase))
            {
                packageType = "5";

                if (isDespTypeFound)
                {
                    // note ends up in FTIRSIP: "3" when IoType is 1 and "4" otherwise, set only
                    // for despatch profiles and for HKS when a despatch advice is present.
                    note = request.IoType == 1 ? "3" : "4";
                }
            }
            else if (packageType.Equals("TEMELFATURA", StringComparison.InvariantCultureIgnoreCase))
            {
                packageType = "0";
            }
            else if (packageType.Equals("IHRACAT", StringComparison.InvariantCultureIgnoreCase))
            {
                packageType = "2";
            }
            else if (packageType.Equals("TEMELIRSALIYE", StringComparison.InvariantCultureIgnoreCase))
            {
                packageType = "4";
                note = request.IoType == 1 ? "3" : "4";
            }
            else if (packageType.Equals("HKSIRSALIYE", StringComparison.InvariantCultureIgnoreCase))
            {
                packageType = "5";
                note = request.IoType == 1 ? "3" : "4";
            }
            else if (packageType.Equals("ENERJI", StringComparison.InvariantCultureIgnoreCase))
            {
                packageType = "6";
            }
            else
            {
                packageType = "3";
            }

            // DURUM starts from the request state and may later be overwritten by a late-response
            // or schematron-error state; KAYITTARIHI treats DateTime.MinValue as unset and uses
            // the current time instead, a rule repeated for every row built below.
            var tblefZarf = new TBLEFATZARF
            {
                ZARFID = doc.StandardBusinessDocumentHeader.DocumentIdentification.InstanceIdentifier,
                SUBE_KODU = branchCode,
                TARIH = doc.StandardBusinessDocumentHeader.DocumentIdentification.CreationDateAndTime,
                ZARFTIP = ((byte)doc.StandardBusinessDocumentHeader.DocumentIdentification.Type),
                TIP = request.IoType,
                DURUM = (short)request.StateCode,
                XMLVERI = request.XmlString,
                KAYITTARIHI = request.CurrentDate == DateTime.MinValue ? DateTime.Now : request.CurrentDate,
                KAYITYAPANKUL = "SERVIS",
                PROFILEID = byte.Parse(packageType),
                YEDEK3 = 0,
                CARI_KODU = string.Empty,
                XSLTVERI = request.XsltBytes,
                FTIRSIP = note
            };

            // Second pass over the elements, branching on exact runtime type; elements of any
            // other type produce no row.
            if (request.PackageElements != null)
            {
                foreach (var obj in request.PackageElements)
                {

                    if (obj.GetType() == typeof(ReceiptAdviceType))
                    {
                        bool isAppResponseCurrent = false;
                        var objectReceipt = (ReceiptAdviceType)obj;
                        // Looks up, for this branch, the stored envelope the receipt refers to; a
                        // non-zero INCKEYNO means a matching row was found.
                        var referanceIdToDBControl = objectReceipt.GetReferenceId();
                        var sameAppResponseControl = new EFatZarfRepository();
                        var eFatZarfTbl = sameAppResponseControl.GetEnvelopeFromApplicationResponse(referanceIdToDBControl, branchCode, 1);
                        if (!string.IsNullOrEmpty(referanceIdToDBControl) &&
                        eFatZarfTbl.INCKEYNO != 0)
                        {
                            // With date checking requested, a response arriving more than 8 days
                            // after the referenced envelope's update date is refused: e.g. updated
                            // on day 1 and processed on day 10 gives day 9 < day 10, so the
                            // envelope gets a system error state and the explanation text.
                            if (eFatZarfTbl != null && request.CheckAppResonseDate && eFatZarfTbl.GUNCELLEMETARIHI != null &&
                            eFatZarfTbl.GUNCELLEMETARIHI != DateTime.MinValue && eFatZarfTbl.GUNCELLEMETARIHI.Value.AddDays(8) < DateTime.Now)
                            {
                                InsertLog($"{tblefZarf.ZARFID} zarfi icin 1195(Uygulama yanıtı 8 gün geciktiği için cevap kabul edilmedi)");
                                tblefZarf.DURUM = (short)StateCodeType.stSystemError;
                                tblefZarf.ACIKLAMA = "1195(Uygulama yanıtı 8 gün geciktiği için cevap kabul edilmedi)";
                                // Makes the response row copy the envelope's error state instead
                                // of the state computed from the quantities.
                                isAppResponseCurrent = true;
                            }

                            // Falls back to the record date when no update date exists; an update
                            // date equal to DateTime.MinValue satisfies neither check, so no
                            // lateness test runs.
                            if (eFatZarfTbl != null && request.CheckAppResonseDate && eFatZarfTbl.GUNCELLEMETARIHI == null && eFatZarfTbl.KAYITTARIHI.Value.AddDays(8) < DateTime.Now)
                            {
                                InsertLog($"{tblefZarf.ZARFID} zarfi icin 1195(Uygulama yanıtı 8 gün geciktiği için cevap kabul edilmedi)");
                                tblefZarf.DURUM = (short)StateCodeType.stSystemError;
                                tblefZarf.ACIKLAMA = "1195(Uygulama yanıtı 8 gün geciktiği için cevap kabul edilmedi)";
                                isAppResponseCurrent = true;
                            }

                        }

                        // Signature validation is per element and receives the envelope id and the
                        // element UUID.
                        if (_validateSignature)
                        {
                            ValidateSignature(objectReceipt.XmlContent,tblefZarf.ZARFID, objectReceipt.UUID.Value);
                        }
                        // Line totals treat a missing quantity as 0; the flags below only record
                        // whether each total is positive, and mytmgr0 whether any line carries a
                        // non-empty timing complaint.
                        var gc = objectReceipt.ReceiptLine.Sum(K => (K.ReceivedQuantity == null) ? 0 : K.ReceivedQuantity.DoubleValue);
                        var rc = objectReceipt.ReceiptLine.Sum(K => (K.RejectedQuantity == null) ? 0 : K.RejectedQuantity.DoubleValue);
                        var gcgr0 = objectReceipt.ReceiptLine.Sum(K => (K.ReceivedQuantity == null) ? 0 : K.ReceivedQuantity.DoubleValue) > 0;
                        var rcgr0 = objectReceipt.ReceiptLine.Sum(K => (K.RejectedQuantity == null) ? 0 : K.RejectedQuantity.DoubleValue) > 0;
                        var ocgr0 = objectReceipt.ReceiptLine.Sum(K => (K.OversupplyQuantity == null) ? 0 : K.OversupplyQuantity.DoubleValue) > 0;
                        var scgr0 = objectReceipt.ReceiptLine.Sum(K => (K.ShortQuantity == null) ? 0 : K.ShortQuantity.DoubleValue) > 0;
                        var mytmgr0 = objectReceipt.ReceiptLine.Where(K => ((K.TimingComplaint == null) ? "" : K.TimingComplaint.Value) != "").Select(K => K.Item).Count() > 0;

                        // Any short, oversupply or timing complaint gives 3; otherwise
                        // rejected-with-nothing-received or received total equal to rejected total
                        // gives 1; both received and rejected gives 3; else 0. E.g. received 10,
                        // rejected 0 gives 0; received 0, rejected 5 gives 1; received 8, rejected
                        // 2 gives 3; all totals 0 gives 1 because 0 equals 0.
                        var Durum = (short)(scgr0 || mytmgr0 || ocgr0 ? 3 : ((rcgr0 && !gcgr0) || (gc == rc) ? 1 : ((rcgr0 && gcgr0) ? 3 : 0)));


                        // XMLVERI is a single space rather than the payload; YEDEK9 holds the
                        // receipt's own ID and YEDEK10 is set to "E" only for receipt responses.
                        var eYanit = new TBLEFATYANIT
                        {
                            YANITID = objectReceipt.UUID.Value,
                            TARIH = objectReceipt.IssueDate.Value,
                            XMLVERI = " ",
                            DURUM = isAppResponseCurrent ? tblefZarf.DURUM : Durum,
                            ZARFID = tblefZarf.ZARFID,
                            REFZARFID = objectReceipt.GetReferenceId(),
                            KAYITYAPANKUL = "SERVIS",
                            KAYITTARIHI = request.CurrentDate == DateTime.MinValue ? DateTime.Now : request.CurrentDate,
                            YEDEK9 = objectReceipt.ID.Value,
                            YEDEK10="E"
                        };

                        // YEDEK1 gets a one-letter code only when the state equals one of the
                        // three ResponseCodeType constants; any other state leaves it unset.
                        switch (eYanit.DURUM)
                        {

                            case ResponseCodeType.REJECTED: eYanit.YEDEK1 = "R"; break;
                            case ResponseCodeType.ACCEPTED: eYanit.YEDEK1 = "K"; break;
                            case ResponseCodeType.PARTIALLY_ACCEPTED: eYanit.YEDEK1 = "P"; break;

                        }
                        if (objectReceipt.ReceiptLine != null)
                        {
                            foreach (var op in objectReceipt.ReceiptLine)
                            {
                                // The line number comes from the first despatch line reference and
                                // is 0 when absent; the stock code comes from the first item's
                                // seller identification; each missing quantity becomes 0 and each
                                // missing unit an empty string.
                                var yanitKalem = new TBLEIRSYANITKALEM
                                {
                                    REFYANITID = objectReceipt.UUID.Value,
                                    KALEM_SIRANO = op.DespatchLineReference == null ? 0 : (op.DespatchLineReference.First().LineID == null ?
                                        0 : op.DespatchLineReference.First().LineID.Value.ToInt()),
                                    STOK_KODU = op.Item != null && op.Item.First().SellersItemIdentification != null &&
                                    op.Item.First().SellersItemIdentification.ID != null ? op.Item.First().SellersItemIdentification.ID.Value : "",
                                    RET_MIKTAR = op.RejectedQuantity == null ? 0 : op.RejectedQuantity.DoubleValue,
                                    RET_OLCUBR = op.RejectedQuantity != null && op.RejectedQuantity.unitCode != null ? op.RejectedQuantity.unitCode : "",
                                    EKSIK_MIKTAR = op.ShortQuantity == null ? 0 : op.ShortQuantity.DoubleValue,
                                    EKSIK_OLCUBR = op.ShortQuantity != null && op.ShortQuantity.unitCode != null ? op.ShortQuantity.unitCode : "",
                                    FAZLA_MIKTAR = op.OversupplyQuantity == null ? 0 : op.OversupplyQuantity.DoubleValue,
                                    FAZLA_OLCUBR = op.OversupplyQuantity != null && op.OversupplyQuantity.unitCode != null ? op.OversupplyQuantity.unitCode : "",
                                    TESLIM_MIKTAR = op.ReceivedQuantity == null ? 0 : op.ReceivedQuantity.DoubleValue,
                                    TESLIM_OLCUBR = op.ReceivedQuantity != null && op.ReceivedQuantity.unitCode != null ? op.ReceivedQuantity.unitCode : "",
                                    KALEM_ACIKLAMA = op.Note == null ? "" : op.Note.First().Value,
                                    KAYITYAPANKUL = "SERVIS",
                                    KAYITTARIHI = request.CurrentDate == DateTime.MinValue ? DateTime.Now : request.CurrentDate


                                };

                                string tOLCUBIRIM = string.Empty;
                                string tSTOKADI = string.Empty;

                                // The despatched quantity, unit and stock name are read from the
                                // stored despatch line via the referenced envelope id and line
                                // number; with line number 0 the lookup is skipped, the quantity
                                // is 0 and unit and name stay empty.
                                yanitKalem.IRSALIYE_MIKTAR =
                                    yanitKalem.KALEM_SIRANO ==
                                    0 ?
                                    0 :
                                    EFaturaRepository.GetGcmikFromEIrsKalem(
                                        eYanit.REFZARFID, yanitKalem.KALEM_SIRANO,
                                        out tOLCUBIRIM,
                                        out tSTOKADI);

                                yanitKalem.IRSALIYE_OLCUBR = tOLCUBIRIM == null ? "" : tOLCUBIRIM;
                                yanitKalem.STOK_ISIM = tSTOKADI == null ? "" : tSTOKADI;

                                // Line state compares doubles exactly: despatched 10 and delivered
                                // 10 gives "0"; delivered 0 and rejected 10 gives "1"; delivered 6
                                // and rejected 4 gives "3".
                                if (yanitKalem.IRSALIYE_MIKTAR == yanitKalem.TESLIM_MIKTAR)
                                { yanitKalem.DURUM = "0"; }
                                else
                                {
                                    if (yanitKalem.IRSALIYE_MIKTAR == yanitKalem.RET_MIKTAR) { yanitKalem.DURUM = "1"; }
                                    else { yanitKalem.DURUM = "3"; }
                                }

                                // Attaches the line to the response row so the repository insert
                                // stores it with its parent.
                                eYanit.AddEIrsYanitKalem(yanitKalem);

                            }
                        }

                        tbleftYanitList.Add(eYanit);
                    }

                    else if (obj.GetType() == typeof(ApplicationResponseType))
                    {
                        bool isAppResponseCurrent = false;
                        var objectApplicationResponse = (ApplicationResponseType)obj;
                        string respCode;
                        // IHRACAT reads the application response code; other profiles read the
                        // response code and fall back to the application response code when that
                        // is empty.
                        if (objectApplicationResponse.ProfileID != null && !string.IsNullOrEmpty(objectApplicationResponse.ProfileID.Value) && objectApplicationResponse.ProfileID.Value.Equals("IHRACAT", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // IHRACAT ICIN ApplicationResponseCode kullanılıyor.
                            respCode = objectApplicationResponse.GetApplicationResponseCode();
                        }
                        else
                        {
                            respCode = objectApplicationResponse.GetResponseCode();
                        }

                        if (string.IsNullOrEmpty(respCode)) respCode = objectApplicationResponse.GetApplicationResponseCode();

                        short dc;
                        // Only TICARIFATURA responses get the 8-day lateness check and signature
                        // validation; their state is 0 for KABUL and 1 for any other code.
                        if (objectApplicationResponse.ProfileID != null && !string.IsNullOrEmpty(objectApplicationResponse.ProfileID.Value) &&  objectApplicationResponse.ProfileID.Value.Equals("TICARIFATURA", StringComparison.InvariantCultureIgnoreCase))
                        {
                            var referanceIdToDBControl = objectApplicationResponse.GetReferenceId();
                            var sameAppResponseControl = new EFatZarfRepository();
                            var eFatZarfTbl = sameAppResponseControl.GetEnvelopeFromApplicationResponse(referanceIdToDBControl, branchCode, 1);
                            if (!string.IsNullOrEmpty(referanceIdToDBControl) &&
                            eFatZarfTbl.INCKEYNO != 0)
                            {
                                if (eFatZarfTbl != null && request.CheckAppResonseDate && eFatZarfTbl.GUNCELLEMETARIHI != null &&
                                eFatZarfTbl.GUNCELLEMETARIHI != DateTime.MinValue && eFatZarfTbl.GUNCELLEMETARIHI.Value.AddDays(8) < DateTime.Now)
                                {
                                    InsertLog($"{tblefZarf.ZARFID} zarfi icin 1195(Uygulama yanıtı 8 gün geciktiği için cevap kabul edilmedi)");
                                    tblefZarf.DURUM = (short)StateCodeType.stSystemError;
                                    tblefZarf.ACIKLAMA = "1195(Uygulama yanıtı 8 gün geciktiği için cevap kabul edilmedi)";
                                    isAppResponseCurrent = true;
                                }

                                if (eFatZarfTbl != null && request.CheckAppResonseDate && eFatZarfTbl.GUNCELLEMETARIHI == null && eFatZarfTbl.KAYITTARIHI.Value.AddDays(8) < DateTime.Now)
                                {
                                    InsertLog($"{tblefZarf.ZARFID} zarfi icin 1195(Uygulama yanıtı 8 gün geciktiği için cevap kabul edilmedi)");
                                    tblefZarf.DURUM = (short)StateCodeType.stSystemError;
                                    tblefZarf.ACIKLAMA = "1195(Uygulama yanıtı 8 gün geciktiği için cevap kabul edilmedi)";
                                    isAppResponseCurrent = true;
                                }

                            }

                            dc = (short)(respCode.Equals("KABUL", StringComparison.InvariantCultureIgnoreCase) ? 0 : 1);

                            if (_validateSignature)
                            {
                                ValidateSignature(objectApplicationResponse.XmlContent, tblefZarf.ZARFID, objectApplicationResponse.UUID.Value);
                            }
                        }
                        else if (objectApplicationResponse.ProfileID != null && !string.IsNullOrEmpty(objectApplicationResponse.ProfileID.Value) && objectApplicationResponse.ProfileID.Value.Equals("IHRACAT", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // IHRACAT uses the same KABUL mapping, with no lateness check or
                            // signature validation.
                            dc = (short)(respCode.Equals("KABUL", StringComparison.InvariantCultureIgnoreCase) ? 0 : 1);
                        }
                        else
                        {

                            // Other profiles expect a numeric code; when parsing fails TryParse
                            // leaves dc at 0.
                            short.TryParse(respCode, out dc);
                        }

                        // DURUM can only take the envelope's error state on the TICARIFATURA path,
                        // the only place that sets isAppResponseCurrent here.
                        var eYanit = new TBLEFATYANIT
                        {
                            YANITID = objectApplicationResponse.UUID.Value,
                            TARIH = objectApplicationResponse.IssueDate.Value,
                            XMLVERI = " ",
                            DURUM = isAppResponseCurrent ? tblefZarf.DURUM : dc,
                            ZARFID = tblefZarf.ZARFID,
                            REFZARFID = objectApplicationResponse.GetReferenceId(),
                            KAYITYAPANKUL = "SERVIS",
                            KAYITTARIHI = request.CurrentDate == DateTime.MinValue ? DateTime.Now : request.CurrentDate
                        };

                        switch (eYanit.DURUM)
                        {

                            case ResponseCodeType.REJECTED: eYanit.YEDEK1 = "R"; break;
                            case ResponseCodeType.ACCEPTED: eYanit.YEDEK1 = "K"; break;
                            case ResponseCodeType.PARTIALLY_ACCEPTED: eYanit.YEDEK1 = "P"; break;

                        }
                        if (objectApplicationResponse.SenderParty != null && objectApplicationResponse.SenderParty.PartyIdentification != null && objectApplicationResponse.SenderParty.PartyIdentification.Any())
                        {

                            // Each lookup takes the first identification with the given scheme, or
                            // null when none exists; the reference number goes to YEDEK9 and the
                            // registration number to YEDEK10.
                            var partyREFNO = objectApplicationResponse.SenderParty.PartyIdentification.Where(t => t.ID != null && !string.IsNullOrEmpty(t.ID.schemeID) && t.ID.schemeID.Equals("GTB_REFNO", StringComparison.InvariantCultureIgnoreCase)).Select(t => t.ID.Value).DefaultIfEmpty().First();
                            eYanit.YEDEK9 = partyREFNO;

                            var partyGTBTESCILNO = objectApplicationResponse.SenderParty.PartyIdentification.Where(t => t.ID != null && !string.IsNullOrEmpty(t.ID.schemeID) && t.ID.schemeID.Equals("GTB_GCB_TESCILNO", StringComparison.InvariantCultureIgnoreCase)).Select(t => t.ID.Value).DefaultIfEmpty().First();

                            var partyGTBIhracatTarihi = objectApplicationResponse.SenderParty.PartyIdentification.Where(t => t.ID != null && !string.IsNullOrEmpty(t.ID.schemeID) && t.ID.schemeID.Equals("GTB_FIILI_IHRACAT_TARIHI", StringComparison.InvariantCultureIgnoreCase)).Select(t => t.ID.Value).DefaultIfEmpty().First();

                            if (!string.IsNullOrEmpty(partyGTBIhracatTarihi))
                            {
                                // The export date must be exactly yyyy-MM-dd; any other form, such
                                // as one with a time part, leaves YEDEK8 unset without an error.
                                if (DateTime.TryParseExact(partyGTBIhracatTarihi, "yyyy-MM-dd", CultureInfo.InvariantCulture,
                                DateTimeStyles.None, out DateTime dt))
                                {
                                    eYanit.YEDEK8 = dt;
                                }

                            }

                            eYanit.YEDEK10 = partyGTBTESCILNO;
                        }
                        tbleftYanitList.Add(eYanit);
                    }

                    else if (obj.GetType() == typeof(InvoiceType))
                    {
                        var objectInvoice = (InvoiceType)obj;
                        // A missing invoice ID returns only the envelope with a schematron error
                        // state; no rows are stored, including those built from earlier elements,
                        // and InvoiceItems stays null.
                        if (objectInvoice == null || objectInvoice.ID == null)
                        {
                            tblefZarf.DURUM = (short)StateCodeType.stSchematronError;
                            return new InsertEnvelopeResult { Zarf = tblefZarf };
                        }

                        listInvoiceTypes.Add(objectInvoice);
                        var senderName = string.Empty;
                        var senderVkn = string.Empty;
                        if (objectInvoice.AccountingSupplierParty != null && objectInvoice.AccountingSupplierParty.Party != null && objectInvoice.AccountingSupplierParty.Party.PartyIdentification != null && objectInvoice.AccountingSupplierParty.Party.PartyIdentification.Any())
                        {
                            // The sender tax number is the first identification whose scheme is
                            // VKN or TCKN.
                            var query = objectInvoice.AccountingSupplierParty.Party.PartyIdentification.Where(t => t.ID.schemeID.Equals("VKN", StringComparison.InvariantCultureIgnoreCase) || t.ID.schemeID.Equals("TCKN", StringComparison.InvariantCultureIgnoreCase));
                            senderVkn = query.Any() ? query.First().ID.Value : string.Empty;
                        }

                        if (objectInvoice.AccountingSupplierParty != null && objectInvoice.AccountingSupplierParty.Party != null && objectInvoice.AccountingSupplierParty.Party.PartyName != null)
                        {
                            senderName = objectInvoice.AccountingSupplierParty.Party.PartyName.Name.Value;
                        }

                        // The person name is used only when neither the party name nor the header
                        // institution name exists, joined with a space and cut to 100 characters,
                        // so a missing first name yields a leading space.
                        if (string.IsNullOrEmpty(senderName) && string.IsNullOrEmpty(contactInformationKurum) && objectInvoice.AccountingSupplierParty.Party.Person != null)
                        {
                            senderName = string.Format("{0} {1}",
                                           objectInvoice.AccountingSupplierParty.Party.Person.FirstName == null ?
                                                   string.Empty :
                                                   objectInvoice.AccountingSupplierParty.Party.Person.FirstName.Value,
                                           objectInvoice.AccountingSupplierParty.Party.Person.FamilyName == null ?
                                                   string.Empty :
                                                   objectInvoice.AccountingSupplierParty.Party.Person.FamilyName.Value).SafeSubstring(0, 100);
                        }


                        // FTIRSIP holds IoType as text; DURUM is 2 when IoType is 1 and 1
                        // otherwise; sender name and number fall back to the header contact values
                        // when the document gives none.
                        var obj2Save = new TBLEFATURA
                        {
                            SUBE_KODU = tblefZarf.SUBE_KODU,
                            GIB_FATIRS_NO = objectInvoice.ID.Value,
                            FTIRSIP = request.IoType.ToString(),
                            TARIH = objectInvoice.IssueDate.Value,
                            XMLVERI = " ",
                            DURUM = request.IoType == 1 ? (byte)2 : (byte)1,
                            ZARFID = tblefZarf.ZARFID,
                            UUID = objectInvoice.UUID.Value,
                            SENDERNAME = string.IsNullOrEmpty(senderName) ? contactInformationKurum : senderName,
                            SENDERVNO = string.IsNullOrEmpty(senderVkn) ? contactInformationVKN:senderVkn,
                            KAYITTARIHI = request.CurrentDate == DateTime.MinValue ? DateTime.Now : request.CurrentDate,
                            KAYITYAPANKUL = "SERVIS",
                        };

                        if (_validateSignature)
                        {
                            ValidateSignature(objectInvoice.XmlContent,tblefZarf.ZARFID, objectInvoice.UUID.Value);
                        }

                        listEFatura.Add(obj2Save);
                    }
                    else if (obj.GetType() == typeof(DespatchAdviceType))
                    {
                        var objectDespatchType = (DespatchAdviceType)obj;
                        // Same early schematron-error return as for invoices, with nothing stored.
                        if (objectDespatchType == null || objectDespatchType.ID == null)
                        {
                            tblefZarf.DURUM = (short)StateCodeType.stSchematronError;
                            return new InsertEnvelopeResult { Zarf = tblefZarf };
                        }

                        listDespatchTypes.Add(objectDespatchType);
                        var senderName = string.Empty;
                        var senderVkn = string.Empty;
                        if (objectDespatchType.DespatchSupplierParty != null && objectDespatchType.DespatchSupplierParty.Party != null && objectDespatchType.DespatchSupplierParty.Party.PartyIdentification != null && objectDespatchType.DespatchSupplierParty.Party.PartyIdentification.Any())
                        {
                            var query = objectDespatchType.DespatchSupplierParty.Party.PartyIdentification.Where(t => t.ID.schemeID.Equals("VKN", StringComparison.InvariantCultureIgnoreCase) || t.ID.schemeID.Equals("TCKN", StringComparison.InvariantCultureIgnoreCase));
                            senderVkn = query.Any() ? query.First().ID.Value : string.Empty;
                        }

                        if (objectDespatchType.DespatchSupplierParty != null && objectDespatchType.DespatchSupplierParty.Party != null && objectDespatchType.DespatchSupplierParty.Party.PartyName != null)
                        {
                            senderName = objectDespatchType.DespatchSupplierParty.Party.PartyName.Name.Value;
                        }

                        if (string.IsNullOrEmpty(senderName) && string.IsNullOrEmpty(contactInformationKurum) && objectDespatchType.DespatchSupplierParty.Party.Person != null)
                        {
                            senderName = string.Format("{0} {1}",
                                           objectDespatchType.DespatchSupplierParty.Party.Person.FirstName == null ?
                                                   string.Empty :
                                                   objectDespatchType.DespatchSupplierParty.Party.Person.FirstName.Value,
                                           objectDespatchType.DespatchSupplierParty.Party.Person.FamilyName == null ?
                                                   string.Empty :
                                                   objectDespatchType.DespatchSupplierParty.Party.Person.FamilyName.Value).SafeSubstring(0, 100);
                        }


                        // Built like the invoice row, except FTIRSIP is "3" when IoType is 1 and
                        // "4" otherwise, matching the envelope note.
                        var obj2Save = new TBLEFATURA
                        {
                            SUBE_KODU = tblefZarf.SUBE_KODU,
                            GIB_FATIRS_NO = objectDespatchType.ID.Value,
                            FTIRSIP = request.IoType == 1 ? "3" : "4",
                            TARIH = objectDespatchType.IssueDate.Value,
                            XMLVERI = " ",
                            DURUM = request.IoType == 1 ? (byte)2 : (byte)1,
                            ZARFID = tblefZarf.ZARFID,
                            UUID = objectDespatchType.UUID.Value,
                            SENDERNAME = string.IsNullOrEmpty(senderName) ? contactInformationKurum : senderName,
                            SENDERVNO = string.IsNullOrEmpty(senderVkn) ? contactInformationVKN:senderVkn,
                            KAYITTARIHI = request.CurrentDate == DateTime.MinValue ? DateTime.Now : request.CurrentDate,
                            KAYITYAPANKUL = "SERVIS"
                        };

                        if (_validateSignature)
                        {
                            ValidateSignature(objectDespatchType.XmlContent, tblefZarf.ZARFID, objectDespatchType.UUID.Value);
                        }

                        listEFatura.Add(obj2Save);
                    }
                }
            }
            // One call stores the envelope, all response rows with their lines, and all invoice
            // and despatch rows.
            EFaturaRepository.InsertEnvelope(tblefZarf, tbleftYanitList, listEFatura);


            // free memory for possible GC cleanup since we don't need XmlContent anymore
            tblefZarf.XMLVERI = null;
            // Response rows are skipped here since their XMLVERI was only ever a single space.
            if (listEFatura.Any())
            {
                foreach (var tbleFatura in listEFatura)
                {
                    tbleFatura.XMLVERI = null;
                }
            }
            GC.Collect();


            // listEFatura holds both invoice and despatch rows, so each parsed document is matched
            // to its saved row by UUID.
            var invoiceItems = listInvoiceTypes.ToDictionary(
                            invoiceType => invoiceType,
                            invoiceType => listEFatura.First(t => t.UUID == invoiceType.UUID.Value));

            var despatchItems = listDespatchTypes.ToDictionary(
                            despatchType => despatchType,
                            despatchType => listEFatura.First(t => t.UUID == despatchType.UUID.Value));

            // The returned envelope has its XML cleared and carries the final state, including any
            // late-response error.
            return new InsertEnvelopeResult { Zarf = tblefZarf, InvoiceItems = invoiceItems, DespatchItems = despatchItems };
        }
    }
}
