/*
 * Holds one record of named values (texts, a date, three single-precision amounts and typed spare
 * fields), all kept in the TBLBASE value store through GetPropertyValue and SetPropertyValue. Each
 * getter maps an absent value to its type's default. Byte and short properties read through
 * Convert; every other type uses an exact unboxing cast, so the stored object must already have
 * the property's type.
 */
namespace Dorlevel.EFatura.DataObjects {
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The class is visible to COM under this Guid, but each property is hidden by its own
    /// ComVisible(false), so COM clients see the type without these members.
    /// </summary>
    [Guid("D2F01132-D8E8-48BD-8CE2-621B124CE3E0"), ComVisible(true)]
    public class TBLEARSIVIVD : TBLBASE {

    // Constructor
    public TBLEARSIVIVD() {
    }

        #region BaseObject Members

        // Sıra
        [ComVisible(false), TableType(NetType = typeof(System.Int32))]
        public System.Int32 INCKEYNO {
            get {
                object __rv = GetPropertyValue("INCKEYNO");
                // Exact unboxing: the stored object must be a boxed Int32, and an absent value
                // reads as 0.
                return (__rv != null) ? (int) __rv : default(System.Int32);
            }
            set { SetPropertyValue("INCKEYNO", value); }
        }

        // Şube Kodu
        [ComVisible(false), TableType(NetType = typeof(System.Int16))]
        public System.Int16 SUBE_KODU {
            get {
                object __rv = GetPropertyValue("SUBE_KODU");
                // Convert.ToInt16 tolerates other numeric boxes, so a stored Int32 of 4 reads as
                // 4. Outside the Int16 range it throws OverflowException.
                return (__rv != null) ? Convert.ToInt16(__rv) : default(System.Int16);
            }
            set { SetPropertyValue("SUBE_KODU", value); }
        }

        // GIB_FATIRS_NO
        [ComVisible(false), TableType(NetType = typeof(System.String))]
        public System.String GIB_FATIRS_NO {
            get {
                object __rv = GetPropertyValue("GIB_FATIRS_NO");
                return (__rv != null) ? (string) __rv : default(System.String);
            }
            set { SetPropertyValue("GIB_FATIRS_NO", value); }
        }

        // TARIH
        [ComVisible(false), TableType(NetType = typeof(System.DateTime))]
        public System.DateTime TARIH {
            get {
                object __rv = GetPropertyValue("TARIH");
                // Non-nullable: an absent value reads as DateTime.MinValue, not null.
                return (__rv != null) ? (System.DateTime) __rv : default(System.DateTime);
            }
            set { SetPropertyValue("TARIH", value); }
        }

        // CARI_KODU
        [ComVisible(false), TableType(NetType = typeof(System.String))]
        public System.String CARI_KODU {
            get {
                object __rv = GetPropertyValue("CARI_KODU");
                return (__rv != null) ? (string) __rv : default(System.String);
            }
            set { SetPropertyValue("CARI_KODU", value); }
        }

        // UNVAN
        [ComVisible(false), TableType(NetType = typeof(System.String))]
        public System.String UNVAN {
            get {
                object __rv = GetPropertyValue("UNVAN");
                return (__rv != null) ? (string) __rv : default(System.String);
            }
            set { SetPropertyValue("UNVAN", value); }
        }

        // VKNTCKN
        [ComVisible(false), TableType(NetType = typeof(System.String))]
        public System.String VKNTCKN {
            get {
                object __rv = GetPropertyValue("VKNTCKN");
                return (__rv != null) ? (string) __rv : default(System.String);
            }
            set { SetPropertyValue("VKNTCKN", value); }
        }

        // TESISATNO
        [ComVisible(false), TableType(NetType = typeof(System.String))]
        public System.String TESISATNO {
            get {
                object __rv = GetPropertyValue("TESISATNO");
                return (__rv != null) ? (string) __rv : default(System.String);
            }
            set { SetPropertyValue("TESISATNO", value); }
        }

