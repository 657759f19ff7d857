/*
 * Stores the fields of one record as values that TBLBASE keeps under string keys, and carries
 * three child lists filled through the Add methods. Each typed property reads through
 * GetPropertyValue and writes through SetPropertyValue with a key equal to its own name, then
 * casts the stored object back to the declared type. The three lists are ordinary auto-properties
 * outside that keyed storage. They start out null, and each Add method creates its list on the
 * first call. Nothing in the class computes a value or checks that amounts agree; every figure is
 * stored and returned as given.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Dorlevel.EFatura.DataObjects
{

    
    /// <summary>
    /// The class is marked visible to COM, but every generated property below sets
    /// ComVisible(false), so COM clients do not see those members. The three Add methods carry no
    /// attribute, so they follow the class's true setting.
    /// </summary>
    [ComVisibleAttribute(true)]
    public class TBLEFATMAS : TBLBASE
    {
        #region GENERATED PROPERTIES (WITH NORMAL IMPLEMENTATION)
        /// <summary>
        /// Every generated property follows this pattern. The string key must match the property
        /// name exactly, so renaming the property without changing both string literals ties it to
        /// a different stored entry.
        /// </summary>
        [ComVisibleAttribute(false), TableType]
        public Decimal? BRUTTUTAR
        {
            // A null from GetPropertyValue becomes a null Decimal?. Any other object is unboxed,
            // and unboxing needs the stored object to be a boxed decimal exactly. For example, a
            // boxed double 12.5 throws InvalidCastException here rather than converting to 12.5m.
            get { var propVal = GetPropertyValue("BRUTTUTAR"); return propVal == null ? (Decimal?)null : (Decimal?)propVal; }
            // Assigning null boxes to a null reference, so the getter then returns null for this
            // key.
            set { SetPropertyValue("BRUTTUTAR", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public String C_YEDEK1
        {
            // The cast does no trimming and no empty-to-null mapping, so an empty string reads
            // back as an empty string. A stored object that is not a string makes this cast throw.
            get { var propVal = GetPropertyValue("C_YEDEK1"); return propVal == null ? (String)null : (String)propVal; }
            set { SetPropertyValue("C_YEDEK1", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public String C_YEDEK2
        {
            get { var propVal = GetPropertyValue("C_YEDEK2"); return propVal == null ? (String)null : (String)propVal; }
            set { SetPropertyValue("C_YEDEK2", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public String CARI_ADRES
        {
            get { var propVal = GetPropertyValue("CARI_ADRES"); return propVal == null ? (String)null : (String)propVal; }
            set { SetPropertyValue("CARI_ADRES", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public String CARI_IL
        {
            get { var propVal = GetPropertyValue("CARI_IL"); return propVal == null ? (String)null : (String)propVal; }
            set { SetPropertyValue("CARI_IL", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public String CARI_ILCE
        {
            get { var propVal = GetPropertyValue("CARI_ILCE"); return propVal == null ? (String)null : (String)propVal; }
            set { SetPropertyValue("CARI_ILCE", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public String CARI_ISIM
        {
            get { var propVal = GetPropertyValue("CARI_ISIM"); return propVal == null ? (String)null : (String)propVal; }
            set { SetPropertyValue("CARI_ISIM", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public String CARI_TCKIMLIKNO
        {
            get { var propVal = GetPropertyValue("CARI_TCKIMLIKNO"); return propVal == null ? (String)null : (String)propVal; }
            set { SetPropertyValue("CARI_TCKIMLIKNO", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public String CARI_ULKEKODU
        {
            get { var propVal = GetPropertyValue("CARI_ULKEKODU"); return propVal == null ? (String)null : (String)propVal; }
            set { SetPropertyValue("CARI_ULKEKODU", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public String CARI_VERGIDAIRESI
        {
            get { var propVal = GetPropertyValue("CARI_VERGIDAIRESI"); return propVal == null ? (String)null : (String)propVal; }
            set { SetPropertyValue("CARI_VERGIDAIRESI", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public String CARI_VERGINUMARASI
        {
            get { var propVal = GetPropertyValue("CARI_VERGINUMARASI"); return propVal == null ? (String)null : (String)propVal; }
            set { SetPropertyValue("CARI_VERGINUMARASI", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public String CARIKOD
        {
            get { var propVal = GetPropertyValue("CARIKOD"); return propVal == null ? (String)null : (String)propVal; }
            set { SetPropertyValue("CARIKOD", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public DateTime? D_YEDEK1
        {
            // Same rule for dates: only a boxed DateTime or null can be read back. A date stored
            // as text makes the cast throw.
            get { var propVal = GetPropertyValue("D_YEDEK1"); return propVal == null ? (DateTime?)null : (DateTime?)propVal; }
            set { SetPropertyValue("D_YEDEK1", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public DateTime? D_YEDEK2
        {
            get { var propVal = GetPropertyValue("D_YEDEK2"); return propVal == null ? (DateTime?)null : (DateTime?)propVal; }
            set { SetPropertyValue("D_YEDEK2", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public Decimal? DOVIZBRUTTUTAR
        {
            get { var propVal = GetPropertyValue("DOVIZBRUTTUTAR"); return propVal == null ? (Decimal?)null : (Decimal?)propVal; }
            set { SetPropertyValue("DOVIZBRUTTUTAR", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public Decimal? DOVIZKDV
        {
            get { var propVal = GetPropertyValue("DOVIZKDV"); return propVal == null ? (Decimal?)null : (Decimal?)propVal; }
            set { SetPropertyValue("DOVIZKDV", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public Decimal? DOVIZOTV
        {
            get { var propVal = GetPropertyValue("DOVIZOTV"); return propVal == null ? (Decimal?)null : (Decimal?)propVal; }
            set { SetPropertyValue("DOVIZOTV", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public Byte? DOVIZTIP
        {
            // The stored object must be a boxed byte. A boxed int 1, for example, throws
            // InvalidCastException even though 1 fits in a byte. The same holds for the other
            // Byte? properties: DURUM, PROFILEID and TIPI.
            get { var propVal = GetPropertyValue("DOVIZTIP"); return propVal == null ? (Byte?)null : (Byte?)propVal; }
            set { SetPropertyValue("DOVIZTIP", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public Decimal? DOVIZTUTAR
        {
            get { var propVal = GetPropertyValue("DOVIZTUTAR"); return propVal == null ? (Decimal?)null : (Decimal?)propVal; }
            set { SetPropertyValue("DOVIZTUTAR", value); }
        }

        /// <summary>
        /// This is the only Int32 property here that is not nullable.
        /// </summary>
        [ComVisibleAttribute(false), TableType]
        public Int32 INCKEYNO
        {
            // A null from storage reads as 0, so an unset key and a stored 0 look the same to
            // callers. The setter always stores a boxed int and never null.
            get { var propVal = GetPropertyValue("INCKEYNO"); return propVal == null ? (Int32)0 : (Int32)propVal; }
            set { SetPropertyValue("INCKEYNO", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public Byte? DURUM
        {
            get { var propVal = GetPropertyValue("DURUM"); return propVal == null ? (Byte?)null : (Byte?)propVal; }
            set { SetPropertyValue("DURUM", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public Int32? EFATINCKEYNO
        {
            // Unlike INCKEYNO, a null value stays null here, so callers can tell "not set" apart
            // from 0.
            get { var propVal = GetPropertyValue("EFATINCKEYNO"); return propVal == null ? (Int32?)null : (Int32?)propVal; }
            set { SetPropertyValue("EFATINCKEYNO", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public Decimal? F_YEDEK1
        {
            get { var propVal = GetPropertyValue("F_YEDEK1"); return propVal == null ? (Decimal?)null : (Decimal?)propVal; }
            set { SetPropertyValue("F_YEDEK1", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public Decimal? F_YEDEK2
        {
            get { var propVal = GetPropertyValue("F_YEDEK2"); return propVal == null ? (Decimal?)null : (Decimal?)propVal; }
            set { SetPropertyValue("F_YEDEK2", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public String FATIRS_NO
        {
            get { var propVal = GetPropertyValue("FATIRS_NO"); return propVal == null ? (String)null : (String)propVal; }
            set { SetPropertyValue("FATIRS_NO", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public String FTIRSIP
        {
            get { var propVal = GetPropertyValue("FTIRSIP"); return propVal == null ? (String)null : (String)propVal; }
            set { SetPropertyValue("FTIRSIP", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public Decimal? GENELTOPLAM
        {
            // This total is stored and returned as given. No code here derives it from BRUTTUTAR,
            // KDV, OTV or the line items, so keeping them consistent is up to whoever sets them.
            get { var propVal = GetPropertyValue("GENELTOPLAM"); return propVal == null ? (Decimal?)null : (Decimal?)propVal; }
            set { SetPropertyValue("GENELTOPLAM", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public Int32? I_YEDEK1
        {
            get { var propVal = GetPropertyValue("I_YEDEK1"); return propVal == null ? (Int32?)null : (Int32?)propVal; }
            set { SetPropertyValue("I_YEDEK1", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public Int32? I_YEDEK2
        {
            get { var propVal = GetPropertyValue("I_YEDEK2"); return propVal == null ? (Int32?)null : (Int32?)propVal; }
            set { SetPropertyValue("I_YEDEK2", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public Decimal? KDV
        {
            get { var propVal = GetPropertyValue("KDV"); return propVal == null ? (Decimal?)null : (Decimal?)propVal; }
            set { SetPropertyValue("KDV", value); }
        }

        /// <summary>
        /// KDV1O through KDV7T form seven numbered pairs, each kept under its own key. The class
        /// neither links the pairs to each other nor checks them against KDV or the TblEfatMasTaxes
        /// list.
        /// </summary>
        [ComVisibleAttribute(false), TableType]
        public Decimal? KDV1O
        {
            get { var propVal = GetPropertyValue("KDV1O"); return propVal == null ? (Decimal?)null : (Decimal?)propVal; }
            set { SetPropertyValue("KDV1O", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public Decimal? KDV1T
        {
            get { var propVal = GetPropertyValue("KDV1T"); return propVal == null ? (Decimal?)null : (Decimal?)propVal; }
            set { SetPropertyValue("KDV1T", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public Decimal? KDV2O
        {
            get { var propVal = GetPropertyValue("KDV2O"); return propVal == null ? (Decimal?)null : (Decimal?)propVal; }
            set { SetPropertyValue("KDV2O", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public Decimal? KDV2T
        {
            get { var propVal = GetPropertyValue("KDV2T"); return propVal == null ? (Decimal?)null : (Decimal?)propVal; }
            set { SetPropertyValue("KDV2T", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public Decimal? KDV3O
        {
            get { var propVal = GetPropertyValue("KDV3O"); return propVal == null ? (Decimal?)null : (Decimal?)propVal; }
            set { SetPropertyValue("KDV3O", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public Decimal? KDV3T
        {
            get { var propVal = GetPropertyValue("KDV3T"); return propVal == null ? (Decimal?)null : (Decimal?)propVal; }
            set { SetPropertyValue("KDV3T", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public Decimal? KDV4O
        {
            get { var propVal = GetPropertyValue("KDV4O"); return propVal == null ? (Decimal?)null : (Decimal?)propVal; }
            set { SetPropertyValue("KDV4O", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public Decimal? KDV4T
        {
            get { var propVal = GetPropertyValue("KDV4T"); return propVal == null ? (Decimal?)null : (Decimal?)propVal; }
            set { SetPropertyValue("KDV4T", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public Decimal? KDV5O
        {
            get { var propVal = GetPropertyValue("KDV5O"); return propVal == null ? (Decimal?)null : (Decimal?)propVal; }
            set { SetPropertyValue("KDV5O", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public Decimal? KDV5T
        {
            get { var propVal = GetPropertyValue("KDV5T"); return propVal == null ? (Decimal?)null : (Decimal?)propVal; }
            set { SetPropertyValue("KDV5T", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public Decimal? KDV6O
        {
            get { var propVal = GetPropertyValue("KDV6O"); return propVal == null ? (Decimal?)null : (Decimal?)propVal; }
            set { SetPropertyValue("KDV6O", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public Decimal? KDV6T
        {
            get { var propVal = GetPropertyValue("KDV6T"); return propVal == null ? (Decimal?)null : (Decimal?)propVal; }
            set { SetPropertyValue("KDV6T", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public Decimal? KDV7O
        {
            get { var propVal = GetPropertyValue("KDV7O"); return propVal == null ? (Decimal?)null : (Decimal?)propVal; }
            set { SetPropertyValue("KDV7O", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public Decimal? KDV7T
        {
            get { var propVal = GetPropertyValue("KDV7T"); return propVal == null ? (Decimal?)null : (Decimal?)propVal; }
            set { SetPropertyValue("KDV7T", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public Decimal? OTV
        {
            get { var propVal = GetPropertyValue("OTV"); return propVal == null ? (Decimal?)null : (Decimal?)propVal; }
            set { SetPropertyValue("OTV", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public String OTVTIP
        {
            get { var propVal = GetPropertyValue("OTVTIP"); return propVal == null ? (String)null : (String)propVal; }
            set { SetPropertyValue("OTVTIP", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public Byte? PROFILEID
        {
            get { var propVal = GetPropertyValue("PROFILEID"); return propVal == null ? (Byte?)null : (Byte?)propVal; }
            set { SetPropertyValue("PROFILEID", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public Int32? RESPONSECODE
        {
            get { var propVal = GetPropertyValue("RESPONSECODE"); return propVal == null ? (Int32?)null : (Int32?)propVal; }
            set { SetPropertyValue("RESPONSECODE", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public String S_YEDEK1
        {
            get { var propVal = GetPropertyValue("S_YEDEK1"); return propVal == null ? (String)null : (String)propVal; }
            set { SetPropertyValue("S_YEDEK1", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public String S_YEDEK2
        {
            get { var propVal = GetPropertyValue("S_YEDEK2"); return propVal == null ? (String)null : (String)propVal; }
            set { SetPropertyValue("S_YEDEK2", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public String SENDERNAME
        {
            get { var propVal = GetPropertyValue("SENDERNAME"); return propVal == null ? (String)null : (String)propVal; }
            set { SetPropertyValue("SENDERNAME", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public String SENDERVNO
        {
            get { var propVal = GetPropertyValue("SENDERVNO"); return propVal == null ? (String)null : (String)propVal; }
            set { SetPropertyValue("SENDERVNO", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public DateTime? SIPARIS_TARIH
        {
            get { var propVal = GetPropertyValue("SIPARIS_TARIH"); return propVal == null ? (DateTime?)null : (DateTime?)propVal; }
            set { SetPropertyValue("SIPARIS_TARIH", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public String SIPARISNO
        {
            get { var propVal = GetPropertyValue("SIPARISNO"); return propVal == null ? (String)null : (String)propVal; }
            set { SetPropertyValue("SIPARISNO", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public Int16? SUBE_KODU
        {
            // The stored object must be a boxed short. A boxed int from a wider source column
            // makes this cast throw.
            get { var propVal = GetPropertyValue("SUBE_KODU"); return propVal == null ? (Int16?)null : (Int16?)propVal; }
            set { SetPropertyValue("SUBE_KODU", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public DateTime? TARIH
        {
            get { var propVal = GetPropertyValue("TARIH"); return propVal == null ? (DateTime?)null : (DateTime?)propVal; }
            set { SetPropertyValue("TARIH", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public Byte? TIPI
        {
            get { var propVal = GetPropertyValue("TIPI"); return propVal == null ? (Byte?)null : (Byte?)propVal; }
            set { SetPropertyValue("TIPI", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public String UUID
        {
            get { var propVal = GetPropertyValue("UUID"); return propVal == null ? (String)null : (String)propVal; }
            set { SetPropertyValue("UUID", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public String YEDEK11
        {
            get { var propVal = GetPropertyValue("YEDEK11"); return propVal == null ? (String)null : (String)propVal; }
            set { SetPropertyValue("YEDEK11", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public String YEDEK12
        {
            get { var propVal = GetPropertyValue("YEDEK12"); return propVal == null ? (String)null : (String)propVal; }
            set { SetPropertyValue("YEDEK12", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public String TAXEXEMPTIONREASON
        {
            get { var propVal = GetPropertyValue("TAXEXEMPTIONREASON"); return propVal == null ? (String)null : (String)propVal; }
            set { SetPropertyValue("TAXEXEMPTIONREASON", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public Int32? TAXEXEMPTIONREASONCODE
        {
            // The fallback on null is 0, not null, so this Int32? getter never returns null.
            // Assigning null and reading it back gives 0, and HasValue is always true.
            get { var propVal = GetPropertyValue("TAXEXEMPTIONREASONCODE"); return propVal == null ? (Int32?)0 : (Int32?)propVal; }
            set { SetPropertyValue("TAXEXEMPTIONREASONCODE", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public String PAYMENTMEANSCODE
        {
            get { var propVal = GetPropertyValue("PAYMENTMEANSCODE"); return propVal == null ? (String)null : (String)propVal; }
            set { SetPropertyValue("PAYMENTMEANSCODE", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public String DLVTERMSID
        {
            get { var propVal = GetPropertyValue("DLVTERMSID"); return propVal == null ? (String)null : (String)propVal; }
            set { SetPropertyValue("DLVTERMSID", value); }
        }



        #endregion

        #region GENERATED PROPERTIES (WITH AUTO IMPLEMENTATION)
        /// <summary>
        /// These lists are held in compiler-generated fields, not in the keyed storage, and carry
        /// no TableType attribute. They stay null until assigned or until the first matching Add
        /// call, so direct readers must handle null.
        /// </summary>
        [ComVisibleAttribute(false)]
        public List<TBLEFATKALEM> TblEfatKalems { get; set; }

        [ComVisibleAttribute(false)]
        public List<TBLEFATNOTES> TblEfatNotes { get; set; }

        [ComVisibleAttribute(false)]
        public List<Entity.TBLEFATMASTAX> TblEfatMasTaxes { get; set; }
        #endregion

        #region Collection Add Method

        /// <summary>
        /// Creates the list on the first call, then appends. Items keep the order of the calls.
        /// Null items and repeated instances are added without any check, and the method sets no
        /// link field on the item, such as a master key.
        /// </summary>
        public void AddKalem(TBLEFATKALEM kalem)
        {
            if (TblEfatKalems == null) TblEfatKalems = new List<TBLEFATKALEM>();
            TblEfatKalems.Add(kalem);
        }
        /// <summary>
        /// Works like AddKalem for notes. A TblEfatNotes set to null earlier is replaced by a new
        /// empty list before the append.
        /// </summary>
        public void AddNote(TBLEFATNOTES note)
        {
            if (TblEfatNotes == null) TblEfatNotes = new List<TBLEFATNOTES>();
            TblEfatNotes.Add(note);
        }
        /// <summary>
        /// Works like AddKalem for tax entries, whose type lives in the Entity namespace.
        /// </summary>
        public void AddTax(Entity.TBLEFATMASTAX tax)
        {
            if (TblEfatMasTaxes == null) TblEfatMasTaxes = new List<Entity.TBLEFATMASTAX>();
            TblEfatMasTaxes.Add(tax);
        }
        #endregion
    }
}
