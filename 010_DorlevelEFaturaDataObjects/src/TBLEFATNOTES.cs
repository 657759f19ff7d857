/*
 * Stores a note record's fields under string keys through TBLBASE, with one nullable property per
 * key. Values are cast back to their declared types on read, and a null from storage reads as
 * null.
 */
using System;
using System.Runtime.InteropServices;

namespace Dorlevel.EFatura.DataObjects
{
    [ComVisibleAttribute(true)]
    public class TBLEFATNOTES : TBLBASE
    {
        #region GENERATED PROPERTIES (WITH NORMAL IMPLEMENTATION)
        [ComVisibleAttribute(false), TableType]
        public String CAPTION
        {
            get { var propVal = GetPropertyValue("CAPTION"); return propVal == null ? (String)null : (String)propVal; }
            set { SetPropertyValue("CAPTION", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public String DESCRIPTION
        {
            get { var propVal = GetPropertyValue("DESCRIPTION"); return propVal == null ? (String)null : (String)propVal; }
            set { SetPropertyValue("DESCRIPTION", value); }
        }

        /// <summary>
        /// Holds an integer that no code here fills in. In particular, TBLEFATMAS.AddNote leaves it
        /// unset, so a caller must assign it before anything relies on it.
        /// </summary>
        [ComVisibleAttribute(false), TableType]
        public Int32? EFATMASINC
        {
            get { var propVal = GetPropertyValue("EFATMASINC"); return propVal == null ? (Int32?)null : (Int32?)propVal; }
            set { SetPropertyValue("EFATMASINC", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public String NOTE
        {
            get { var propVal = GetPropertyValue("NOTE"); return propVal == null ? (String)null : (String)propVal; }
            set { SetPropertyValue("NOTE", value); }
        }

        [ComVisibleAttribute(false), TableType]
        public Int32? TAG
        {
            // A null from storage stays null. Any other value must be a boxed int exactly, or the
            // cast throws.
            get { var propVal = GetPropertyValue("TAG"); return propVal == null ? (Int32?)null : (Int32?)propVal; }
            set { SetPropertyValue("TAG", value); }
        }



        #endregion
    }
}
