/*
 * Holds one record as typed properties over TBLBASE's name-keyed value store, and turns its stored
 * XML back into text. Getters of nullable and reference types return null for a missing value,
 * while getters of non-nullable types substitute a default (0 or an empty DateTime).
 * ConvertXmlBytesToXmlVeri prefers the text in XMLVERI and falls back to unzipping XMLBYTES,
 * stripping a leading UTF-8 byte order mark from the result. The class is COM-visible while each
 * of its members is hidden from COM.
 */
using Ionic.Zip;
using Dorlevel.EFatura.DataObjects.Utility;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Dorlevel.EFatura.DataObjects
{
    /// <summary>
	/// TBLEFATZARF Entity Object Model Entity
	/// </summary>
	[ComVisible(true)]
	public class TBLEFATZARF : TBLBASE
	{
        #region (+) class property


        [ComVisible(false)]
        [TableType]
        public string ACIKLAMA
		{
            get { object value = GetPropertyValue("ACIKLAMA"); return value == null ? null : (String)value; }
            set { SetPropertyValue("ACIKLAMA", value); }			
		}

        [ComVisible(false)]
        [TableType]
        public string CARI_KODU
		{
            get { object value = GetPropertyValue("CARI_KODU"); return value == null ? null : (String)value; }
            set { SetPropertyValue("CARI_KODU", value); }			
		}

        [ComVisible(false)]
        [TableType]
        public short DURUM
		{
            // Non-nullable: a missing DURUM reads as 0, so callers cannot tell an absent value
            // from a stored 0.
            get { object value = GetPropertyValue("DURUM"); return value == null ? (Int16)0 : (Int16)value; }
            set { SetPropertyValue("DURUM", value); }			
		}

        [ComVisible(false)]
        [TableType]
        public DateTime? DUZELTMETARIHI
		{
            get { object value = GetPropertyValue("DUZELTMETARIHI"); return value == null ? (DateTime?)null : (DateTime?)value; }
            set { SetPropertyValue("DUZELTMETARIHI", value); }			
		}

        [ComVisible(false)]
        [TableType]
        public string DUZELTMEYAPANKUL
		{
            get { object value = GetPropertyValue("DUZELTMEYAPANKUL"); return value == null ? null : (String)value; }
            set { SetPropertyValue("DUZELTMEYAPANKUL", value); }			
		}

        [ComVisible(false)]
        [TableType]
        public DateTime? GUNCELLEMETARIHI
		{
            get { object value = GetPropertyValue("GUNCELLEMETARIHI"); return value == null ? (DateTime?)null : (DateTime?)value; }
            set { SetPropertyValue("GUNCELLEMETARIHI", value); }			
		}

        [ComVisible(false)]
        [TableType]
        public int INCKEYNO
		{
            // A missing INCKEYNO reads as 0; the direct (Int32) unbox needs a boxed int, so a
            // stored long or short would throw.
            get { object value = GetPropertyValue("INCKEYNO"); return value == null ? (Int32)0 : (Int32)value; }
            set { SetPropertyValue("INCKEYNO", value); }			
		}

        [ComVisible(false)]
        [TableType]
        public DateTime? KAYITTARIHI
		{
            get { object value = GetPropertyValue("KAYITTARIHI"); return value == null ? (DateTime?)null : (DateTime?)value; }
            set { SetPropertyValue("KAYITTARIHI", value); }			
		}

        [ComVisible(false)]
        [TableType]
        public string KAYITYAPANKUL
		{
            get { object value = GetPropertyValue("KAYITYAPANKUL"); return value == null ? null : (String)value; }
            set { SetPropertyValue("KAYITYAPANKUL", value); }			
		}

        [ComVisible(false)]
        [TableType]
        public byte? PROFILEID
		{
            get { object value = GetPropertyValue("PROFILEID"); return value == null ? (Byte?)null : (Byte?)value; }
            set { SetPropertyValue("PROFILEID", value); }			
		}

        [ComVisible(false)]
        [TableType]
        public Int16 SUBE_KODU
		{
            get { object value = GetPropertyValue("SUBE_KODU"); return value == null ? (Int16)0 : (Int16)value; }
            set { SetPropertyValue("SUBE_KODU", value); }			
		}

        [ComVisible(false)]
        [TableType]
        public DateTime TARIH
		{
            // A missing TARIH reads as new DateTime(), which is 1 January 0001 at midnight, not
            // null.
            get { object value = GetPropertyValue("TARIH"); return value == null ? (DateTime)new DateTime() : (DateTime)value; }
            set { SetPropertyValue("TARIH", value); }			
		}

        [ComVisible(false)]
        [TableType]
        public byte TIP
		{
            // Convert.ToByte accepts any convertible stored value, e.g. a boxed int 3 becomes 3
            // where a direct unbox would throw; values above 255 raise OverflowException.
            get { object value = GetPropertyValue("TIP"); return value == null ? (Byte)0 : Convert.ToByte(value); }
            set { SetPropertyValue("TIP", value); }			
		}

        [ComVisible(false)]
        [TableType]
        public string XMLVERI
		{
            get { object value = GetPropertyValue("XMLVERI"); return value == null ? null : (String)value; }
            set { SetPropertyValue("XMLVERI", value); }			
		}

        [ComVisible(false)]
        [TableType]
        public string YEDEK1
		{
            get { object value = GetPropertyValue("YEDEK1"); return value == null ? null : (String)value; }
            set { SetPropertyValue("YEDEK1", value); }			
		}

        [ComVisible(false)]
        [TableType]
        public string YEDEK10
		{
            get { object value = GetPropertyValue("YEDEK10"); return value == null ? null : (String)value; }
            set { SetPropertyValue("YEDEK10", value); }			
		}

        [ComVisible(false)]
        [TableType]
        public string YEDEK2
		{
            get { object value = GetPropertyValue("YEDEK2"); return value == null ? null : (String)value; }
            set { SetPropertyValue("YEDEK2", value); }			
		}

        [ComVisible(false)]
        [TableType]
        public int? YEDEK3
		{
            get { object value = GetPropertyValue("YEDEK3"); return value == null ? (Int32?)null : (Int32?)value; }
            set { SetPropertyValue("YEDEK3", value); }			
		}

        [ComVisible(false)]
        [TableType]
        public int? YEDEK4
		{
            get { object value = GetPropertyValue("YEDEK4"); return value == null ? (Int32?)null : (Int32?)value; }
            set { SetPropertyValue("YEDEK4", value); }			
		}

        [ComVisible(false)]
        [TableType]
        public float? YEDEK5
		{
            // (Single?) unboxing accepts only a boxed float; a stored double such as 1.5d throws
            // InvalidCastException.
            get { object value = GetPropertyValue("YEDEK5"); return value == null ? (Single?)null : (Single?)value; }
            set { SetPropertyValue("YEDEK5", value); }			
		}

        [ComVisible(false)]
        [TableType]
        public float? YEDEK6
		{
            get { object value = GetPropertyValue("YEDEK6"); return value == null ? (Single?)null : (Single?)value; }
            set { SetPropertyValue("YEDEK6", value); }			
		}

        [ComVisible(false)]
        [TableType]
        public DateTime? YEDEK7
		{
            get { object value = GetPropertyValue("YEDEK7"); return value == null ? (DateTime?)null : (DateTime?)value; }
            set { SetPropertyValue("YEDEK7", value); }			
		}

        [ComVisible(false)]
        [TableType]
        public DateTime? YEDEK8
		{
            get { object value = GetPropertyValue("YEDEK8"); return value == null ? (DateTime?)null : (DateTime?)value; }
            set { SetPropertyValue("YEDEK8", value); }			
		}

        [ComVisible(false)]
        [TableType]
        public string YEDEK9
		{
            get { object value = GetPropertyValue("YEDEK9"); return value == null ? null : (String)value; }
            set { SetPropertyValue("YEDEK9", value); }			
		}

        [ComVisible(false)]
        [TableType]
        public string ZARFID
		{
            get { object value = GetPropertyValue("ZARFID"); return value == null ? null : (String)value; }
            set { SetPropertyValue("ZARFID", value); }			
		}

        [ComVisible(false)]
        [TableType]
        public byte ZARFTIP
		{
            // Same conversion as TIP: a stored 2 of any numeric type yields 2, and anything
            // outside 0 to 255 throws.
            get { object value = GetPropertyValue("ZARFTIP"); return value == null ? (Byte)0 : Convert.ToByte(value); }
            set { SetPropertyValue("ZARFTIP", value); }			
		}

        [ComVisible(false)]
        [TableType]
        public byte[] XSLTVERI
		{
            // Binary column; the stored array is handed back as is, without conversion.
            get { object value = GetPropertyValue("XSLTVERI"); return value == null ? null : (byte[])value; }
            set { SetPropertyValue("XSLTVERI", value); }			
		}

		[ComVisible(false)]
        [TableType]
        public byte[] XMLBYTES
		{
			 // Compressed form of the XML: a zip archive whose first entry
			 // ConvertXmlBytesToXmlVeri extracts.
			 get { object value = GetPropertyValue("XMLBYTES") ; return value == null?null:(byte[])value; }
			set { SetPropertyValue("XMLBYTES", value ) ; }			
		}

        [ComVisible(false)]
        [TableType]
        public string FTIRSIP
        {
            get { object value = GetPropertyValue("FTIRSIP"); return value == null ? null : (String)value; }
            set { SetPropertyValue("FTIRSIP", value); }
        }

        /// <summary>
        /// Returns the XML text, choosing XMLVERI when it holds any non-whitespace character and
        /// otherwise decompressing XMLBYTES; returns an empty string when neither is present.
        /// </summary>
        [ComVisible(false)]
        public string ConvertXmlBytesToXmlVeri()
        {
            // The first check stops Trim from running on null; the second sends a whitespace-only
            // XMLVERI, such as "  ", on to the XMLBYTES path.
            if (!string.IsNullOrEmpty(XMLVERI) && !string.IsNullOrEmpty(XMLVERI.Trim()))
            {
                return XMLVERI;
            }

            // No stored archive and no usable text: the result is empty, not null.
            if (XMLBYTES == null)
                return string.Empty;

            byte[] bytes;
            // XMLBYTES is read as a zip archive with Ionic.Zip; all three streams are disposed
            // when the block ends.
            using (var stream = new MemoryStream(XMLBYTES))
            using (var outputStream = new MemoryStream())
            using (var zipStream = ZipFile.Read(stream))
            {
                // Only the first entry is extracted and any further entries are ignored; First
                // throws InvalidOperationException on an archive with no entries.
                zipStream.First().Extract(outputStream);
                bytes = outputStream.ToArray();
            }

            string text = Encoding.UTF8.GetString(bytes);
            // The three preamble bytes EF BB BF decode to the single character U+FEFF, which
            // Encoding.UTF8.GetString keeps at the start of the text.
            string utf8WithBomPreamble = Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble());

            // Ordinal comparison matches the U+FEFF code unit exactly; a culture-sensitive
            // StartsWith may treat that zero-width character as ignorable.
            if (!string.IsNullOrEmpty(text) && text.StartsWith(utf8WithBomPreamble, StringComparison.Ordinal))
            {
                // Example: extracted bytes EF BB BF 3C 61 2F 3E decode to U+FEFF followed by
                // "<a/>", and come back as "<a/>".
                text = text.Remove(0, utf8WithBomPreamble.Length);
            }

            return text;
        }

        #endregion
    }
}
