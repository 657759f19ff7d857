/*
 * Holds one invoice line as column-named properties whose values live in the TBLBASE dictionary,
 * so CreateParameters can turn each [TableType] property into a command parameter. Getters read by
 * name and cast the stored object back to the declared type. Setters store the value, and a few
 * string columns pass through SafeSubstring first. The three list properties carry child tax,
 * delivery and note records. They lack [TableType], so they never become parameters, and the Add
 * methods create each list on first use.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Dorlevel.EFatura.DataObjects.Entity;

namespace Dorlevel.EFatura.DataObjects
{
    /// <summary>
    /// The name string each property passes to the base methods must equal the property's own name,
    /// or GetPropertyValue and SetPropertyValue throw; [TableType] is what makes CreateParameters
    /// send a property.
    /// </summary>
    [ComVisible(true)]
    public class TBLEFATKALEM : TBLBASE
    {
        #region "Properties."

        /// <summary>
        /// Pattern for every column below: the getter returns null when nothing was stored and
        /// otherwise casts the stored object, and the setter stores under the same name the getter
        /// reads.
        /// </summary>
        [TableType]
        [ComVisible(false)]
        public string ACIKLAMA
        {
            get
            {
                var pValue = GetPropertyValue("ACIKLAMA");
                // The cast is exact, so a value of another runtime type stored through
                // SetPropertyValue (an int into this string column) throws InvalidCastException
                // here, not when it was set.
                return pValue == null ? null : (string)pValue;
            }
            set { SetPropertyValue("ACIKLAMA", value); }
        }

        /// <summary>
        /// As with the other string columns, null and empty stay distinct: an empty string is
        /// stored and sent as is, while null reaches the command as DBNull.
        /// </summary>
        [TableType]
        [ComVisible(false)]
        public string C_YEDEK1
        {
            get
            {
                var pValue = GetPropertyValue("C_YEDEK1");
                return pValue == null ? null : (string)pValue;
            }
            set { SetPropertyValue("C_YEDEK1", value); }
        }

        [TableType]
        [ComVisible(false)]
        public string C_YEDEK2
        {
            get
            {
                var pValue = GetPropertyValue("C_YEDEK2");
                return pValue == null ? null : (string)pValue;
            }
            set { SetPropertyValue("C_YEDEK2", value); }
        }

        [TableType]
        [ComVisible(false)]
        public DateTime? D_YEDEK1
        {
            get
            {
                var pValue = GetPropertyValue("D_YEDEK1");
                // Unboxing to DateTime? accepts a boxed DateTime; DBNull never arrives here
                // because SetPropertyValue turns it into null.
                return pValue == null ? null : (DateTime?)pValue;
            }
            set { SetPropertyValue("D_YEDEK1", value); }
        }

        [TableType]
        [ComVisible(false)]
        public DateTime? D_YEDEK2
        {
            get
            {
                var pValue = GetPropertyValue("D_YEDEK2");
                return pValue == null ? null : (DateTime?)pValue;
            }
            set { SetPropertyValue("D_YEDEK2", value); }
        }

        [TableType]
        [ComVisible(false)]
        public int? EFATMASINC
        {
            get
            {
                var pValue = GetPropertyValue("EFATMASINC");
                // A boxed int unboxes to int?, but a boxed long or short from a reader does not,
                // so callers must store exactly int in this and the other int? columns.
                return pValue == null ? null : (int?)pValue;
            }
            set { SetPropertyValue("EFATMASINC", value); }
        }

        [TableType]
        [ComVisible(false)]
        public decimal? F_YEDEK1
        {
            get
            {
                var pValue = GetPropertyValue("F_YEDEK1");
                // The same exact-type rule holds for decimal? columns: a boxed double or int
                // stored under this name makes the getter throw.
                return pValue == null ? null : (decimal?)pValue;
            }
            set { SetPropertyValue("F_YEDEK1", value); }
        }

        [TableType]
        [ComVisible(false)]
        public decimal? F_YEDEK2
        {
            get
            {
                var pValue = GetPropertyValue("F_YEDEK2");
                return pValue == null ? null : (decimal?)pValue;
            }
            set { SetPropertyValue("F_YEDEK2", value); }
        }

        [TableType]
        [ComVisible(false)]
        public int? I_YEDEK1
        {
            get
            {
                var pValue = GetPropertyValue("I_YEDEK1");
                return pValue == null ? null : (int?)pValue;
            }
            set { SetPropertyValue("I_YEDEK1", value); }
        }

        [TableType]
        [ComVisible(false)]
        public int? I_YEDEK2
        {
            get
            {
                var pValue = GetPropertyValue("I_YEDEK2");
                return pValue == null ? null : (int?)pValue;
            }
            set { SetPropertyValue("I_YEDEK2", value); }
        }

        [TableType]
        [ComVisible(false)]
        public DateTime? IRSALIYE_TARIH
        {
            get
            {
                var pValue = GetPropertyValue("IRSALIYE_TARIH");
                return pValue == null ? null : (DateTime?)pValue;
            }
            set { SetPropertyValue("IRSALIYE_TARIH", value); }
        }

        [TableType]
        [ComVisible(false)]
        public string IRSALIYENO
        {
            get
            {
                var pValue = GetPropertyValue("IRSALIYENO");
                return pValue == null ? null : (string)pValue;
            }
            set { SetPropertyValue("IRSALIYENO", value); }
        }

        [TableType]
        [ComVisible(false)]
        public string ISKACIK
        {
            get
            {
                var pValue = GetPropertyValue("ISKACIK");
                return pValue == null ? null : (string)pValue;
            }
            // Unlike most setters, this one stores value.SafeSubstring(0, 100) rather than the raw
            // string, so a later read returns that helper's result, not necessarily what was
            // assigned.
            set { SetPropertyValue("ISKACIK", value.SafeSubstring(0, 100)); }
        }

        [TableType]
        [ComVisible(false)]
        public decimal? ISKTUT
        {
            get
            {
                var pValue = GetPropertyValue("ISKTUT");
                return pValue == null ? null : (decimal?)pValue;
            }
            set { SetPropertyValue("ISKTUT", value); }
        }

        [TableType]
        [ComVisible(false)]
        public decimal? KDV
        {
            get
            {
                var pValue = GetPropertyValue("KDV");
                return pValue == null ? null : (decimal?)pValue;
            }
            set { SetPropertyValue("KDV", value); }
        }

        [TableType]
        [ComVisible(false)]
        public string OLCUBR
        {
            get
            {
                var pValue = GetPropertyValue("OLCUBR");
                return pValue == null ? null : (string)pValue;
            }
            set { SetPropertyValue("OLCUBR", value); }
        }

        [TableType]
        [ComVisible(false)]
        public string S_YEDEK1
        {
            get
            {
                var pValue = GetPropertyValue("S_YEDEK1");
                return pValue == null ? null : (string)pValue;
            }
            set { SetPropertyValue("S_YEDEK1", value); }
        }

        [TableType]
        [ComVisible(false)]
        public string S_YEDEK2
        {
            get
            {
                var pValue = GetPropertyValue("S_YEDEK2");
                return pValue == null ? null : (string)pValue;
            }
            set { SetPropertyValue("S_YEDEK2", value); }
        }

        [TableType]
        [ComVisible(false)]
        public string STOK_ADI
        {
            get
            {
                var pValue = GetPropertyValue("STOK_ADI");
                return pValue == null ? null : (string)pValue;
            }
            set { SetPropertyValue("STOK_ADI", value); }
        }

        [TableType]
        [ComVisible(false)]
        public string STOK_KODU
        {
            get
            {
                var pValue = GetPropertyValue("STOK_KODU");
                return pValue == null ? null : (string)pValue;
            }
            // Stores value.SafeSubstring(0, 35), the same limit SIPARISNO uses; plain string
            // setters such as STOK_ADI store their input unchanged.
            set { SetPropertyValue("STOK_KODU", value.SafeSubstring(0, 35)); }
        }

        [TableType]
        [ComVisible(false)]
        public decimal? STRA_BF
        {
            get
            {
                var pValue = GetPropertyValue("STRA_BF");
                return pValue == null ? null : (decimal?)pValue;
            }
            set { SetPropertyValue("STRA_BF", value); }
        }

        [TableType]
        [ComVisible(false)]
        public decimal? STRA_DOVFIAT
        {
            get
            {
                var pValue = GetPropertyValue("STRA_DOVFIAT");
                return pValue == null ? null : (decimal?)pValue;
            }
            set { SetPropertyValue("STRA_DOVFIAT", value); }
        }

        [TableType]
        [ComVisible(false)]
        public byte? STRA_DOVTIP
        {
            get
            {
                var pValue = GetPropertyValue("STRA_DOVTIP");
                // Only a boxed byte unboxes here, so storing a plain int such as 1 through
                // SetPropertyValue makes this getter throw; assigning through this typed property
                // avoids that.
                return pValue == null ? null : (byte?)pValue;
            }
            set { SetPropertyValue("STRA_DOVTIP", value); }
        }

        [TableType]
        [ComVisible(false)]
        public decimal? STRA_GCMIK
        {
            get
            {
                var pValue = GetPropertyValue("STRA_GCMIK");
                return pValue == null ? null : (decimal?)pValue;
            }
            set { SetPropertyValue("STRA_GCMIK", value); }
        }

        [TableType]
        [ComVisible(false)]
        public string URETICI_KODU
        {
            get
            {
                var pValue = GetPropertyValue("URETICI_KODU");
                return pValue == null ? null : (string)pValue;
            }
            set { SetPropertyValue("URETICI_KODU", value); }
        }

        [TableType]
        [ComVisible(false)]
        public string ALICI_STOK_KODU
        {
            get
            {
                var pValue = GetPropertyValue("ALICI_STOK_KODU");
                return pValue == null ? null : (string)pValue;
            }
            set { SetPropertyValue("ALICI_STOK_KODU", value); }
        }

        /// <summary>
        /// Like the other decimal? columns, this value keeps full decimal precision in the
        /// dictionary; the base sends it with whatever DbType TypeMapper returns for decimal?.
        /// </summary>
        [TableType]
        [ComVisible(false)]
        public decimal? OIVORAN
        {
            get
            {
                var pValue = GetPropertyValue("OIVORAN");
                return pValue == null ? null : (decimal?)pValue;
            }
            set { SetPropertyValue("OIVORAN", value); }
        }

        [TableType]
        [ComVisible(false)]
        public decimal? OIVTUTAR
        {
            get
            {
                var pValue = GetPropertyValue("OIVTUTAR");
                return pValue == null ? null : (decimal?)pValue;
            }
            set { SetPropertyValue("OIVTUTAR", value); }
        }

        [TableType]
        [ComVisible(false)]
        public string TAXEXEMPTIONREASON
        {
            get
            {
                var pValue = GetPropertyValue("TAXEXEMPTIONREASON");
                return pValue == null ? null : (string)pValue;
            }
            set { SetPropertyValue("TAXEXEMPTIONREASON", value); }
        }

        [TableType]
        [ComVisible(false)]
        public int? TAXEXEMPTIONREASONCODE
        {
            get
            {
                var pValue = GetPropertyValue("TAXEXEMPTIONREASONCODE");
                // Unlike every other getter, an unset or null value reads as 0, never null. For
                // example, a fresh line returns 0 here, while CreateParameters still sends DBNull
                // because it reads the dictionary directly.
                return new int?(pValue == null ? 0 : (int)pValue);
            }
            set { SetPropertyValue("TAXEXEMPTIONREASONCODE", value); }
        }

        [TableType]
        [ComVisible(false)]
        public int? IRSKONT
        {
            get
            {
                var pValue = GetPropertyValue("IRSKONT");
                return pValue == null ? null : (int?)pValue;
            }
            set { SetPropertyValue("IRSKONT", value); }
        }

        [TableType]
        [ComVisible(false)]
        public string SIPARISNO
        {
            get
            {
                var pValue = GetPropertyValue("SIPARISNO");
                return pValue == null ? null : (string)pValue;
            }
            // Stored through SafeSubstring(0, 35) like STOK_KODU, so reading SIPARISNO back may
            // not return the assigned string.
            set { SetPropertyValue("SIPARISNO", value.SafeSubstring(0, 35)); }
        }

        [TableType]
        [ComVisible(false)]
        public int? SIPKONT
        {
            get
            {
                var pValue = GetPropertyValue("SIPKONT");
                return pValue == null ? null : (int?)pValue;
            }
            set { SetPropertyValue("SIPKONT", value); }
        }

        [TableType]
        [ComVisible(false)]
        public DateTime? SIPARIS_TARIH
        {
            get
            {
                var pValue = GetPropertyValue("SIPARIS_TARIH");
                return pValue == null ? null : (DateTime?)pValue;
            }
            set { SetPropertyValue("SIPARIS_TARIH", value); }
        }

        /// <summary>
        /// The delivery-address columns from here on are plain strings stored unchanged. Each still
        /// carries [TableType], so adding, removing or renaming one changes the parameters
        /// CreateParameters emits.
        /// </summary>
        [TableType]
        [ComVisible(false)]
        public string DLVADDSTREET
        {
            get
            {
                var pValue = GetPropertyValue("DLVADDSTREET");
                return pValue == null ? null : (string)pValue;
            }
            set { SetPropertyValue("DLVADDSTREET", value); }
        }

        [TableType]
        [ComVisible(false)]
        public string DLVADDBUILDNAME
        {
            get
            {
                var pValue = GetPropertyValue("DLVADDBUILDNAME");
                return pValue == null ? null : (string)pValue;
            }
            set { SetPropertyValue("DLVADDBUILDNAME", value); }
        }

        [TableType]
        [ComVisible(false)]
        public string DLVADDBUILDNUMBER
        {
            get
            {
                var pValue = GetPropertyValue("DLVADDBUILDNUMBER");
                return pValue == null ? null : (string)pValue;
            }
            set { SetPropertyValue("DLVADDBUILDNUMBER", value); }
        }

        [TableType]
        [ComVisible(false)]
        public string DLVADDCITYNAME
        {
            get
            {
                var pValue = GetPropertyValue("DLVADDCITYNAME");
                return pValue == null ? null : (string)pValue;
            }
            set { SetPropertyValue("DLVADDCITYNAME", value); }
        }

        [TableType]
        [ComVisible(false)]
        public string DLVADDCOUNTRY
        {
            get
            {
                var pValue = GetPropertyValue("DLVADDCOUNTRY");
                return pValue == null ? null : (string)pValue;
            }
            set { SetPropertyValue("DLVADDCOUNTRY", value); }
        }

        [TableType]
        [ComVisible(false)]
        public string DLVSHPGOODCUSTOMID
        {
            get
            {
                var pValue = GetPropertyValue("DLVSHPGOODCUSTOMID");
                return pValue == null ? null : (string)pValue;
            }
            set { SetPropertyValue("DLVSHPGOODCUSTOMID", value); }
        }

        [TableType]
        [ComVisible(false)]
        public string DLVSHPTRAMODECODE
        {
            get
            {
                var pValue = GetPropertyValue("DLVSHPTRAMODECODE");
                return pValue == null ? null : (string)pValue;
            }
            set { SetPropertyValue("DLVSHPTRAMODECODE", value); }
        }

        [TableType]
        [ComVisible(false)]
        public string DLVADDPOSTALZONE
        {
            get
            {
                var pValue = GetPropertyValue("DLVADDPOSTALZONE");
                return pValue == null ? null : (string)pValue;
            }
            set { SetPropertyValue("DLVADDPOSTALZONE", value); }
        }

        /// <summary>
        /// Child tax records. Without [TableType], this list is skipped by CreateParameters, and it
        /// is null until it is assigned or filled by AddTax.
        /// </summary>
        [ComVisible(false)]
        public List<TBLEFATKALEMTAX> TblEfatKalemTaxes { get; set; }

        /// <summary>
        /// Child delivery records, skipped by CreateParameters and null until assigned or filled by
        /// AddDelivery.
        /// </summary>
        [ComVisible(false)]
        public List<TBLEFATKALEMDELIVERY> EfatKalemDeliveries { get; set; }

        /// <summary>
        /// Child line notes, skipped by CreateParameters and null until assigned or filled by
        /// AddNote.
        /// </summary>
        [ComVisible(false)]
        public List<TBLEFATKALEMNOTES> TblEfatKalemNotes { get; set; }

        #endregion

        #region "Methods"

        /// <summary>
        /// Creates the list on first use so callers need not set it up; null items are added as
        /// given, and the same object can be added twice.
        /// </summary>
        public void AddDelivery(TBLEFATKALEMDELIVERY delivery)
        {
            if (EfatKalemDeliveries == null)
            {
                EfatKalemDeliveries = new List<TBLEFATKALEMDELIVERY>();
            }

            EfatKalemDeliveries.Add(delivery);
        }

        /// <summary>
        /// Same lazy creation as AddDelivery; a list already assigned through the property setter
        /// is appended to, not replaced.
        /// </summary>
        public void AddTax(TBLEFATKALEMTAX tax)
        {
            if (TblEfatKalemTaxes == null)
            {
                TblEfatKalemTaxes = new List<TBLEFATKALEMTAX>();
            }

            TblEfatKalemTaxes.Add(tax);
        }

        /// <summary>
        /// Appends to TblEfatKalemNotes, creating it first if it is null; the list keeps the order
        /// of the calls.
        /// </summary>
        public void AddNote(TBLEFATKALEMNOTES note)
        {
            if (TblEfatKalemNotes == null)
            {
                TblEfatKalemNotes = new List<TBLEFATKALEMNOTES>();
            }

            TblEfatKalemNotes.Add(note);
        }

        #endregion
    }
}