        // GONDERIMSEKLI
        [ComVisible(false), TableType(NetType = typeof(System.Byte))]
        public System.Byte GONDERIMSEKLI {
            get {
                object __rv = GetPropertyValue("GONDERIMSEKLI");
                // Read through Convert.ToByte like SUBE_KODU: a stored Int32 of 2 reads as 2, 256
                // or above throws OverflowException, and absent reads as 0.
                return (__rv != null) ? Convert.ToByte(__rv) : default(System.Byte);
            }
            set { SetPropertyValue("GONDERIMSEKLI", value); }
        }

        // VERGIDAHILTUTAR
        [ComVisible(false), TableType(NetType = typeof(Nullable<System.Single>))]
        public Nullable<System.Single> VERGIDAHILTUTAR {
            get {
                object __rv = GetPropertyValue("VERGIDAHILTUTAR");
                // Amounts are single-precision and must be stored as a boxed Single; a boxed
                // Decimal or Double throws InvalidCastException. Single keeps about seven
                // significant digits, so 12345678.91 reads back as 12345679.
                return (__rv != null) ? (Nullable<System.Single>) __rv : default(Nullable<System.Single>);
            }
            set { SetPropertyValue("VERGIDAHILTUTAR", value); }
        }

        // VERGITUTAR
        [ComVisible(false), TableType(NetType = typeof(Nullable<System.Single>))]
        public Nullable<System.Single> VERGITUTAR {
            get {
                object __rv = GetPropertyValue("VERGITUTAR");
                // No relation between VERGIDAHILTUTAR, VERGITUTAR and ODENECEKTUTAR is enforced
                // here; each amount is stored independently.
                return (__rv != null) ? (Nullable<System.Single>) __rv : default(Nullable<System.Single>);
            }
            set { SetPropertyValue("VERGITUTAR", value); }
        }

        // ODENECEKTUTAR
        [ComVisible(false), TableType(NetType = typeof(Nullable<System.Single>))]
        public Nullable<System.Single> ODENECEKTUTAR {
            get {
                object __rv = GetPropertyValue("ODENECEKTUTAR");
                // An absent amount reads as null, distinct from a stored 0.
                return (__rv != null) ? (Nullable<System.Single>) __rv : default(Nullable<System.Single>);
            }
            set { SetPropertyValue("ODENECEKTUTAR", value); }
        }

        // PARABIRIMI
        [ComVisible(false), TableType(NetType = typeof(System.String))]
        public System.String PARABIRIMI {
            get {
                object __rv = GetPropertyValue("PARABIRIMI");
                return (__rv != null) ? (string) __rv : default(System.String);
            }
            set { SetPropertyValue("PARABIRIMI", value); }
        }

        // KAYITTARIHI
        [ComVisible(false), TableType(NetType = typeof(Nullable<System.DateTime>))]
        public Nullable<System.DateTime> KAYITTARIHI {
            get {
                object __rv = GetPropertyValue("KAYITTARIHI");
                return (__rv != null) ? (Nullable<System.DateTime>) __rv : default(Nullable<System.DateTime>);
            }
            set { SetPropertyValue("KAYITTARIHI", value); }
        }

        // KAYITYAPANKUL
        [ComVisible(false), TableType(NetType = typeof(System.String))]
        public System.String KAYITYAPANKUL {
            get {
                object __rv = GetPropertyValue("KAYITYAPANKUL");
                return (__rv != null) ? (string) __rv : default(System.String);
            }
            set { SetPropertyValue("KAYITYAPANKUL", value); }
        }

        // C_YEDEK1
        [ComVisible(false), TableType(NetType = typeof(System.Char))]
        public System.Char C_YEDEK1 {
            get {
                object __rv = GetPropertyValue("C_YEDEK1");
                // A Char property: the stored object must be a boxed Char, so a one-letter string
                // such as "A" throws InvalidCastException. An absent value reads as '\0'. In
                // TBLEIRSCARI the same name is a string.
                return (__rv != null) ? (char) __rv : default(System.Char);
            }
            set { SetPropertyValue("C_YEDEK1", value); }
        }

