/*
 * Maps one record onto named values kept by the TBLBASE base class. Every property getter fetches
 * its value by name through GetPropertyValue, and every setter hands the value to
 * SetPropertyValue, so the class declares no fields of its own. Getters turn an absent (null)
 * value into the type's default. They use an exact unboxing cast for most types, and Convert for
 * the byte and short properties, which also accepts other numeric boxes. The one method,
 * ConvertXmlBytesToXmlVeri, yields the document text: it prefers XMLVERI, and otherwise unzips the
 * first entry of XMLBYTES and reparses it as XML.
 */
namespace Dorlevel.EFatura.DataObjects {
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using Ionic.Zip;
    using System.Runtime.InteropServices;
    
    // tbl_EARSIV definition
    [Guid("8E8FBA4C-FC95-4C87-94C1-B2BDDCDA43D5"), ComVisible(true)]
    public class TBLEARSIV : TBLBASE {

    // Constructor
    public TBLEARSIV() {
    }

        #region BaseObject Members

        // Cari Kodu
        [ComVisible(false), TableType(NetType = typeof(System.String))]
        public System.String CARI_KODU {
            get {
                // The value is looked up by this literal name, so the getter's string must match
                // the one passed to SetPropertyValue in the setter below, or reads will come back
                // null.
                object __rv = GetPropertyValue("CARI_KODU");
                // default(string) is null, so an unset value and a stored null read the same. A
                // stored object that is not a string makes the cast throw InvalidCastException.
                return (__rv != null) ? (string) __rv : default(System.String);
            }
            // The setter stores whatever it is given, including null; no check is made here.
            set { SetPropertyValue("CARI_KODU", value); }
        }

        // DURUM
        [ComVisible(false), TableType(NetType = typeof(System.Byte))]
        public System.Byte DURUM {
            get {
                object __rv = GetPropertyValue("DURUM");
                // Convert.ToByte accepts any boxed numeric type. A stored Int32 of 3 reads back as
                // 3, but a stored 300 throws OverflowException. An absent value reads as 0, the
                // same as a stored 0.
                return (__rv != null) ? Convert.ToByte(__rv) : default(System.Byte);
            }
            set { SetPropertyValue("DURUM", value); }
        }

        // DUZELTMETARIHI
        [ComVisible(false), TableType(NetType = typeof(Nullable<System.DateTime>))]
        public Nullable<System.DateTime> DUZELTMETARIHI {
            get {
                object __rv = GetPropertyValue("DUZELTMETARIHI");
                // A boxed DateTime unboxes straight to DateTime?. Any other boxed type, such as a
                // string holding a date, throws InvalidCastException rather than being parsed.
                return (__rv != null) ? (Nullable<System.DateTime>) __rv : default(Nullable<System.DateTime>);
            }
            set { SetPropertyValue("DUZELTMETARIHI", value); }
        }

        // DUZELTMEYAPANKUL
        [ComVisible(false), TableType(NetType = typeof(System.String))]
        public System.String DUZELTMEYAPANKUL {
            get {
                object __rv = GetPropertyValue("DUZELTMEYAPANKUL");
                return (__rv != null) ? (string) __rv : default(System.String);
            }
            set { SetPropertyValue("DUZELTMEYAPANKUL", value); }
        }

        // EARSIVID
        [ComVisible(false), TableType(NetType = typeof(Nullable<System.Int64>))]
        public Nullable<System.Int64> EARSIVID {
            get {
                object __rv = GetPropertyValue("EARSIVID");
                // The cast needs exactly a boxed Int64: a stored Int32 of 7 throws
                // InvalidCastException here instead of widening to 7L.
                return (__rv != null) ? (Nullable<System.Int64>) __rv : default(Nullable<System.Int64>);
            }
            set { SetPropertyValue("EARSIVID", value); }
        }

        // FATIRS_NO
        [ComVisible(false), TableType(NetType = typeof(System.String))]
        public System.String FATIRS_NO {
            get {
                object __rv = GetPropertyValue("FATIRS_NO");
                return (__rv != null) ? (string) __rv : default(System.String);
            }
            set { SetPropertyValue("FATIRS_NO", value); }
        }

