/*
 * A serializable record class that is hidden from COM and whose properties are kept in a store
 * keyed by name, not in fields of its own. Each property getter calls GetPropertyValue and each
 * setter calls SetPropertyValue, using the property's own name as the key. Most getters just cast
 * the stored object. ISLETME_KODU turns a missing value into 0. DisplayValue joins the code and
 * ADI into one label.
 */
namespace Dorlevel.EFatura.DataObjects.Entity
{
    using System;

    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TBLISLETMELER : TBLBASE
    {
        [System.Runtime.InteropServices.ComVisible(false), TableType]
        public string ADI
        {
            get
            {
                // A stored null comes back as null, because a cast to string passes null through.
                return (string) this.GetPropertyValue("ADI");
            }
            set
            {
                this.SetPropertyValue("ADI", value);
            }
        }

        [System.Runtime.InteropServices.ComVisible(false), TableType]
        public string AKTIF
        {
            get
            {
                return (string) this.GetPropertyValue("AKTIF");
            }
            set
            {
                this.SetPropertyValue("AKTIF", value);
            }
        }

        [System.Runtime.InteropServices.ComVisible(false), TableType]
        public string C_YEDEK1
        {
            get
            {
                return (string) this.GetPropertyValue("C_YEDEK1");
            }
            set
            {
                this.SetPropertyValue("C_YEDEK1", value);
            }
        }

        [TableType, System.Runtime.InteropServices.ComVisible(false)]
        public string C_YEDEK2
        {
            get
            {
                return (string) this.GetPropertyValue("C_YEDEK2");
            }
            set
            {
                this.SetPropertyValue("C_YEDEK2", value);
            }
        }

        [System.Runtime.InteropServices.ComVisible(false), TableType]
        public System.Nullable<decimal> F_YEDEK1
        {
            get
            {
                // If nothing is stored, the cast gives a Nullable with no value, so the getter
                // does not throw.
                return (System.Nullable<decimal>) this.GetPropertyValue("F_YEDEK1");
            }
            set
            {
                this.SetPropertyValue("F_YEDEK1", value);
            }
        }

        [System.Runtime.InteropServices.ComVisible(false), TableType]
        public System.Nullable<decimal> F_YEDEK2
        {
            get
            {
                return (System.Nullable<decimal>) this.GetPropertyValue("F_YEDEK2");
            }
            set
            {
                this.SetPropertyValue("F_YEDEK2", value);
            }
        }

        [TableType, System.Runtime.InteropServices.ComVisible(false)]
        public short ISLETME_KODU
        {
            get
            {
                // The store can hold null for this key, so the value is checked before it is
                // unboxed.
                object obj = this.GetPropertyValue("ISLETME_KODU");
                if (obj != null)
                {
                    // Unboxing needs the stored object to be a boxed short exactly; a boxed int,
                    // for example, throws InvalidCastException here.
                    return (short)obj;
                }
                // A missing code reads as 0, so DisplayValue shows "0-" and not an empty prefix.
                return 0;
            }
            set
            {
                this.SetPropertyValue("ISLETME_KODU", value);
            }
        }

        [TableType, System.Runtime.InteropServices.ComVisible(false)]
        public string S_YEDEK1
        {
            get
            {
                return (string) this.GetPropertyValue("S_YEDEK1");
            }
            set
            {
                this.SetPropertyValue("S_YEDEK1", value);
            }
        }

        /// <summary>
        /// The code 5 with ADI "Merkez" gives "5-Merkez". The code -1 drops the number and gives
        /// "-Merkez", so the dash is always there.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public string DisplayValue =>
            $"{((this.ISLETME_KODU == -1) ? string.Empty : this.ISLETME_KODU.ToString())}-{this.ADI}";
    }
}
