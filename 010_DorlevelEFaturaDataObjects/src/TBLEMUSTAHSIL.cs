/*
 * Row object whose typed properties read and write named values through the inherited
 * GetPropertyValue and SetPropertyValue, using the property name as the key. On a null value each
 * getter returns null for reference and nullable types, 0 for byte, short and int, and
 * DateTime.MinValue for TARIH. Byte and short values pass through Convert. All others are cast or
 * unboxed directly, so the stored object must already have exactly the declared type.
 * ConvertXmlBytesToXmlVeri returns XMLVERI when it is not blank, and otherwise unzips XMLBYTES and
 * reparses it as XML text.
 */
using Dorlevel.EFatura.DataObjects.Repository;
using System;
using System.Linq;

namespace Dorlevel.EFatura.DataObjects
{
    /// <summary>
    /// The class is exposed to COM, while each property and the method below opt out with
    /// ComVisible(false).
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TBLEMUSTAHSIL : TBLBASE
    {
        /// <summary>
        /// The getter casts the stored object to string and turns a null from GetPropertyValue into
        /// null. The setter passes on whatever reference it gets, including null.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public string CARI_KODU
        {
            get
            {
                
                    object Value = GetPropertyValue("CARI_KODU");

                    if (Value != null)
                        return (string)Value;

                    return null;                
            }
            set
            {
                
                    SetPropertyValue("CARI_KODU", value);                
            }
        }
        /// <summary>
        /// Convert.ToByte accepts any convertible stored value, so a boxed int 2 reads back as 2. A
        /// value above 255 or below 0 raises OverflowException instead of wrapping.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public byte DURUM
        {
            get
            {
                
                    object Value = GetPropertyValue("DURUM");

                    if (Value != null)
                        return Convert.ToByte(Value);

                    // A null value reads as 0, so an unset status can't be told apart from a
                    // stored 0.
                    return 0;                
            }
            set
            {
                
                    SetPropertyValue("DURUM", value);                
            }
        }

        /// <summary>
        /// Unboxing to DateTime? works only for a boxed DateTime. Any other stored type, such as a
        /// date string, raises InvalidCastException instead of being parsed.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public DateTime? DUZELTMETARIHI
        {
            get
            {
                
                    object Value = GetPropertyValue("DUZELTMETARIHI");

                    if (Value != null)
                        return (DateTime?)Value;

                    return null;                
            }
            set
            {
                
                    // Assigning null boxes to a null reference, which the getter then reports as
                    // null.
                    SetPropertyValue("DUZELTMETARIHI", value);                
            }
        }
        /// <summary>
        /// A string slot paired with DUZELTMETARIHI. The getter does no trimming or conversion.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public string DUZELTMEYAPANKUL
        {
            get
            {
                
                    object Value = GetPropertyValue("DUZELTMEYAPANKUL");

                    if (Value != null)
                        return (string)Value;

                    return null;                
            }
            set
            {
                
                    SetPropertyValue("DUZELTMEYAPANKUL", value);                
            }
        }
        /// <summary>
        /// Unboxing to int? needs a boxed int exactly. A stored long such as 7L raises
        /// InvalidCastException even though the number fits.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public int? EARSIVID
        {
            get
            {
                
                    object Value = GetPropertyValue("EARSIVID");

                    if (Value != null)
                        return (int?)Value;

                    return null;                
            }
            set
            {
                
                    SetPropertyValue("EARSIVID", value);                
            }
        }
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public string FATIRS_NO
        {
            get
            {
                
                    object Value = GetPropertyValue("FATIRS_NO");

                    if (Value != null)
                        return (string)Value;

                    return null;                
            }
            set
            {
                
                    SetPropertyValue("FATIRS_NO", value);                
            }
        }
        /// <summary>
        /// A plain string slot. A null from GetPropertyValue passes through, and any non-string
        /// stored object makes the cast throw.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public string FTIRSIP
        {
            get
            {
                
                    object Value = GetPropertyValue("FTIRSIP");

                    if (Value != null)
                        return (string)Value;

                    return null;                
            }
            set
            {
                
                    SetPropertyValue("FTIRSIP", value);                
            }
        }
        /// <summary>
        /// A string slot kept apart from FATIRS_NO. Neither getter fills in or derives the other.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public string GIB_FATIRS_NO
        {
            get
            {
                
                    object Value = GetPropertyValue("GIB_FATIRS_NO");

                    if (Value != null)
                        return (string)Value;

                    return null;                
            }
            set
            {
                
                    SetPropertyValue("GIB_FATIRS_NO", value);                
            }
        }
        /// <summary>
        /// Like DUZELTMETARIHI, this needs a boxed DateTime, and a null value reads as null.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public DateTime? GUNCELLEMETARIHI
        {
            get
            {
                
                    object Value = GetPropertyValue("GUNCELLEMETARIHI");

                    if (Value != null)
                        return (DateTime?)Value;

                    return null;                
            }
            set
            {
                
                    SetPropertyValue("GUNCELLEMETARIHI", value);                
            }
        }
        /// <summary>
        /// The direct (int) unboxing means a boxed long or short throws InvalidCastException. A
        /// null value reads as 0 instead of propagating.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public int INCKEYNO
        {
            get
            {
                
                    object Value = GetPropertyValue("INCKEYNO");

                    if (Value != null)
                        return (int)Value;

                    return 0;                
            }
            set
            {
                
                    SetPropertyValue("INCKEYNO", value);                
            }
        }

        /// <summary>
        /// A nullable date, so an unset value stays null. Only a boxed DateTime unboxes.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public DateTime? KAYITTARIHI
        {
            get
            {
                
                    object Value = GetPropertyValue("KAYITTARIHI");

                    if (Value != null)
                        return (DateTime?)Value;

                    return null;                
            }
            set
            {
                
                    SetPropertyValue("KAYITTARIHI", value);                
            }
        }
        /// <summary>
        /// A string slot paired with KAYITTARIHI. The setter stores null as given.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public string KAYITYAPANKUL
        {
            get
            {
                
                    object Value = GetPropertyValue("KAYITYAPANKUL");

                    if (Value != null)
                        return (string)Value;

                    return null;                
            }
            set
            {
                
                    SetPropertyValue("KAYITYAPANKUL", value);                
            }
        }
        /// <summary>
        /// Unboxing to int? needs a boxed int. A numeric code held as a short or long would throw
        /// here, not convert.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public int? RESPONSECODE
        {
            get
            {
                
                    object Value = GetPropertyValue("RESPONSECODE");

                    if (Value != null)
                        return (int?)Value;

                    return null;                
            }
            set
            {
                
                    SetPropertyValue("RESPONSECODE", value);                
            }
        }
        /// <summary>
        /// A string slot next to RESPONSECODE. Nothing here keeps the two in step.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public string RESPONSEDESC
        {
            get
            {
                
                    object Value = GetPropertyValue("RESPONSEDESC");

                    if (Value != null)
                        return (string)Value;

                    return null;                
            }
            set
            {
                
                    SetPropertyValue("RESPONSEDESC", value);                
            }
        }
        /// <summary>
        /// Convert.ToInt16 accepts any numeric value or numeric string in -32768..32767, so a boxed
        /// int 12 gives 12. A value outside that range raises OverflowException.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public short SUBE_KODU
        {
            get
            {
                
                    object Value = GetPropertyValue("SUBE_KODU");

                    if (Value != null)
                        return Convert.ToInt16(Value);

                    return 0;                
            }
            set
            {
                
                    SetPropertyValue("SUBE_KODU", value);                
            }
        }
        /// <summary>
        /// This is the only non-nullable date in the class.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public DateTime TARIH
        {
            get
            {
                
                    object Value = GetPropertyValue("TARIH");

                    // Unboxing to DateTime throws InvalidCastException for any stored type other
                    // than DateTime.
                    if (Value != null)
                        return (DateTime)Value;

                    // A null value reads as default(DateTime), which is DateTime.MinValue, not
                    // null.
                    return default(DateTime);                
            }
            set
            {
                
                    SetPropertyValue("TARIH", value);                
            }
        }

        /// <summary>
        /// This follows the same Convert.ToByte path as DURUM. Stored values convert if they fall
        /// within 0..255, and a null value reads as 0.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public byte TIP
        {
            get
            {
                
                    object Value = GetPropertyValue("TIP");

                    if (Value != null)
                        return Convert.ToByte(Value);

                    return 0;                
            }
            set
            {
                
                    SetPropertyValue("TIP", value);                
            }
        }
        /// <summary>
        /// Held as a string, not a System.Guid. The getter neither validates nor normalises the
        /// format.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public string UUID
        {
            get
            {
                
                    object Value = GetPropertyValue("UUID");

                    if (Value != null)
                        return (string)Value;

                    return null;                
            }
            set
            {
                
                    SetPropertyValue("UUID", value);                
            }
        }

        /// <summary>
        /// Holds the compressed payload that ConvertXmlBytesToXmlVeri reads, which must be a zip
        /// archive whose first entry is the XML document. A stored object that isn't a byte[] makes
        /// the cast throw InvalidCastException.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public byte[] XMLBYTES
        {
            get
            {
                
                    object Value = GetPropertyValue("XMLBYTES");

                    if (Value != null)
                        return (byte[])Value;

                    return null;                
            }
            set
            {
                
                    SetPropertyValue("XMLBYTES", value);                
            }
        }
        /// <summary>
        /// The numbered slots have fixed types. YEDEK1, YEDEK2 and YEDEK9 to YEDEK12 are strings.
        /// YEDEK3 and YEDEK4 are int?, YEDEK5 and YEDEK6 are float?, and YEDEK7 and YEDEK8 are
        /// DateTime?.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public string YEDEK1
        {
            get
            {
                
                    object Value = GetPropertyValue("YEDEK1");

                    if (Value != null)
                        return (string)Value;

                    return null;                
            }
            set
            {
                
                    SetPropertyValue("YEDEK1", value);                
            }
        }
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public string YEDEK10
        {
            get
            {
                
                    object Value = GetPropertyValue("YEDEK10");

                    if (Value != null)
                        return (string)Value;

                    return null;                
            }
            set
            {
                
                    SetPropertyValue("YEDEK10", value);                
            }
        }
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public string YEDEK11
        {
            get
            {
                
                    object Value = GetPropertyValue("YEDEK11");

                    if (Value != null)
                        return (string)Value;

                    return null;                
            }
            set
            {
                
                    SetPropertyValue("YEDEK11", value);                
            }
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public string YEDEK12
        {
            get
            {
                
                    object Value = GetPropertyValue("YEDEK12");

                    if (Value != null)
                        return (string)Value;

                    return null;                
            }
            set
            {
                
                    SetPropertyValue("YEDEK12", value);                
            }
        }
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public string YEDEK2
        {
            get
            {
                
                    object Value = GetPropertyValue("YEDEK2");

                    if (Value != null)
                        return (string)Value;

                    return null;                
            }
            set
            {
                
                    SetPropertyValue("YEDEK2", value);                
            }
        }
        /// <summary>
        /// Unboxing to int? needs a boxed int, and a null value reads as null.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public int? YEDEK3
        {
            get
            {
                
                    object Value = GetPropertyValue("YEDEK3");

                    if (Value != null)
                        return (int?)Value;

                    return null;                
            }
            set
            {
                
                    SetPropertyValue("YEDEK3", value);                
            }
        }
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public int? YEDEK4
        {
            get
            {
                
                    object Value = GetPropertyValue("YEDEK4");

                    if (Value != null)
                        return (int?)Value;

                    return null;                
            }
            set
            {
                
                    SetPropertyValue("YEDEK4", value);                
            }
        }
        /// <summary>
        /// Unboxing to float? needs a boxed float (System.Single). A stored double such as 1.5d
        /// raises InvalidCastException instead of narrowing.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public float? YEDEK5
        {
            get
            {
                
                    object Value = GetPropertyValue("YEDEK5");

                    if (Value != null)
                        return (float?)Value;

                    return null;                
            }
            set
            {
                
                    SetPropertyValue("YEDEK5", value);                
            }
        }
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public float? YEDEK6
        {
            get
            {
                
                    object Value = GetPropertyValue("YEDEK6");

                    if (Value != null)
                        return (float?)Value;

                    return null;                
            }
            set
            {
                
                    SetPropertyValue("YEDEK6", value);                
            }
        }
        /// <summary>
        /// Unboxing to DateTime? needs a boxed DateTime, and a null value reads as null.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public DateTime? YEDEK7
        {
            get
            {
                
                    object Value = GetPropertyValue("YEDEK7");

                    if (Value != null)
                        return (DateTime?)Value;

                    return null;                
            }
            set
            {
                
                    SetPropertyValue("YEDEK7", value);                
            }
        }
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public DateTime? YEDEK8
        {
            get
            {
                
                    object Value = GetPropertyValue("YEDEK8");

                    if (Value != null)
                        return (DateTime?)Value;

                    return null;                
            }
            set
            {
                
                    SetPropertyValue("YEDEK8", value);                
            }
        }
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public string YEDEK9
        {
            get
            {
                
                    object Value = GetPropertyValue("YEDEK9");

                    if (Value != null)
                        return (string)Value;

                    return null;                
            }
            set
            {
                
                    SetPropertyValue("YEDEK9", value);                
            }
        }
        /// <summary>
        /// Holds the uncompressed XML text. Unlike the properties above, it carries no TableType
        /// attribute. ConvertXmlBytesToXmlVeri returns it as is when it isn't blank.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public string XMLVERI
        {
            get
            {
                object Value = GetPropertyValue("XMLVERI");

                if (Value != null)
                    return (string)Value;

                return null;
            }
            set
            {
                SetPropertyValue("XMLVERI", value);
            }
        }
        /// <summary>
        /// This also has no TableType attribute. Unboxing to int? needs a boxed int, and a null
        /// value reads as null.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public int? VALIDATE
        {
            get
            {
                object Value = GetPropertyValue("VALIDATE");

                if (Value != null)
                    return (int?)Value;

                return null;
            }
            set
            {
                SetPropertyValue("VALIDATE", value);
            }
        }

        #region PublicMethods
        /// <summary>
        /// Builds the XML text without changing any property. The result isn't written back to
        /// XMLVERI, so each call on a record with blank XMLVERI unzips and parses again.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public string ConvertXmlBytesToXmlVeri()
        {
            // A whitespace-only XMLVERI such as "  " passes IsNullOrEmpty but fails the Trim
            // check. It then falls through to decompression instead of being returned.
            if (!string.IsNullOrEmpty(XMLVERI) && !string.IsNullOrEmpty(XMLVERI.Trim()))
                return XMLVERI;

            // When there is neither usable text nor bytes, the result is an empty string, not
            // null.
            if (XMLBYTES == null)
                return string.Empty;

            byte[] byteXmlVeri;

            using (var memoryStream = new System.IO.MemoryStream(XMLBYTES))
            {
                using (var zipStream = new System.IO.MemoryStream())
                {
                    // XMLBYTES is read as a zip archive. Bytes that don't form one make this call
                    // throw.
                    using (var zip = Ionic.Zip.ZipFile.Read(memoryStream))
                    {
                        // Only the first entry is extracted, and any further entries are ignored.
                        // An archive with no entries makes First() throw
                        // InvalidOperationException.
                        zip.First().Extract(zipStream);
                        // ToArray copies the extracted bytes out before the streams are disposed,
                        // so byteXmlVeri stays usable after the using blocks end.
                        byteXmlVeri = zipStream.ToArray();
                    }
                }
            }

            var strXmlVeri = string.Empty;

            using (var memoryStream = new System.IO.MemoryStream(byteXmlVeri))
            {
                // PreserveWhitespace keeps whitespace nodes, so OuterXml keeps the original
                // spacing. A null XmlResolver stops external DTDs and entities from being fetched
                // during Load.
                var xmlDoc = new System.Xml.XmlDocument
                {
                    PreserveWhitespace = true,
                    XmlResolver = null
                };
                // Load works out the encoding from the bytes, such as a byte order mark or the XML
                // declaration. It throws XmlException on malformed XML.
                xmlDoc.Load(memoryStream);

                // OuterXml serialises the whole document, including any XML declaration, into one
                // string.
                strXmlVeri = xmlDoc.OuterXml;
            }

            return strXmlVeri;
        }
        #endregion
    }
}