        // FTIRSIP
        [ComVisible(false), TableType(NetType = typeof(System.String))]
        public System.String FTIRSIP {
            get {
                object __rv = GetPropertyValue("FTIRSIP");
                return (__rv != null) ? (string) __rv : default(System.String);
            }
            set { SetPropertyValue("FTIRSIP", value); }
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

        // GUNCELLEMETARIHI
        [ComVisible(false), TableType(NetType = typeof(Nullable<System.DateTime>))]
        public Nullable<System.DateTime> GUNCELLEMETARIHI {
            get {
                object __rv = GetPropertyValue("GUNCELLEMETARIHI");
                return (__rv != null) ? (Nullable<System.DateTime>) __rv : default(Nullable<System.DateTime>);
            }
            set { SetPropertyValue("GUNCELLEMETARIHI", value); }
        }

        // INCKEYNO
        [ComVisible(false), TableType(NetType = typeof(System.Int32))]
        public System.Int32 INCKEYNO {
            get {
                object __rv = GetPropertyValue("INCKEYNO");
                // Unlike DURUM and SUBE_KODU, this uses a plain unboxing cast, so the stored
                // object must be a boxed Int32. An absent value reads as 0.
                return (__rv != null) ? (int) __rv : default(System.Int32);
            }
            set { SetPropertyValue("INCKEYNO", value); }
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

        // RESPONSECODE
        [ComVisible(false), TableType(NetType = typeof(Nullable<System.Int32>))]
        public Nullable<System.Int32> RESPONSECODE {
            get {
                object __rv = GetPropertyValue("RESPONSECODE");
                // Nullable, so an unset code reads as null, distinct from a stored 0. The stored
                // object must be a boxed Int32.
                return (__rv != null) ? (Nullable<System.Int32>) __rv : default(Nullable<System.Int32>);
            }
            set { SetPropertyValue("RESPONSECODE", value); }
        }

        // RESPONSEDESC
        [ComVisible(false), TableType(NetType = typeof(System.String))]
        public System.String RESPONSEDESC {
            get {
                object __rv = GetPropertyValue("RESPONSEDESC");
                return (__rv != null) ? (string) __rv : default(System.String);
            }
            set { SetPropertyValue("RESPONSEDESC", value); }
        }

        // SUBE_KODU
        [ComVisible(false), TableType(NetType = typeof(System.Int16))]
        public System.Int16 SUBE_KODU {
            get {
                object __rv = GetPropertyValue("SUBE_KODU");
                // Convert.ToInt16 lets a stored Int32 or Byte read back, so a stored 12 gives
                // (short)12. Values outside -32768..32767 throw OverflowException.
                return (__rv != null) ? Convert.ToInt16(__rv) : default(System.Int16);
            }
            set { SetPropertyValue("SUBE_KODU", value); }
        }

        // TARIH
        [ComVisible(false), TableType(NetType = typeof(System.DateTime))]
        public System.DateTime TARIH {
            get {
                object __rv = GetPropertyValue("TARIH");
                // Non-nullable, so an absent value reads as DateTime.MinValue rather than null;
                // callers cannot tell an unset date from that value.
                return (__rv != null) ? (System.DateTime) __rv : default(System.DateTime);
            }
            set { SetPropertyValue("TARIH", value); }
        }

        // TIP
        [ComVisible(false), TableType(NetType = typeof(System.Byte))]
        public System.Byte TIP {
            get {
                object __rv = GetPropertyValue("TIP");
                // Same Convert-based read as DURUM: absent gives 0, and values outside 0..255
                // throw OverflowException.
                return (__rv != null) ? Convert.ToByte(__rv) : default(System.Byte);
            }
            set { SetPropertyValue("TIP", value); }
        }

        // UUID
        [ComVisible(false), TableType(NetType = typeof(System.String))]
        public System.String UUID {
            get {
                object __rv = GetPropertyValue("UUID");
                // Stored as plain text; no format is checked on get or set.
                return (__rv != null) ? (string) __rv : default(System.String);
            }
            set { SetPropertyValue("UUID", value); }
        }

        // XMLBYTES
        [ComVisible(false), TableType(NetType = typeof(Byte[]))]
        public System.Byte[] XMLBYTES {
            get {
                object __rv = GetPropertyValue("XMLBYTES");
                // ConvertXmlBytesToXmlVeri reads these bytes as a zip archive whenever XMLVERI is
                // blank, so anything stored here must be such an archive.
                return (__rv != null) ? (System.Byte[]) __rv : default(System.Byte[]);
            }
            set { SetPropertyValue("XMLBYTES", value); }
        }

        // YEDEK1
        [ComVisible(false), TableType(NetType = typeof(System.String))]
        public System.String YEDEK1 {
            get {
                object __rv = GetPropertyValue("YEDEK1");
                return (__rv != null) ? (string) __rv : default(System.String);
            }
            set { SetPropertyValue("YEDEK1", value); }
        }

        // YEDEK10
        [ComVisible(false), TableType(NetType = typeof(System.String))]
        public System.String YEDEK10 {
            get {
                object __rv = GetPropertyValue("YEDEK10");
                return (__rv != null) ? (string) __rv : default(System.String);
            }
            set { SetPropertyValue("YEDEK10", value); }
        }

        // YEDEK11
        [ComVisible(false), TableType(NetType = typeof(System.String))]
        public System.String YEDEK11 {
            get {
                object __rv = GetPropertyValue("YEDEK11");
                return (__rv != null) ? (string) __rv : default(System.String);
            }
            set { SetPropertyValue("YEDEK11", value); }
        }

        // YEDEK12
        [ComVisible(false), TableType(NetType = typeof(System.String))]
        public System.String YEDEK12 {
            get {
                object __rv = GetPropertyValue("YEDEK12");
                return (__rv != null) ? (string) __rv : default(System.String);
            }
            set { SetPropertyValue("YEDEK12", value); }
        }

        // YEDEK2
        [ComVisible(false), TableType(NetType = typeof(System.String))]
        public System.String YEDEK2 {
            get {
                object __rv = GetPropertyValue("YEDEK2");
                return (__rv != null) ? (string) __rv : default(System.String);
            }
            set { SetPropertyValue("YEDEK2", value); }
        }

        // YEDEK3
        [ComVisible(false), TableType(NetType = typeof(Nullable<System.Int32>))]
        public Nullable<System.Int32> YEDEK3 {
            get {
                object __rv = GetPropertyValue("YEDEK3");
                return (__rv != null) ? (Nullable<System.Int32>) __rv : default(Nullable<System.Int32>);
            }
            set { SetPropertyValue("YEDEK3", value); }
        }

        // YEDEK4
        [ComVisible(false), TableType(NetType = typeof(Nullable<System.Int32>))]
        public Nullable<System.Int32> YEDEK4 {
            get {
                object __rv = GetPropertyValue("YEDEK4");
                return (__rv != null) ? (Nullable<System.Int32>) __rv : default(Nullable<System.Int32>);
            }
            set { SetPropertyValue("YEDEK4", value); }
        }

        // YEDEK5
        [ComVisible(false), TableType(NetType = typeof(Nullable<System.Single>))]
        public Nullable<System.Single> YEDEK5 {
            get {
                object __rv = GetPropertyValue("YEDEK5");
                // The stored object must be a boxed Single. A boxed Double or Decimal throws
                // InvalidCastException instead of converting.
                return (__rv != null) ? (Nullable<System.Single>) __rv : default(Nullable<System.Single>);
            }
            set { SetPropertyValue("YEDEK5", value); }
        }

        // YEDEK6
        [ComVisible(false), TableType(NetType = typeof(Nullable<System.Single>))]
        public Nullable<System.Single> YEDEK6 {
            get {
                object __rv = GetPropertyValue("YEDEK6");
                return (__rv != null) ? (Nullable<System.Single>) __rv : default(Nullable<System.Single>);
            }
            set { SetPropertyValue("YEDEK6", value); }
        }

        // YEDEK7
        [ComVisible(false), TableType(NetType = typeof(Nullable<System.DateTime>))]
        public Nullable<System.DateTime> YEDEK7 {
            get {
                object __rv = GetPropertyValue("YEDEK7");
                return (__rv != null) ? (Nullable<System.DateTime>) __rv : default(Nullable<System.DateTime>);
            }
            set { SetPropertyValue("YEDEK7", value); }
        }

        // YEDEK8
        [ComVisible(false), TableType(NetType = typeof(Nullable<System.DateTime>))]
        public Nullable<System.DateTime> YEDEK8 {
            get {
                object __rv = GetPropertyValue("YEDEK8");
                return (__rv != null) ? (Nullable<System.DateTime>) __rv : default(Nullable<System.DateTime>);
            }
            set { SetPropertyValue("YEDEK8", value); }
        }

        // YEDEK9
        [ComVisible(false), TableType(NetType = typeof(System.String))]
        public System.String YEDEK9 {
            get {
                object __rv = GetPropertyValue("YEDEK9");
                return (__rv != null) ? (string) __rv : default(System.String);
            }
            set { SetPropertyValue("YEDEK9", value); }
        }
        #endregion

        /// <summary>
        /// Unlike the properties in the region above, XMLVERI carries no TableType attribute, only
        /// ComVisible(false). ConvertXmlBytesToXmlVeri returns this value unchanged whenever it
        /// holds any non-whitespace text.
        /// </summary>
        [ComVisible(false)]
        public System.String XMLVERI {
            get {
                object __rv = GetPropertyValue("XMLVERI");
                return (__rv != null) ? (string)__rv : default(System.String);
            }
            set { SetPropertyValue("XMLVERI", value); }
        }

        /// <summary>
        /// Also lacks a TableType attribute. The getter unboxes to int? like the other nullable
        /// integer properties, so the stored object must be a boxed Int32.
        /// </summary>
        [ComVisible(false)]
        public Nullable<System.Int32> VALIDATE {
            get {
                object __rv = GetPropertyValue("VALIDATE");
                return (__rv != null) ? (Nullable<System.Int32>)__rv : default(Nullable<System.Int32>);
            }
            set { SetPropertyValue("VALIDATE", value); }
        }

        /// <summary>
        /// Declared outside the region but with a TableType attribute like the region's properties.
        /// It is nullable, so an absent value reads as null rather than 0.
        /// </summary>
        [ComVisible(false), TableType(NetType = typeof(Nullable<System.Int32>))]
        public Nullable<System.Int32> EARSIVTIP {
            get {
                object __rv = GetPropertyValue("EARSIVTIP");
                return (__rv != null) ? (Nullable<System.Int32>)__rv : default(Nullable<System.Int32>);
            }
            set { SetPropertyValue("EARSIVTIP", value); }
        }

        /// <summary>
        /// Returns the record's XML text. A non-blank XMLVERI wins; otherwise XMLBYTES is unzipped,
        /// its first entry parsed as XML and serialized back. The result is not written to XMLVERI,
        /// so each call repeats the unzip and parse.
        /// </summary>
        [ComVisible(false)]
        public string ConvertXmlBytesToXmlVeri() {
            // The second test makes a whitespace-only XMLVERI, such as three spaces, count as
            // empty so that the zipped bytes are used instead. The first test keeps Trim from
            // being called on null.
            if (!string.IsNullOrEmpty(this.XMLVERI) && !string.IsNullOrEmpty(this.XMLVERI.Trim())) {
                return this.XMLVERI;
            } else if (this.XMLBYTES == null) {
                // With neither source present the result is an empty string, never null.
                return string.Empty;
            }

            byte[] arr = null;
            // ZipFile.Read throws on bytes that are not a zip archive; nothing here catches that,
            // so the exception leaves this method.
            using (var ms = new MemoryStream(this.XMLBYTES)) {
                using (var _ms = new MemoryStream())
                using (var zip = ZipFile.Read(ms)) {
                    // First() throws InvalidOperationException on an archive with no entries, and
                    // any entries after the first are ignored. Extract writes the decompressed
                    // entry into _ms.
                    zip.First().Extract(_ms);
                    // ToArray copies the whole stream content regardless of the stream position
                    // Extract left behind.
                    arr = _ms.ToArray();
                }
            }

            string xml = string.Empty;
            using (var ms = new MemoryStream(arr)) {
                // PreserveWhitespace keeps whitespace nodes, so OuterXml retains the spacing and
                // line breaks between elements instead of dropping them.
                XmlDocument doc = new XmlDocument {
                    PreserveWhitespace = true
                };
                // Load detects the encoding from the bytes' byte-order mark or XML declaration.
                // Malformed XML throws XmlException out of this method.
                doc.Load(ms);
                // OuterXml is the parsed document serialized again, including any XML declaration,
                // not the raw entry bytes.
                xml = doc.OuterXml;
            }

            return xml;
        }
    }
}