        // C_YEDEK2
        [ComVisible(false), TableType(NetType = typeof(System.Char))]
        public System.Char C_YEDEK2 {
            get {
                object __rv = GetPropertyValue("C_YEDEK2");
                return (__rv != null) ? (char) __rv : default(System.Char);
            }
            set { SetPropertyValue("C_YEDEK2", value); }
        }

        // I_YEDEK1
        [ComVisible(false), TableType(NetType = typeof(Nullable<System.Int32>))]
        public Nullable<System.Int32> I_YEDEK1 {
            get {
                object __rv = GetPropertyValue("I_YEDEK1");
                // The nullable spare fields read as null when absent; each requires a boxed value
                // of exactly its own type.
                return (__rv != null) ? (Nullable<System.Int32>) __rv : default(Nullable<System.Int32>);
            }
            set { SetPropertyValue("I_YEDEK1", value); }
        }

        // I_YEDEK2
        [ComVisible(false), TableType(NetType = typeof(Nullable<System.Int32>))]
        public Nullable<System.Int32> I_YEDEK2 {
            get {
                object __rv = GetPropertyValue("I_YEDEK2");
                return (__rv != null) ? (Nullable<System.Int32>) __rv : default(Nullable<System.Int32>);
            }
            set { SetPropertyValue("I_YEDEK2", value); }
        }

        // F_YEDEK1
        [ComVisible(false), TableType(NetType = typeof(Nullable<System.Single>))]
        public Nullable<System.Single> F_YEDEK1 {
            get {
                object __rv = GetPropertyValue("F_YEDEK1");
                return (__rv != null) ? (Nullable<System.Single>) __rv : default(Nullable<System.Single>);
            }
            set { SetPropertyValue("F_YEDEK1", value); }
        }

        // F_YEDEK2
        [ComVisible(false), TableType(NetType = typeof(Nullable<System.Single>))]
        public Nullable<System.Single> F_YEDEK2 {
            get {
                object __rv = GetPropertyValue("F_YEDEK2");
                return (__rv != null) ? (Nullable<System.Single>) __rv : default(Nullable<System.Single>);
            }
            set { SetPropertyValue("F_YEDEK2", value); }
        }

        // D_YEDEK1
        [ComVisible(false), TableType(NetType = typeof(Nullable<System.DateTime>))]
        public Nullable<System.DateTime> D_YEDEK1 {
            get {
                object __rv = GetPropertyValue("D_YEDEK1");
                return (__rv != null) ? (Nullable<System.DateTime>) __rv : default(Nullable<System.DateTime>);
            }
            set { SetPropertyValue("D_YEDEK1", value); }
        }

        // D_YEDEK2
        [ComVisible(false), TableType(NetType = typeof(Nullable<System.DateTime>))]
        public Nullable<System.DateTime> D_YEDEK2 {
            get {
                object __rv = GetPropertyValue("D_YEDEK2");
                return (__rv != null) ? (Nullable<System.DateTime>) __rv : default(Nullable<System.DateTime>);
            }
            set { SetPropertyValue("D_YEDEK2", value); }
        }

        // S_YEDEK1
        [ComVisible(false), TableType(NetType = typeof(System.String))]
        public System.String S_YEDEK1 {
            get {
                object __rv = GetPropertyValue("S_YEDEK1");
                // String spares read as null both when unset and when null was stored.
                return (__rv != null) ? (string) __rv : default(System.String);
            }
            set { SetPropertyValue("S_YEDEK1", value); }
        }

        // S_YEDEK2
        [ComVisible(false), TableType(NetType = typeof(System.String))]
        public System.String S_YEDEK2 {
            get {
                object __rv = GetPropertyValue("S_YEDEK2");
                return (__rv != null) ? (string) __rv : default(System.String);
            }
            set { SetPropertyValue("S_YEDEK2", value); }
        }

        #endregion
    }
}
