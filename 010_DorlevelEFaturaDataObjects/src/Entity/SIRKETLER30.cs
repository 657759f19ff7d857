/*
 * Exposes five columns of one company row as typed properties over the name-keyed value store
 * inherited from TBLBASE: three strings and two nullable 16-bit numbers. Each getter returns null
 * when the store holds null for that column name. Otherwise it casts the stored object directly,
 * so the store must hold a string or a boxed Int16 for the matching column, or the getter throws
 * InvalidCastException. Setters pass the value through unchanged, null included.
 */
using System;
using System.Runtime.InteropServices;

namespace Dorlevel.EFatura.DataObjects.Entity
{
    /// <summary>
    /// sirketler3.0 tablosuna erisilir
    /// </summary>
    [Serializable]
    [ComVisible(false)] 
    public class SIRKETLER30 : TBLBASE
    {
        [ComVisible(false)]
        [TableType]
        public String DEVSIRKET
        {
            get
            {
                var retVal = GetPropertyValue("DEVSIRKET");
                return retVal == null ? null : (String)retVal;
            }
            set { SetPropertyValue("DEVSIRKET", value); }
        }
        

        [ComVisible(false)]
        [TableType]
        public Int16? DEVYIL
        {
            get
            {
                var retVal = GetPropertyValue("DEVYIL");
                // Unboxing here needs a boxed Int16; a column value that arrives as a boxed Int32
                // or Decimal throws instead of converting.
                return retVal == null ? default(Int16?) : (Int16)retVal;
            }
            set { SetPropertyValue("DEVYIL", value); }
        }
        

        [ComVisible(false)]
        [TableType]
        public String SADECEOKU
        {
            get
            {
                var retVal = GetPropertyValue("SADECEOKU");
                return retVal == null ? null : (String)retVal;
            }
            set { SetPropertyValue("SADECEOKU", value); }
        }
        

        [ComVisible(false)]
        [TableType]
        public String SIRKET
        {
            get
            {
                var retVal = GetPropertyValue("SIRKET");
                return retVal == null ? null : (String)retVal;
            }
            set { SetPropertyValue("SIRKET", value); }
        }
        

        [ComVisible(false)]
        [TableType]
        public Int16? SIRKETYILI
        {
            get
            {
                var retVal = GetPropertyValue("SIRKETYILI");
                return retVal == null ? default(Int16?) : (Int16)retVal;
            }
            set { SetPropertyValue("SIRKETYILI", value); }
        }
        


    }
}
