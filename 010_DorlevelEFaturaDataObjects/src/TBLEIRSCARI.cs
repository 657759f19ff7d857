/*
 * Holds one record whose key spans two properties, ALIAS and UPDATE_KODU, both flagged PrimaryKey.
 * Every value is kept by name in the TBLBASE store through GetPropertyValue and SetPropertyValue.
 * Strings read as null when absent, as do the nullable PROFILEID and TARIH, so no getter here
 * returns a placeholder default.
 */
namespace Dorlevel.EFatura.DataObjects {
    using System;
    using System.Runtime.InteropServices;
    
    // tbl_eIrsCari definition
    [Guid("7DFB2F37-DB6A-4D9D-81C9-C3FE06826293"), ComVisible(false)]
    public class TBLEIRSCARI : TBLBASE
    {
        #region BaseObject Members

        // ALIAS
        [ComVisible(false), TableType(NetType = typeof(System.String), PrimaryKey = true)]
        public System.String ALIAS {
            get {
                object __rv = GetPropertyValue("ALIAS");
                // ALIAS alone does not form the key; it is one half of the two-part key together
                // with UPDATE_KODU.
                return (__rv != null) ? (string) __rv : default(System.String);
            }
            set { SetPropertyValue("ALIAS", value); }
        }

        // EFATTYPE
        [ComVisible(false), TableType(NetType = typeof(System.String))]
        public System.String EFATTYPE {
            get {
                object __rv = GetPropertyValue("EFATTYPE");
                return (__rv != null) ? (string) __rv : default(System.String);
            }
            set { SetPropertyValue("EFATTYPE", value); }
        }

        // IDENTIFIER
        [ComVisible(false), TableType(NetType = typeof(System.String))]
        public System.String IDENTIFIER {
            get {
                object __rv = GetPropertyValue("IDENTIFIER");
                return (__rv != null) ? (string) __rv : default(System.String);
            }
            set { SetPropertyValue("IDENTIFIER", value); }
        }

        // PROFILEID
        [ComVisible(false), TableType(NetType = typeof(Nullable<System.Byte>))]
        public Nullable<System.Byte> PROFILEID {
            get {
                object __rv = GetPropertyValue("PROFILEID");
                // Unlike DURUM and TIP in TBLEARSIV, this uses a direct cast, so the stored object
                // must be a boxed Byte. A stored Int32 of 1 throws InvalidCastException.
                return (__rv != null) ? (Nullable<System.Byte>) __rv : default(Nullable<System.Byte>);
            }
            set { SetPropertyValue("PROFILEID", value); }
        }

        // TARIH
        [ComVisible(false), TableType(NetType = typeof(Nullable<System.DateTime>))]
        public Nullable<System.DateTime> TARIH {
            get {
                object __rv = GetPropertyValue("TARIH");
                // Nullable here, whereas TARIH in TBLEARSIV and TBLEARSIVIVD is a plain DateTime
                // that reads as DateTime.MinValue when absent.
                return (__rv != null) ? (Nullable<System.DateTime>) __rv : default(Nullable<System.DateTime>);
            }
            set { SetPropertyValue("TARIH", value); }
        }

        // TITLE
        [ComVisible(false), TableType(NetType = typeof(System.String))]
        public System.String TITLE {
            get {
                object __rv = GetPropertyValue("TITLE");
                return (__rv != null) ? (string) __rv : default(System.String);
            }
            set { SetPropertyValue("TITLE", value); }
        }

        // UPDATE_KODU
        [ComVisible(false), TableType(NetType = typeof(System.String), PrimaryKey = true)]
        public System.String UPDATE_KODU {
            get {
                object __rv = GetPropertyValue("UPDATE_KODU");
                // Second half of the composite key; with ALIAS it is flagged PrimaryKey.
                return (__rv != null) ? (string) __rv : default(System.String);
            }
            set { SetPropertyValue("UPDATE_KODU", value); }
        }

        // AKTIF
        [ComVisible(false), TableType(NetType = typeof(System.String))]
        public System.String AKTIF {
            get {
                object __rv = GetPropertyValue("AKTIF");
                // Typed as a string, so any text is accepted; nothing here restricts its values.
                return (__rv != null) ? (string) __rv : default(System.String);
            }
            set { SetPropertyValue("AKTIF", value); }
        }

        // C_YEDEK1
        [ComVisible(false), TableType(NetType = typeof(System.String))]
        public System.String C_YEDEK1 {
            get {
                object __rv = GetPropertyValue("C_YEDEK1");
                // A string here, though the same name is a Char in TBLEARSIVIVD, so code moving
                // values between the two must convert.
                return (__rv != null) ? (string) __rv : default(System.String);
            }
            set { SetPropertyValue("C_YEDEK1", value); }
        }
        #endregion
    }
}
