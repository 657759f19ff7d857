/*
 * Holds one record keyed by EFATYANITINC, the only property flagged PrimaryKey, with each value
 * kept by name in the TBLBASE store. Nullable getters return null when nothing is stored, and the
 * amount must be stored as a boxed Decimal.
 */
using System;
using System.Runtime.InteropServices;

namespace Dorlevel.EFatura.DataObjects {
    // tbl_eFatYanitKalem definition
    [Guid("A070B4B8-A17C-40B5-AB24-4ACD13D3E199"), ComVisible(false)]
    public class TBLEFATYANITKALEM : TBLBASE
    {
        #region BaseObject Members

        // EFATYANITINC
        [ComVisible(false), TableType(NetType = typeof(System.Int32), PrimaryKey = true)]
        public System.Int32 EFATYANITINC {
            get {
                object __rv = GetPropertyValue("EFATYANITINC");
                // Exact Int32 unboxing; an unset key reads as 0.
                return (__rv != null) ? (int) __rv : default(System.Int32);
            }
            set { SetPropertyValue("EFATYANITINC", value); }
        }

        // LINE_ID
        [ComVisible(false), TableType(NetType = typeof(Nullable<System.Int32>))]
        public Nullable<System.Int32> LINE_ID {
            get {
                object __rv = GetPropertyValue("LINE_ID");
                return (__rv != null) ? (Nullable<System.Int32>) __rv : default(Nullable<System.Int32>);
            }
            set { SetPropertyValue("LINE_ID", value); }
        }

        // LINE_EX_AMOUNT
        [ComVisible(false), TableType(NetType = typeof(Nullable<System.Decimal>))]
        public Nullable<System.Decimal> LINE_EX_AMOUNT {
            get {
                object __rv = GetPropertyValue("LINE_EX_AMOUNT");
                // Typed as Decimal, unlike the Single amounts in TBLEARSIVIVD, so decimal
                // fractions such as 0.1 are kept exactly. The stored object must be a boxed
                // Decimal.
                return (__rv != null) ? (Nullable<System.Decimal>) __rv : default(Nullable<System.Decimal>);
            }
            set { SetPropertyValue("LINE_EX_AMOUNT", value); }
        }

        // LINE_RESPONSE
        [ComVisible(false), TableType(NetType = typeof(Nullable<System.Int32>))]
        public Nullable<System.Int32> LINE_RESPONSE {
            get {
                object __rv = GetPropertyValue("LINE_RESPONSE");
                return (__rv != null) ? (Nullable<System.Int32>) __rv : default(Nullable<System.Int32>);
            }
            set { SetPropertyValue("LINE_RESPONSE", value); }
        }

        // LINE_DESCRIPTION
        [ComVisible(false), TableType(NetType = typeof(System.String))]
        public System.String LINE_DESCRIPTION {
            get {
                object __rv = GetPropertyValue("LINE_DESCRIPTION");
                return (__rv != null) ? (string) __rv : default(System.String);
            }
            // The assigned value passes through SafeSubstring(0, 100) before it is stored, so the
            // getter may return something other than what was assigned.
            set { SetPropertyValue("LINE_DESCRIPTION", value.SafeSubstring(0, 100)); }
        }

        #endregion
    }
}
