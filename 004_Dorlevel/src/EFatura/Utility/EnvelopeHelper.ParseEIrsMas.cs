/*
 * Builds one despatch-advice header record (TBLEIRSMAS) from a parsed UBL DespatchAdviceType,
 * linked to an existing TBLEFATURA row whose key, number, UUID and branch code it copies. The
 * method fills the record in a fixed order: profile code, supplier, delivery customer, shipment
 * details (drivers, trailer plates, vehicle plate, despatch date, carrier), issue date, then the
 * line items through ParseEIrsKalemForDespatch, and last the free-text notes. Optional UBL
 * elements are null-checked one by one and simply left unset when absent, while a few required
 * parts are read directly. The finished record is returned unsaved for the caller to persist.
 */
using Dorlevel;
using Dorlevel.EFatura;
using Dorlevel.EFatura.Common;
using Dorlevel.EFatura.DataObjects;
using Dorlevel.EFatura.DataObjects.Entity;
using Dorlevel.EFatura.MainDoc;
using Dorlevel.EFatura.Utility;
using Dorlevel.EFatura.WebService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace EFatura.Utility
{
    public partial class EnvelopeHelper
    {
        /// <summary>
        /// Maps one despatch advice into a new header record. The ioType argument is not read here.
        /// DespatchSupplierParty and DeliveryCustomerParty are dereferenced without a null check,
        /// so both must be present in the document.
        /// </summary>
        private TBLEIRSMAS ParseEIrsMasForDespatch(DespatchAdviceType despatchType, TBLEFATURA efatura, string ioType)
        {
            #region profileId
            // Stays 0 when ProfileID is missing or empty, so such a document gets profile code 0
            // rather than either named profile.
            byte ueS_PROFILEID = 0;
            if (despatchType.ProfileID != null && !String.IsNullOrEmpty(despatchType.ProfileID.Value))
            {
                // Matching ignores case, so "temelirsaliye" counts too. TEMELIRSALIYE and any
                // unknown value both map to TicariIrsaliye; only HKSIRSALIYE gives HKSIrsaliye.
                if (despatchType.ProfileID.Value.Equals("TEMELIRSALIYE", StringComparison.InvariantCultureIgnoreCase))
                    ueS_PROFILEID = (byte)EirsaliyeProfilId.TicariIrsaliye;
                else if (despatchType.ProfileID.Value.Equals("HKSIRSALIYE", StringComparison.InvariantCultureIgnoreCase))
                    ueS_PROFILEID = (byte)EirsaliyeProfilId.HKSIrsaliye;
                else
                    ueS_PROFILEID = (byte)EirsaliyeProfilId.TicariIrsaliye;
            }
            #endregion

            // The identifying fields come from the e-invoice row, not from the XML, so the header
            // stays tied to that row by EFATINCKEYNO and UUID.
            TBLEIRSMAS maS = new TBLEIRSMAS
            {
                EFATINCKEYNO = efatura.INCKEYNO,
                FATIRS_NO = efatura.GIB_FATIRS_NO,
                FTIRSIP = efatura.FTIRSIP,
                DURUM = (byte)EirsaliyeDurumu.IrsaliyeEntegrasyonTablosunaGonderildi, //gonderdigimiz an zaten gondermis oluruz.
                UUID = efatura.UUID,
                PROFILEID = ueS_PROFILEID,
                SUBE_KODU = efatura.SUBE_KODU,
            };

            #region Supplier
            // Each supplier field below is copied only when its own element exists; missing ones
            // keep the record's default value.
            if (despatchType.DespatchSupplierParty.Party != null)
            {
                if (despatchType.DespatchSupplierParty.Party.WebsiteURI != null)
                    maS.SUPP_CARI_WEBSITEURI = despatchType.DespatchSupplierParty.Party.WebsiteURI.Value;

                if (despatchType.DespatchSupplierParty.Party.PostalAddress != null)
                {
                    if (despatchType.DespatchSupplierParty.Party.PostalAddress.StreetName != null)
                        maS.SUPP_CARI_ADRES = despatchType.DespatchSupplierParty.Party.PostalAddress.StreetName.Value;
                    if (despatchType.DespatchSupplierParty.Party.PostalAddress.CityName != null)
                        maS.SUPP_CARI_IL = despatchType.DespatchSupplierParty.Party.PostalAddress.CityName.Value;
                    // Country is taken from Country.Name, the country's name, even though it is
                    // stored in a field called a code.
                    if (despatchType.DespatchSupplierParty.Party.PostalAddress.Country != null && despatchType.DespatchSupplierParty.Party.PostalAddress.Country.Name != null)
                        maS.SUPP_CARI_ULKEKODU = despatchType.DespatchSupplierParty.Party.PostalAddress.Country.Name.Value;
                    if (despatchType.DespatchSupplierParty.Party.PostalAddress.CitySubdivisionName != null)
                        maS.SUPP_CARI_ILCE = despatchType.DespatchSupplierParty.Party.PostalAddress.CitySubdivisionName.Value;
                }
                // Only the supplier's e-mail is read; the customer block has no e-mail step.
                if (despatchType.DespatchSupplierParty.Party.Contact != null && despatchType.DespatchSupplierParty.Party.Contact.ElectronicMail != null)
                    maS.SUPP_CARI_EMAIL = despatchType.DespatchSupplierParty.Party.Contact.ElectronicMail.Value;

                if (despatchType.DespatchSupplierParty.Party.PartyTaxScheme != null && despatchType.DespatchSupplierParty.Party.PartyTaxScheme.TaxScheme != null && despatchType.DespatchSupplierParty.Party.PartyTaxScheme.TaxScheme.Name != null)
                    maS.SUPP_CARI_VERGIDAIRESI = despatchType.DespatchSupplierParty.Party.PartyTaxScheme.TaxScheme.Name.Value;

                if (despatchType.DespatchSupplierParty.Party.PartyName != null && despatchType.DespatchSupplierParty.Party.PartyName.Name != null && despatchType.DespatchSupplierParty.Party.PartyName.Name.Value != null)
                {
                    // Names are capped at 100 characters: a 130-character name keeps its first
                    // 100, while a name of exactly 100 is copied whole.
                    if (despatchType.DespatchSupplierParty.Party.PartyName.Name.Value.Length <= 100)
                        maS.SUPP_CARI_ISIM = despatchType.DespatchSupplierParty.Party.PartyName.Name.Value;
                    else
                        maS.SUPP_CARI_ISIM = despatchType.DespatchSupplierParty.Party.PartyName.Name.Value.Substring(0, 100);
                }
                if (despatchType.DespatchSupplierParty.Party.PartyIdentification != null)
                {
                    // Keeps only identifiers whose schemeID is VKN or TCKN, ignoring case; any
                    // other scheme is skipped. Every identifier must have an ID with a schemeID
                    // for this filter to run.
                    var resSupIds = despatchType.DespatchSupplierParty.Party.PartyIdentification.Where(t => t.ID.schemeID.Equals("VKN", StringComparison.InvariantCultureIgnoreCase)
                    || t.ID.schemeID.Equals("TCKN", StringComparison.InvariantCultureIgnoreCase));

                    if (resSupIds.Any())
                    {
                        // Only the first matching identifier is used, and it fills exactly one of
                        // the two fields, leaving the other as an empty string. For example, with
                        // [TCKN 12345678901, VKN 1234567890], the TCKN comes first, so TCKIMLIKNO
                        // is 12345678901 and VERGINUMARASI is empty even though a VKN exists.
                        maS.SUPP_CARI_VERGINUMARASI = resSupIds.First().ID.schemeID.Equals("VKN", StringComparison.InvariantCultureIgnoreCase) ? resSupIds.First().ID.Value : String.Empty;
                        maS.SUPP_CARI_TCKIMLIKNO = resSupIds.First().ID.schemeID.Equals("TCKN", StringComparison.InvariantCultureIgnoreCase) ? resSupIds.First().ID.Value : String.Empty;
                    }
                }
            }
            // CARIKOD takes the TCKN only when VERGINUMARASI is exactly String.Empty, which
            // happens when the first matched identifier was a TCKN. If no identifier matched,
            // VERGINUMARASI is copied as it stands. CARIKOD always comes from the supplier, never
            // from the customer.
            maS.CARIKOD = maS.SUPP_CARI_VERGINUMARASI == String.Empty ? maS.SUPP_CARI_TCKIMLIKNO : maS.SUPP_CARI_VERGINUMARASI;
            #endregion

            #region Customer
            // Same mapping as the supplier, into the CUST_ fields, but with no e-mail and no
            // CARIKOD step.
            if (despatchType.DeliveryCustomerParty.Party != null)
            {
                if (despatchType.DeliveryCustomerParty.Party.PostalAddress != null)
                {
                    if (despatchType.DeliveryCustomerParty.Party.PostalAddress.StreetName != null)
                        maS.CUST_CARI_ADRES = despatchType.DeliveryCustomerParty.Party.PostalAddress.StreetName.Value;
                    if (despatchType.DeliveryCustomerParty.Party.PostalAddress.CityName != null)
                        maS.CUST_CARI_IL = despatchType.DeliveryCustomerParty.Party.PostalAddress.CityName.Value;
                    if (despatchType.DeliveryCustomerParty.Party.PostalAddress.CitySubdivisionName != null)
                        maS.CUST_CARI_ILCE = despatchType.DeliveryCustomerParty.Party.PostalAddress.CitySubdivisionName.Value;
                    if (despatchType.DeliveryCustomerParty.Party.PostalAddress.Country != null && despatchType.DeliveryCustomerParty.Party.PostalAddress.Country.Name != null)
                        maS.CUST_CARI_ULKEKODU = despatchType.DeliveryCustomerParty.Party.PostalAddress.Country.Name.Value;
                }

                if (despatchType.DeliveryCustomerParty.Party.PartyName != null && despatchType.DeliveryCustomerParty.Party.PartyName.Name != null && despatchType.DeliveryCustomerParty.Party.PartyName.Name.Value != null)
                {
                    // Same 100-character cap as the supplier name.
                    if (despatchType.DeliveryCustomerParty.Party.PartyName.Name.Value.Length <= 100)
                        maS.CUST_CARI_ISIM = despatchType.DeliveryCustomerParty.Party.PartyName.Name.Value;
                    else
                        maS.CUST_CARI_ISIM = despatchType.DeliveryCustomerParty.Party.PartyName.Name.Value.Substring(0, 100);
                }
                if (despatchType.DeliveryCustomerParty.Party.PartyTaxScheme != null && despatchType.DeliveryCustomerParty.Party.PartyTaxScheme.TaxScheme != null && despatchType.DeliveryCustomerParty.Party.PartyTaxScheme.TaxScheme.Name != null)
                    maS.CUST_CARI_VERGIDAIRESI = despatchType.DeliveryCustomerParty.Party.PartyTaxScheme.TaxScheme.Name.Value;

                if (despatchType.DeliveryCustomerParty.Party.WebsiteURI != null)
                    maS.CUST_CARI_WEBSITEURI = despatchType.DeliveryCustomerParty.Party.WebsiteURI.Value;

                if (despatchType.DeliveryCustomerParty.Party.PartyIdentification != null)
                {
                    var resCustIds = despatchType.DeliveryCustomerParty.Party.PartyIdentification.Where(t => t.ID.schemeID.Equals("VKN", StringComparison.InvariantCultureIgnoreCase)
                    || t.ID.schemeID.Equals("TCKN", StringComparison.InvariantCultureIgnoreCase));

                    // As for the supplier, only the first VKN or TCKN identifier is used, and the
                    // other field becomes an empty string.
                    if (resCustIds.Any())
                    {
                        maS.CUST_CARI_VERGINUMARASI = resCustIds.First().ID.schemeID.Equals("VKN", StringComparison.InvariantCultureIgnoreCase) ? resCustIds.First().ID.Value : String.Empty;
                        maS.CUST_CARI_TCKIMLIKNO = resCustIds.First().ID.schemeID.Equals("TCKN", StringComparison.InvariantCultureIgnoreCase) ? resCustIds.First().ID.Value : String.Empty;
                    }
                }
            }
            #endregion

            #region Shipment
            // Shipment is optional; when it is absent, every SHIP_ field keeps its default.
            if (despatchType.Shipment != null)
            {
                #region Shipment.ShipmentStage
                //shipm stage is required! (min 1, max n)
                if (despatchType.Shipment.ShipmentStage != null && despatchType.Shipment.ShipmentStage.First() != null &&
                   despatchType.Shipment.ShipmentStage.First().DriverPerson != null && despatchType.Shipment.ShipmentStage.First().DriverPerson.First() != null)
                {
                    // Only the first shipment stage is read. Its first three drivers fill slots 1
                    // to 3 in order, and any fourth or later driver is ignored.
                    if (despatchType.Shipment.ShipmentStage.First().DriverPerson.Length > 0)
                    {
                        // FamilyName and FirstName are read without a null check, so each mapped
                        // driver must have both. Title and NationalityID are optional.
                        maS.SHIP_DPERSON1FAMILYNAME = despatchType.Shipment.ShipmentStage.First().DriverPerson.ElementAt(0).FamilyName.Value;
                        maS.SHIP_DPERSON1FIRSTNAME = despatchType.Shipment.ShipmentStage.First().DriverPerson.ElementAt(0).FirstName.Value;
                        if (despatchType.Shipment.ShipmentStage.First().DriverPerson.ElementAt(0).Title != null)
                            maS.SHIP_DPERSON1TITLE = despatchType.Shipment.ShipmentStage.First().DriverPerson.ElementAt(0).Title.Value;
                        if (despatchType.Shipment.ShipmentStage.First().DriverPerson.ElementAt(0).NationalityID != null)
                            maS.SHIP_DPERSON1NID = despatchType.Shipment.ShipmentStage.First().DriverPerson.ElementAt(0).NationalityID.Value;
                    }
                    // A second driver goes to slot 2 only when the array has at least two entries.
                    if (despatchType.Shipment.ShipmentStage.First().DriverPerson.Length > 1)
                    {
                        maS.SHIP_DPERSON2FAMILYNAME = despatchType.Shipment.ShipmentStage.First().DriverPerson.ElementAt(1).FamilyName.Value;
                        maS.SHIP_DPERSON2FIRSTNAME = despatchType.Shipment.ShipmentStage.First().DriverPerson.ElementAt(1).FirstName.Value;
                        if (despatchType.Shipment.ShipmentStage.First().DriverPerson.ElementAt(1).Title != null)
                            maS.SHIP_DPERSON2TITLE = despatchType.Shipment.ShipmentStage.First().DriverPerson.ElementAt(1).Title.Value;
                        if (despatchType.Shipment.ShipmentStage.First().DriverPerson.ElementAt(1).NationalityID != null)
                            maS.SHIP_DPERSON2NID = despatchType.Shipment.ShipmentStage.First().DriverPerson.ElementAt(1).NationalityID.Value;
                    }
                    // A third driver goes to slot 3.
                    if (despatchType.Shipment.ShipmentStage.First().DriverPerson.Length > 2)
                    {
                        maS.SHIP_DPERSON3FAMILYNAME = despatchType.Shipment.ShipmentStage.First().DriverPerson.ElementAt(2).FamilyName.Value;
                        maS.SHIP_DPERSON3FIRSTNAME = despatchType.Shipment.ShipmentStage.First().DriverPerson.ElementAt(2).FirstName.Value;
                        if (despatchType.Shipment.ShipmentStage.First().DriverPerson.ElementAt(2).Title != null)
                            maS.SHIP_DPERSON3TITLE = despatchType.Shipment.ShipmentStage.First().DriverPerson.ElementAt(2).Title.Value;
                        if (despatchType.Shipment.ShipmentStage.First().DriverPerson.ElementAt(2).NationalityID != null)
                            maS.SHIP_DPERSON3NID = despatchType.Shipment.ShipmentStage.First().DriverPerson.ElementAt(2).NationalityID.Value;
                    }
                }
                #endregion

                #region Shipment.TransportHandlingUnit = Dorse plaka
                //DORSE1, DORSE2, DORSE3
                if (despatchType.Shipment.TransportHandlingUnit != null && despatchType.Shipment.TransportHandlingUnit.First() != null &&
                   despatchType.Shipment.TransportHandlingUnit.First().TransportEquipment != null)
                {
                    // Trailer plates come from the first handling unit's equipment list. Positions
                    // 0, 1 and 2 go to SHIPDORSEPLAKA1 to 3, and a position with no ID leaves its
                    // slot unset without shifting later plates down.
                    if (despatchType.Shipment.TransportHandlingUnit.First().TransportEquipment.Length > 0 && despatchType.Shipment.TransportHandlingUnit.First().TransportEquipment.ElementAt(0).ID != null)
                        maS.SHIPDORSEPLAKA1 = despatchType.Shipment.TransportHandlingUnit.First().TransportEquipment.ElementAt(0).ID.Value;
                    if (despatchType.Shipment.TransportHandlingUnit.First().TransportEquipment.Length > 1 && despatchType.Shipment.TransportHandlingUnit.First().TransportEquipment.ElementAt(1).ID != null)
                        maS.SHIPDORSEPLAKA2 = despatchType.Shipment.TransportHandlingUnit.First().TransportEquipment.ElementAt(1).ID.Value;
                    if (despatchType.Shipment.TransportHandlingUnit.First().TransportEquipment.Length > 2 && despatchType.Shipment.TransportHandlingUnit.First().TransportEquipment.ElementAt(2).ID != null)
                        maS.SHIPDORSEPLAKA3 = despatchType.Shipment.TransportHandlingUnit.First().TransportEquipment.ElementAt(2).ID.Value;
                }
                #endregion

                #region NVI sadece bunu bastigimiz durumlarda gozukuyor! Cunku dataset degeri "" gondermiyorum
                // The vehicle plate is read from the first stage's road transport. Every link of
                // the chain is checked, so a missing element just leaves SHIP_LICENSEPLATEID
                // unset.
                if (despatchType.Shipment.ShipmentStage != null && despatchType.Shipment.ShipmentStage.First() != null && despatchType.Shipment.ShipmentStage.First().TransportMeans != null &&
                    despatchType.Shipment.ShipmentStage.First().TransportMeans.RoadTransport != null && despatchType.Shipment.ShipmentStage.First().TransportMeans.RoadTransport.LicensePlateID != null)
                    maS.SHIP_LICENSEPLATEID = despatchType.Shipment.ShipmentStage.First().TransportMeans.RoadTransport.LicensePlateID.Value;
                #endregion

                #region Shipment.Delivery
                if (despatchType.Shipment.Delivery != null && despatchType.Shipment.Delivery.Despatch != null && despatchType.Shipment.Delivery.Despatch.ActualDespatchDate != null)
                {
                    // The actual despatch date becomes the record's shipment date (SHIP_SEVKTAR).
                    DateTime sevkTarihi = despatchType.Shipment.Delivery.Despatch.ActualDespatchDate.Value;
                    maS.SHIP_SEVKTAR = sevkTarihi;
                }
                #endregion

                #region Shipment.Delivery.CarrieraParty
                // The carrier's city, district, country name and postal zone are each copied only
                // if present.
                if (despatchType.Shipment.Delivery != null && despatchType.Shipment.Delivery.CarrierParty != null && despatchType.Shipment.Delivery.CarrierParty.PostalAddress != null)
                {
                    if (despatchType.Shipment.Delivery.CarrierParty.PostalAddress.CityName != null)
                        maS.SHIP_CARRIERCITY = despatchType.Shipment.Delivery.CarrierParty.PostalAddress.CityName.Value;
                    if (despatchType.Shipment.Delivery.CarrierParty.PostalAddress.CitySubdivisionName != null)
                        maS.SHIP_CARRIERSUBCITY = despatchType.Shipment.Delivery.CarrierParty.PostalAddress.CitySubdivisionName.Value;
                    if (despatchType.Shipment.Delivery.CarrierParty.PostalAddress.Country != null && despatchType.Shipment.Delivery.CarrierParty.PostalAddress.Country.Name != null)
                        maS.SHIP_CARRIERCOUNTRY = despatchType.Shipment.Delivery.CarrierParty.PostalAddress.Country.Name.Value;
                    if (despatchType.Shipment.Delivery.CarrierParty.PostalAddress.PostalZone != null)
                        maS.SHIP_CARRIERPOSTAL = despatchType.Shipment.Delivery.CarrierParty.PostalAddress.PostalZone.Value;
                }
                // The first carrier identifier is stored as SHIP_CARRIERVKN whatever its schemeID
                // is, unlike the supplier and customer blocks, which filter by scheme.
                if (despatchType.Shipment.Delivery != null && despatchType.Shipment.Delivery.CarrierParty != null && despatchType.Shipment.Delivery.CarrierParty.PartyIdentification != null &&
                    despatchType.Shipment.Delivery.CarrierParty.PartyIdentification.First() != null && despatchType.Shipment.Delivery.CarrierParty.PartyIdentification.First().ID != null)
                {
                    maS.SHIP_CARRIERVKN = despatchType.Shipment.Delivery.CarrierParty.PartyIdentification.First().ID.Value;
                }
                #endregion
            }
            #endregion

            // TARIH holds the document's issue date, which is separate from the shipment date set
            // above.
            if (despatchType.IssueDate != null)
                maS.TARIH = despatchType.IssueDate.Value;

            #region Kalem
            // The line list is created empty before the call, so maS carries a non-null line
            // collection even if the call adds nothing.
            maS.TblEirsKalems = new List<TBLEIRSKALEM>();
            // Line items are parsed from the same document into maS.
            ParseEIrsKalemForDespatch(despatchType, maS); //kalemsiz irsaliye olmaz haha
            #endregion
            #region Notes
            // The notes list is created only when the document has at least one note; otherwise
            // TblEirsNotes is not assigned here.
            if (despatchType.Note != null && despatchType.Note.Any())
            {
                maS.TblEirsNotes = new List<TBLEIRSNOTES>();
                foreach (var item in despatchType.Note)
                {
                    // Each UBL note becomes one row, in document order. Duplicate texts are kept
                    // as separate rows.
                    maS.TblEirsNotes.Add(new TBLEIRSNOTES
                    {
                        NOTE = item.Value
                    });
                }
            }
            #endregion

            // The record is returned without being saved.
            return maS;
        }
    }
}
