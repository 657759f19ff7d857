/*
 * Maps a record onto properties backed by the keyed TBLBASE store. Its getters return a default or
 * cast the stored value, and its setters pass values through unchanged, as in the other mapped
 * classes. It adds two byte-array columns and a helper that produces XML text.
 * ConvertXmlBytesToXmlVeri prefers the XMLVERI string; only when that is null, empty or whitespace
 * does it open XMLBYTES as a zip archive with Ionic.Zip, extract the first entry into memory and
 * decode it as UTF-8 without a leading byte-order mark. The helper reads XMLVERI and XMLBYTES but
 * writes neither, so each call repeats the extraction.
 */
using Dorlevel.EFatura.DataObjects;
using Ionic.Zip;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Dorlevel.EFatura.DataObjects
{
    [ComVisible(true)]
    public class TBLEFATZARF : TBLBASE
    {
        [ComVisible(false)]
        [TableType]
        public string ACIKLAMA
        {
            get
            {
                object propertyValue = GetPropertyValue("ACIKLAMA");
                if (propertyValue != null)
                {
                    return (string)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("ACIKLAMA", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public string CARI_KODU
        {
            get
            {
                object propertyValue = GetPropertyValue("CARI_KODU");
                if (propertyValue != null)
                {
                    return (string)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("CARI_KODU", value);
            }
        }
        /// <summary>
        /// Here DURUM is a non-nullable short: an absent value reads as 0, and the store must hold
        /// a boxed short rather than the byte that TBLEFATURA uses for the same key.
        /// </summary>
        [ComVisible(false)]
        [TableType]
        public short DURUM
        {
            get
            {
                object propertyValue = GetPropertyValue("DURUM");
                if (propertyValue != null)
                {
                    return (short)propertyValue;
                }
                return 0;
            }
            set
            {
                SetPropertyValue("DURUM", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public DateTime? DUZELTMETARIHI
        {
            get
            {
                object propertyValue = GetPropertyValue("DUZELTMETARIHI");
                if (propertyValue != null)
                {
                    return (DateTime?)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("DUZELTMETARIHI", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public string DUZELTMEYAPANKUL
        {
            get
            {
                object propertyValue = GetPropertyValue("DUZELTMEYAPANKUL");
                if (propertyValue != null)
                {
                    return (string)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("DUZELTMEYAPANKUL", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public DateTime? GUNCELLEMETARIHI
        {
            get
            {
                object propertyValue = GetPropertyValue("GUNCELLEMETARIHI");
                if (propertyValue != null)
                {
                    return (DateTime?)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("GUNCELLEMETARIHI", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public int INCKEYNO
        {
            get
            {
                object propertyValue = GetPropertyValue("INCKEYNO");
                if (propertyValue != null)
                {
                    return (int)propertyValue;
                }
                return 0;
            }
            set
            {
                SetPropertyValue("INCKEYNO", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public DateTime? KAYITTARIHI
        {
            get
            {
                object propertyValue = GetPropertyValue("KAYITTARIHI");
                if (propertyValue != null)
                {
                    return (DateTime?)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("KAYITTARIHI", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public string KAYITYAPANKUL
        {
            get
            {
                object propertyValue = GetPropertyValue("KAYITYAPANKUL");
                if (propertyValue != null)
                {
                    return (string)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("KAYITYAPANKUL", value);
            }
        }
        /// <summary>
        /// Nullable byte that is unboxed directly, so a boxed int 2 throws InvalidCastException
        /// here. TIP and ZARFTIP below instead go through Convert.ToByte.
        /// </summary>
        [ComVisible(false)]
        [TableType]
        public byte? PROFILEID
        {
            get
            {
                object propertyValue = GetPropertyValue("PROFILEID");
                if (propertyValue != null)
                {
                    return (byte?)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("PROFILEID", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public short SUBE_KODU
        {
            get
            {
                object propertyValue = GetPropertyValue("SUBE_KODU");
                if (propertyValue != null)
                {
                    return (short)propertyValue;
                }
                return 0;
            }
            set
            {
                SetPropertyValue("SUBE_KODU", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public DateTime TARIH
        {
            get
            {
                object propertyValue = GetPropertyValue("TARIH");
                if (propertyValue != null)
                {
                    return (DateTime)propertyValue;
                }
                return default(DateTime);
            }
            set
            {
                SetPropertyValue("TARIH", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public byte TIP
        {
            get
            {
                object propertyValue = GetPropertyValue("TIP");
                if (propertyValue != null)
                {
                    // Convert.ToByte accepts any IConvertible value, not only a boxed byte. A
                    // boxed short 3 or int 3 gives 3, and a string "3" is parsed to 3. An int 300
                    // throws OverflowException, and a non-numeric string throws FormatException.
                    return Convert.ToByte(propertyValue);
                }
                // An absent value reads as 0, the same as a stored 0.
                return 0;
            }
            set
            {
                SetPropertyValue("TIP", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public string XMLVERI
        {
            get
            {
                object propertyValue = GetPropertyValue("XMLVERI");
                if (propertyValue != null)
                {
                    return (string)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("XMLVERI", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public string YEDEK1
        {
            get
            {
                object propertyValue = GetPropertyValue("YEDEK1");
                if (propertyValue != null)
                {
                    return (string)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("YEDEK1", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public string YEDEK10
        {
            get
            {
                object propertyValue = GetPropertyValue("YEDEK10");
                if (propertyValue != null)
                {
                    return (string)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("YEDEK10", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public string YEDEK2
        {
            get
            {
                object propertyValue = GetPropertyValue("YEDEK2");
                if (propertyValue != null)
                {
                    return (string)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("YEDEK2", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public int? YEDEK3
        {
            get
            {
                object propertyValue = GetPropertyValue("YEDEK3");
                if (propertyValue != null)
                {
                    return (int?)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("YEDEK3", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public int? YEDEK4
        {
            get
            {
                object propertyValue = GetPropertyValue("YEDEK4");
                if (propertyValue != null)
                {
                    return (int?)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("YEDEK4", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public float? YEDEK5
        {
            get
            {
                object propertyValue = GetPropertyValue("YEDEK5");
                if (propertyValue != null)
                {
                    return (float?)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("YEDEK5", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public float? YEDEK6
        {
            get
            {
                object propertyValue = GetPropertyValue("YEDEK6");
                if (propertyValue != null)
                {
                    return (float?)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("YEDEK6", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public DateTime? YEDEK7
        {
            get
            {
                object propertyValue = GetPropertyValue("YEDEK7");
                if (propertyValue != null)
                {
                    return (DateTime?)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("YEDEK7", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public DateTime? YEDEK8
        {
            get
            {
                object propertyValue = GetPropertyValue("YEDEK8");
                if (propertyValue != null)
                {
                    return (DateTime?)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("YEDEK8", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public string YEDEK9
        {
            get
            {
                object propertyValue = GetPropertyValue("YEDEK9");
                if (propertyValue != null)
                {
                    return (string)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("YEDEK9", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public string ZARFID
        {
            get
            {
                object propertyValue = GetPropertyValue("ZARFID");
                if (propertyValue != null)
                {
                    return (string)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("ZARFID", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public byte ZARFTIP
        {
            get
            {
                object propertyValue = GetPropertyValue("ZARFTIP");
                if (propertyValue != null)
                {
                    // Converted the same way as TIP, so the same widening, parsing and overflow
                    // rules apply.
                    return Convert.ToByte(propertyValue);
                }
                return 0;
            }
            set
            {
                SetPropertyValue("ZARFTIP", value);
            }
        }
        /// <summary>
        /// The getter casts the stored object to byte[] with no decoding, and returns null when
        /// nothing is stored.
        /// </summary>
        [ComVisible(false)]
        [TableType]
        public byte[] XSLTVERI
        {
            get
            {
                object propertyValue = GetPropertyValue("XSLTVERI");
                if (propertyValue != null)
                {
                    return (byte[])propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("XSLTVERI", value);
            }
        }
        /// <summary>
        /// ConvertXmlBytesToXmlVeri expects this to hold a zip archive whose first entry is the XML
        /// in UTF-8; the property itself accepts any byte array without checking it.
        /// </summary>
        [ComVisible(false)]
        [TableType]
        public byte[] XMLBYTES
        {
            get
            {
                object propertyValue = GetPropertyValue("XMLBYTES");
                if (propertyValue != null)
                {
                    return (byte[])propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("XMLBYTES", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public string FTIRSIP
        {
            get
            {
                object propertyValue = GetPropertyValue("FTIRSIP");
                if (propertyValue != null)
                {
                    return (string)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("FTIRSIP", value);
            }
        }

        /// <summary>
        /// Returns XML text from whichever form is filled, preferring the plain string. XMLVERI
        /// "&lt;a/&gt;" is returned as is. XMLVERI "  " with XMLBYTES null gives string.Empty.
        /// XMLVERI null with a zipped payload gives the decoded first entry.
        /// </summary>
        [ComVisible(false)]
        public string ConvertXmlBytesToXmlVeri()
        {
            // The IsNullOrEmpty test must run before Trim, because Trim on a null XMLVERI would
            // throw NullReferenceException. A whitespace-only string passes the first test, fails
            // the second, and falls through to the bytes.
            if (!string.IsNullOrEmpty(XMLVERI) && !string.IsNullOrEmpty(XMLVERI.Trim()))
            {
                return XMLVERI;
            }

            // Returns an empty string rather than null, so every path that does not throw yields a
            // non-null string.
            if (XMLBYTES == null)
            {
                return string.Empty;
            }

            byte[] bytes;
            // The source stream must stay open while ZipFile reads from it. The stacked using
            // statements dispose in reverse order: the archive first, then the result stream, then
            // the source stream.
            using (var memoryStream = new MemoryStream(XMLBYTES))
            using (var resultMemoryStream = new MemoryStream())
            using (var zipFile = ZipFile.Read(memoryStream))
            {
                // Only the first entry is extracted and any further entries are ignored. An
                // archive with no entries makes First throw InvalidOperationException, and bytes
                // that are not a valid zip make ZipFile.Read throw; nothing here catches either.
                zipFile.First().Extract(resultMemoryStream);
                // ToArray returns every byte written to the stream regardless of its current
                // position, so no rewind is needed after Extract.
                bytes = resultMemoryStream.ToArray();
            }

            // Encoding.UTF8.GetString keeps a leading byte-order mark as the character U+FEFF
            // instead of dropping it, so the decoded text may start with that character.
            var xmlverix = Encoding.UTF8.GetString(bytes);
            // Decoding the UTF-8 preamble yields the one-character string U+FEFF, the form a
            // byte-order mark takes after decoding.
            var utf8_bom = Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble());
            // The comparison must be ordinal. A culture-sensitive StartsWith can treat U+FEFF as
            // ignorable and report a match for any string. Remove would then delete a real first
            // character, such as the '<' that opens the XML.
            if (!string.IsNullOrEmpty(xmlverix) && xmlverix.StartsWith(utf8_bom, StringComparison.Ordinal))
            {
                // Removes exactly one character, the length of utf8_bom; a second leading mark, if
                // present, stays in the result.
                xmlverix = xmlverix.Remove(0, utf8_bom.Length);
            }

            return xmlverix;
        }
    }
}
