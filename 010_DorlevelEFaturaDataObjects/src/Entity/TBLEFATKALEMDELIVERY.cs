/*
 * Maps one delivery entry of an invoice line onto the column-keyed store inherited from TBLBASE.
 * It links the entry to its parent through EFATMASINC and INVOICELINEID and carries an identifier,
 * a quantity and a package type code. Getters turn a missing value into 0, Decimal.Zero or null,
 * so a caller cannot tell an unset numeric column from a stored zero.
 */
using System;
using System.Runtime.InteropServices;

namespace Dorlevel.EFatura.DataObjects.Entity
{
    [ComVisible(true)]
    public class TBLEFATKALEMDELIVERY : TBLBASE
    {
        [ComVisible(false)]
        [TableType]
        public Int32 EFATMASINC
        {
            get
            {
                var retVal = GetPropertyValue("EFATMASINC");
                // Only a boxed Int32 unboxes here; any other numeric type stored under this name
                // throws InvalidCastException.
                if (retVal != null)
                    return (Int32)retVal;
                return 0;
            }
            set { SetPropertyValue("EFATMASINC", value); }
        }
        [ComVisible(false)]
        [TableType]
        public Int32 INVOICELINEID
        {
            get
            {
                var retVal = GetPropertyValue("INVOICELINEID");
                if (retVal != null)
                    return (Int32)retVal;
                return 0;
            }
            set { SetPropertyValue("INVOICELINEID", value); }
        }

        [ComVisible(false)]
        [TableType]
        public String DLVSHPTRAHNDACTID
        {
            get
            {
                var retVal = GetPropertyValue("DLVSHPTRAHNDACTID");
                if (retVal != null)
                    return (String)retVal;
                return null;
            }
            set { SetPropertyValue("DLVSHPTRAHNDACTID", value); }
        }

        [ComVisible(false)]
        [TableType]
        public Decimal DLVSHPTRAHNDACTQUANTITY
        {
            get
            {
                var retVal = GetPropertyValue("DLVSHPTRAHNDACTQUANTITY");
                // A missing quantity reads as Decimal.Zero, and a stored value must be a boxed
                // Decimal, not a double or an int, or the unboxing throws.
                if (retVal != null)
                    return (Decimal)retVal;
                return Decimal.Zero;
            }
            set { SetPropertyValue("DLVSHPTRAHNDACTQUANTITY", value); }
        }

        [ComVisible(false)]
        [TableType]
        public String DLVSHPTRAHNDACTPCKTYPCODE
        {
            get
            {
                var retVal = GetPropertyValue("DLVSHPTRAHNDACTPCKTYPCODE");
                if (retVal != null)
                    return (String)retVal;
                return null;
            }
            set { SetPropertyValue("DLVSHPTRAHNDACTPCKTYPCODE", value); }
        }

    }
}
