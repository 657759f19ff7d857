/*
 * Maps one note attached to an invoice line onto the column-keyed store inherited from TBLBASE:
 * parent keys, three text fields, an optional TAG and the row's own INCKEYNO. Unlike the delivery
 * entity, EFATMASINC and TAG are nullable here, so their getters report an unset value as null
 * rather than 0. INVOICELINEID and INCKEYNO still read a missing value as 0. Every getter casts
 * the stored object directly, so it must already be a string or a boxed Int32.
 */
using System;
using System.Runtime.InteropServices;

namespace Dorlevel.EFatura.DataObjects.Entity
{
    [ComVisible(true)]
    public class TBLEFATKALEMNOTES : TBLBASE
    {
        [ComVisible(false)]
        [TableType]
        public Int32? EFATMASINC
        {
            get
            {
                var retVal = GetPropertyValue("EFATMASINC");
                // Casting a boxed Int32 to Int32? succeeds; a null store value never reaches this
                // cast because the check above routes it to the null return.
                if (retVal != null)
                    return (Int32?)retVal;
                return null;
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
        public String CAPTION
        {
            get
            {
                var retVal = GetPropertyValue("CAPTION");
                if (retVal != null)
                    return (String)retVal;
                return null;
            }
            set { SetPropertyValue("CAPTION", value); }
        }

        [ComVisible(false)]
        [TableType]
        public String DESCRIPTION
        {
            get
            {
                var retVal = GetPropertyValue("DESCRIPTION");
                if (retVal != null)
                    return (String)retVal;
                return null;
            }
            set { SetPropertyValue("DESCRIPTION", value); }
        }

        [ComVisible(false)]
        [TableType]
        public String NOTE
        {
            get
            {
                var retVal = GetPropertyValue("NOTE");
                if (retVal != null)
                    return (String)retVal;
                return null;
            }
            set { SetPropertyValue("NOTE", value); }
        }

        [ComVisible(false)]
        [TableType]
        public Int32? TAG
        {
            get
            {
                var retVal = GetPropertyValue("TAG");
                if (retVal != null)
                    return (Int32?)retVal;
                return null;
            }
            set { SetPropertyValue("TAG", value); }
        }

        [ComVisible(false)]
        [TableType]
        public Int32 INCKEYNO
        {
            get
            {
                var retVal = GetPropertyValue("INCKEYNO");
                // 0 is also the result for a row whose key has not been set yet, so callers cannot
                // use it to tell a stored zero key from a missing one.
                if (retVal != null)
                    return (Int32)retVal;
                return 0;
            }
            set { SetPropertyValue("INCKEYNO", value); }
        }

    }
}
