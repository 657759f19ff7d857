/*
 * Defines two row types on top of TBLBASE whose properties hold no fields of their own. Every
 * getter reads through GetPropertyValue and every setter writes through SetPropertyValue, keyed by
 * the property's own name via nameof, so all row state lives in the base class. Value-type getters
 * turn a null stored object into the type's default before casting. Several string setters pass
 * the value through SafeSubstring with a per-column length before storing it, while others store
 * it unchanged.
 */
namespace Dorlevel.EFatura.DataObjects
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Row type with a key, a reference id, stock and quantity columns, each quantity paired with a
    /// unit string, audit columns and numbered spare columns. The class and every property are
    /// marked ComVisible(false).
    /// </summary>
    [ComVisible(false)]
    public class TBLEIRSYANITKALEM : TBLBASE
    {
        [ComVisible(false)]
        [TableType]
        public int INCKEYNO
        {
            get
            {
                // nameof yields the literal "INCKEYNO", so the storage key always matches the
                // property name. Renaming the property also renames the key it reads and writes.
                var obj = GetPropertyValue(nameof(INCKEYNO));
                // Because INCKEYNO is a non-nullable int, a missing (null) value reads back as 0
                // and cannot be told apart from a stored 0. The cast is an unbox, so the stored
                // object must be a boxed int; a boxed long or decimal throws InvalidCastException.
                return obj == null ? default : (int) obj;
            }

            // The int is boxed into an object when it is handed to SetPropertyValue, which is the
            // form the getter's unboxing cast expects.
            set => SetPropertyValue(nameof(INCKEYNO), value);
        }


        [ComVisible(false)]
        [TableType]
        public string REFYANITID
        {
            get => (string) GetPropertyValue(nameof(REFYANITID));
            // The value goes through SafeSubstring(0, 50) before it is stored. The length argument
            // differs by column: 50 here and for STOK_KODU and DURUM, 8 for the unit columns, and
            // 100 for KALEM_ACIKLAMA.
            set => SetPropertyValue(nameof(REFYANITID), value.SafeSubstring(0, 50));
        }


        [ComVisible(false)]
        [TableType]
        public int?  KALEM_SIRANO
        {
            get
            {
                var obj = GetPropertyValue(nameof(KALEM_SIRANO));
                // For int? the default is null, so a null stored object stays null. A boxed int
                // unboxes directly into int?, so 5 reads back as 5.
                return obj == null ? default : (int ?) obj;
            }

            // A null value is stored as a null object, which the getter above returns as null
            // rather than 0.
            set => SetPropertyValue(nameof(KALEM_SIRANO), value);
        }


        [ComVisible(false)]
        [TableType]
        public string STOK_KODU
        {
            get => (string) GetPropertyValue(nameof(STOK_KODU));
            set => SetPropertyValue(nameof(STOK_KODU), value.SafeSubstring(0, 50));
        }


        [ComVisible(false)]
        [TableType]
        public string STOK_ISIM
        {
            get => (string) GetPropertyValue(nameof(STOK_ISIM));
            // Unlike STOK_KODU, this setter does not call SafeSubstring, so the string is stored
            // exactly as given. The same holds for KAYITYAPANKUL, DUZELTMEYAPANKUL and the YEDEK
            // string columns.
            set => SetPropertyValue(nameof(STOK_ISIM), value);
        }


        [ComVisible(false)]
        [TableType]
        public double? IRSALIYE_MIKTAR
        {
            get
            {
                var obj = GetPropertyValue(nameof(IRSALIYE_MIKTAR));
                // The unboxing cast to double? needs a boxed double. A boxed float or decimal in
                // storage throws InvalidCastException rather than converting.
                return obj == null ? default : (double ?) obj;
            }

            set => SetPropertyValue(nameof(IRSALIYE_MIKTAR), value);
        }


        [ComVisible(false)]
        [TableType]
        public string IRSALIYE_OLCUBR
        {
            get => (string) GetPropertyValue(nameof(IRSALIYE_OLCUBR));
            // Unit strings for each quantity use the length argument 8. RET_OLCUBR, EKSIK_OLCUBR,
            // FAZLA_OLCUBR and TESLIM_OLCUBR follow the same pattern as this one.
            set => SetPropertyValue(nameof(IRSALIYE_OLCUBR), value.SafeSubstring(0, 8));
        }


        [ComVisible(false)]
        [TableType]
        public double? RET_MIKTAR
        {
            get
            {
                var obj = GetPropertyValue(nameof(RET_MIKTAR));
                return obj == null ? default : (double ?) obj;
            }

            set => SetPropertyValue(nameof(RET_MIKTAR), value);
        }


        [ComVisible(false)]
        [TableType]
        public string RET_OLCUBR
        {
            get => (string) GetPropertyValue(nameof(RET_OLCUBR));
            set => SetPropertyValue(nameof(RET_OLCUBR), value.SafeSubstring(0, 8));
        }


        [ComVisible(false)]
        [TableType]
        public double? EKSIK_MIKTAR
        {
            get
            {
                var obj = GetPropertyValue(nameof(EKSIK_MIKTAR));
                return obj == null ? default : (double ?) obj;
            }

            set => SetPropertyValue(nameof(EKSIK_MIKTAR), value);
        }


        [ComVisible(false)]
        [TableType]
        public string EKSIK_OLCUBR
        {
            get => (string) GetPropertyValue(nameof(EKSIK_OLCUBR));
            set => SetPropertyValue(nameof(EKSIK_OLCUBR), value.SafeSubstring(0, 8));
        }


        [ComVisible(false)]
        [TableType]
        public double? FAZLA_MIKTAR
        {
            get
            {
                var obj = GetPropertyValue(nameof(FAZLA_MIKTAR));
                return obj == null ? default : (double ?) obj;
            }

            set => SetPropertyValue(nameof(FAZLA_MIKTAR), value);
        }


        [ComVisible(false)]
        [TableType]
        public string FAZLA_OLCUBR
        {
            get => (string) GetPropertyValue(nameof(FAZLA_OLCUBR));
            set => SetPropertyValue(nameof(FAZLA_OLCUBR), value.SafeSubstring(0, 8));
        }


        [ComVisible(false)]
        [TableType]
        public double? TESLIM_MIKTAR
        {
            get
            {
                var obj = GetPropertyValue(nameof(TESLIM_MIKTAR));
                return obj == null ? default : (double ?) obj;
            }

            set => SetPropertyValue(nameof(TESLIM_MIKTAR), value);
        }


        [ComVisible(false)]
        [TableType]
        public string TESLIM_OLCUBR
        {
            get => (string) GetPropertyValue(nameof(TESLIM_OLCUBR));
            set => SetPropertyValue(nameof(TESLIM_OLCUBR), value.SafeSubstring(0, 8));
        }


        [ComVisible(false)]
        [TableType]
        public string KALEM_ACIKLAMA
        {
            get => (string) GetPropertyValue(nameof(KALEM_ACIKLAMA));
            // The description column is the only one here that uses the length argument 100.
            set => SetPropertyValue(nameof(KALEM_ACIKLAMA), value.SafeSubstring(0, 100));
        }


        [ComVisible(false)]
        [TableType]
        public string DURUM
        {
            get => (string) GetPropertyValue(nameof(DURUM));
            set => SetPropertyValue(nameof(DURUM), value.SafeSubstring(0, 50));
        }


        [ComVisible(false)]
        [TableType]
        public DateTime? KAYITTARIHI
        {
            get
            {
                var obj = GetPropertyValue(nameof(KAYITTARIHI));
                // This follows the same null-or-unbox pattern as the numeric columns. A null
                // stored object gives a null DateTime?, and anything other than a boxed DateTime
                // throws on the cast.
                return obj == null ? default : (DateTime?) obj;
            }

            set => SetPropertyValue(nameof(KAYITTARIHI), value);
        }


        [ComVisible(false)]
        [TableType]
        public string KAYITYAPANKUL
        {
            get => (string) GetPropertyValue(nameof(KAYITYAPANKUL));
            // The user-name audit columns are stored without a length argument, while their paired
            // date columns are nullable DateTime.
            set => SetPropertyValue(nameof(KAYITYAPANKUL), value);
        }


        [ComVisible(false)]
        [TableType]
        public DateTime? DUZELTMETARIHI
        {
            get
            {
                var obj = GetPropertyValue(nameof(DUZELTMETARIHI));
                return obj == null ? default : (DateTime?) obj;
            }

            set => SetPropertyValue(nameof(DUZELTMETARIHI), value);
        }


        [ComVisible(false)]
        [TableType]
        public string DUZELTMEYAPANKUL
        {
            get => (string) GetPropertyValue(nameof(DUZELTMEYAPANKUL));
            set => SetPropertyValue(nameof(DUZELTMEYAPANKUL), value);
        }


        [ComVisible(false)]
        [TableType]
        public string YEDEK1
        {
            get => (string) GetPropertyValue(nameof(YEDEK1));
            set => SetPropertyValue(nameof(YEDEK1), value);
        }


        [ComVisible(false)]
        [TableType]
        public string YEDEK10
        {
            get => (string) GetPropertyValue(nameof(YEDEK10));
            set => SetPropertyValue(nameof(YEDEK10), value);
        }


        [ComVisible(false)]
        [TableType]
        public string YEDEK2
        {
            get => (string) GetPropertyValue(nameof(YEDEK2));
            set => SetPropertyValue(nameof(YEDEK2), value);
        }


        [ComVisible(false)]
        [TableType]
        public int?  YEDEK3
        {
            get
            {
                var obj = GetPropertyValue(nameof(YEDEK3));
                // YEDEK3 and YEDEK4 are int? spare columns and read back exactly like
                // KALEM_SIRANO.
                return obj == null ? default : (int ?) obj;
            }

            set => SetPropertyValue(nameof(YEDEK3), value);
        }


        [ComVisible(false)]
        [TableType]
        public int?  YEDEK4
        {
            get
            {
                var obj = GetPropertyValue(nameof(YEDEK4));
                return obj == null ? default : (int ?) obj;
            }

            set => SetPropertyValue(nameof(YEDEK4), value);
        }


        [ComVisible(false)]
        [TableType]
        public float?  YEDEK5
        {
            get
            {
                var obj = GetPropertyValue(nameof(YEDEK5));
                // float? needs a boxed float (Single) in storage. A boxed double, as the double?
                // columns hold, would throw InvalidCastException here.
                return obj == null ? default : (float ?) obj;
            }

            set => SetPropertyValue(nameof(YEDEK5), value);
        }


        [ComVisible(false)]
        [TableType]
        public float?  YEDEK6
        {
            get
            {
                var obj = GetPropertyValue(nameof(YEDEK6));
                return obj == null ? default : (float ?) obj;
            }

            set => SetPropertyValue(nameof(YEDEK6), value);
        }


        [ComVisible(false)]
        [TableType]
        public DateTime?  YEDEK7
        {
            get
            {
                var obj = GetPropertyValue(nameof(YEDEK7));
                // YEDEK7 and YEDEK8 are nullable DateTime spare columns handled like KAYITTARIHI.
                return obj == null ? default : (DateTime?) obj;
            }

            set => SetPropertyValue(nameof(YEDEK7), value);
        }


        [ComVisible(false)]
        [TableType]
        public DateTime?  YEDEK8
        {
            get
            {
                var obj = GetPropertyValue(nameof(YEDEK8));
                return obj == null ? default : (DateTime?) obj;
            }

            set => SetPropertyValue(nameof(YEDEK8), value);
        }


        [ComVisible(false)]
        [TableType]
        public string YEDEK9
        {
            get => (string) GetPropertyValue(nameof(YEDEK9));
            set => SetPropertyValue(nameof(YEDEK9), value);
        }
    }


    /// <summary>
    /// This class is marked ComVisible(true), but each of its three properties is marked
    /// ComVisible(false).
    /// </summary>
    [ComVisible(true)]
    public class TBLENTEGEFAT : TBLBASE
    {
        /// <summary>
        /// ZARFID and UUID are plain string columns with no SafeSubstring call.
        /// </summary>
        [ComVisible(false)]
        [TableType]
        public string ZARFID
        {
            get => (string) GetPropertyValue(nameof(ZARFID));
            set => SetPropertyValue(nameof(ZARFID), value);
        }


        [ComVisible(false)]
        [TableType]
        public string UUID
        {
            get => (string) GetPropertyValue(nameof(UUID));
            set => SetPropertyValue(nameof(UUID), value);
        }


        [ComVisible(false)]
        [TableType]
        public int USERID
        {
            get
            {
                var obj = GetPropertyValue(nameof(USERID));
                // As with INCKEYNO, a missing USERID reads back as 0, and the stored object must
                // be a boxed int for the unboxing cast to succeed.
                return obj == null ? default : (int) obj;
            }

            set => SetPropertyValue(nameof(USERID), value);
        }
    }
}
