/*
 * Typed row for a TBLBASE-derived table whose nine columns are each exposed as a property backed
 * by the base class's name-keyed value store. Each getter reads the stored object under its column
 * name and casts it, returning null when nothing is stored; each setter writes the value, null
 * included, under the same name.
 */
using System;

namespace Dorlevel.EFatura.DataObjects
{
    /// <summary>
    /// The string passed to GetPropertyValue and SetPropertyValue must match in each getter and
    /// setter pair; otherwise the getter and the setter would work on different entries.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TBLEFATCARI : TBLBASE
    {
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public string ALIAS
        {
            get
            {
                object value = GetPropertyValue("ALIAS");
                return (value != null ? (string)value : null);
            }
            set { SetPropertyValue("ALIAS", value); }
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public string EFATTYPE
        {
            get
            {
                object value = GetPropertyValue("EFATTYPE");
                return (value != null ? (string)value : null);
            }
            set { SetPropertyValue("EFATTYPE", value); }
        }


        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public string IDENTIFIER
        {
            get
            {
                object value = GetPropertyValue("IDENTIFIER");
                return (value != null ? (string)value : null);
            }
            set { SetPropertyValue("IDENTIFIER", value); }
        }

        /// <summary>
        /// The cast to byte? succeeds only when the stored object is a boxed byte or null; a boxed
        /// int or short, for example, throws InvalidCastException, so values stored here must
        /// already be bytes.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public byte? PROFILEID
        {
            get
            {
                object value = GetPropertyValue("PROFILEID");
                return (value != null ? (byte?)value : null);
            }
            set { SetPropertyValue("PROFILEID", value); }
        }


        /// <summary>
        /// The same rule applies here: the stored object must be a boxed DateTime or null.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public DateTime? TARIH
        {
            get
            {
                object value = GetPropertyValue("TARIH");
                return (value != null ? (DateTime?)value : null);
            }
            set { SetPropertyValue("TARIH", value); }
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public string TITLE
        {
            get
            {
                object value = GetPropertyValue("TITLE");
                return (value != null ? (string)value : null);
            }
            set { SetPropertyValue("TITLE", value); }
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public string UPDATE_KODU
        {
            get
            {
                object value = GetPropertyValue("UPDATE_KODU");
                return (value != null ? (string)value : null);
            }
            set { SetPropertyValue("UPDATE_KODU", value); }
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public string AKTIF
        {
            get
            {
                object value = GetPropertyValue("AKTIF");
                return (value != null ? (string)value : null);
            }
            set { SetPropertyValue("AKTIF", value); }
        }

        /// <summary>
        /// Handled like the other string columns, so any non-string stored value makes the getter
        /// throw.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public string C_YEDEK1
        {
            get
            {
                object value = GetPropertyValue("C_YEDEK1");
                return (value != null ? (string)value : null);
            }
            set { SetPropertyValue("C_YEDEK1", value); }
        }
    }
}
