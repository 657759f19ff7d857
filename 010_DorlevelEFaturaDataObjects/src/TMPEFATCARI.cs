/*
 * Serializable, COM-visible row object whose seven properties each read and write one value
 * through the inherited GetPropertyValue and SetPropertyValue, keyed by the property name. Every
 * getter turns a null value into null and otherwise casts or unboxes directly, so the stored
 * object must already have the declared type. Every property carries TableType and is hidden from
 * COM by ComVisible(false).
 */
using Dorlevel.EFatura.DataObjects.Repository;
using System;

namespace Dorlevel.EFatura.DataObjects
{

    [Serializable]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TMPEFATCARI : TBLBASE
    {
        #region Public Properties
        /// <summary>
        /// A string slot. A stored non-string object makes the cast throw InvalidCastException,
        /// while null passes through as null.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public string IDENTIFIER
        {
            get
            {
                object Value = GetPropertyValue("IDENTIFIER");

                if (Value != null)
                    return (string)Value;

                return null;
            }
            set
            {
                SetPropertyValue("IDENTIFIER", value);
            }
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public string ALIAS
        {
            get
            {
                object Value = GetPropertyValue("ALIAS");

                if (Value != null)
                    return (string)Value;

                return null;
            }
            set
            {
                SetPropertyValue("ALIAS", value);
            }
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public string TITLE
        {
            get
            {
                object Value = GetPropertyValue("TITLE");

                if (Value != null)
                    return (string)Value;

                return null;
            }
            set
            {
                SetPropertyValue("TITLE", value);
            }
        }

        /// <summary>
        /// Kept as free text. The getter neither checks nor maps the value against any fixed set.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public string EFATTYPE
        {
            get
            {
                object Value = GetPropertyValue("EFATTYPE");

                if (Value != null)
                    return (string)Value;

                return null;
            }
            set
            {
                SetPropertyValue("EFATTYPE", value);
            }
        }

        /// <summary>
        /// Nullable here, so an unset date reads as null rather than DateTime.MinValue. Only a
        /// boxed DateTime unboxes.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public DateTime? TARIH
        {
            get
            {
                object Value = GetPropertyValue("TARIH");

                if (Value != null)
                    return (DateTime?)Value;

                return null;
            }
            set
            {
                SetPropertyValue("TARIH", value);
            }
        }

        /// <summary>
        /// Unboxing to byte? needs a boxed byte. With no Convert.ToByte step, a stored int such as
        /// 1 raises InvalidCastException.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public byte? PROFILEID
        {
            get
            {
                object Value = GetPropertyValue("PROFILEID");

                if (Value != null)
                    return (byte?)Value;

                return null;
            }
            set
            {
                SetPropertyValue("PROFILEID", value);
            }
        }


        /// <summary>
        /// Kept as a string, not a bool. The getter does no parsing, so callers see the raw stored
        /// text or null.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [TableType]
        public string AKTIF
        {
            get
            {
                object Value = GetPropertyValue("AKTIF");

                if (Value != null)
                    return (string)Value;

                return null;
            }
            set
            {
                SetPropertyValue("AKTIF", value);
            }
        }
        #endregion
    }
}
