/*
 * Maps one row of a business-unit table onto typed properties. TBLBASE holds the values, and each
 * property reads or writes them by column name through GetPropertyValue and SetPropertyValue. Each
 * getter casts the stored object to the column's type, so string and nullable decimal columns read
 * as null when nothing is stored, while the short code column falls back to 0. DisplayValue joins
 * the code and ADI into one label.
 */
namespace Dorlevel.EFatura.DataObjects.Entity{
using System;
using Dorlevel.EFatura.DataObjects;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

	[Serializable(), ComVisible(false)]
	public class TBLISLETMELER : TBLBASE{

		#region Constructors

		public TBLISLETMELER(){
		}

		#endregion
		#region Privates 
	
		#endregion

		#region Columns Struct
        [ComVisible(false)]
        [TableType()]
		public string ADI{
			get{return (string)GetPropertyValue("ADI");}
			set{SetPropertyValue("ADI", value);}
		}
        [ComVisible(false)]
        [TableType()]
		public string AKTIF{
			get{return (string)GetPropertyValue("AKTIF");}
			set{SetPropertyValue("AKTIF", value);}
		}
        [ComVisible(false)]
        [TableType()]
		public string C_YEDEK1{
			get{return (string)GetPropertyValue("C_YEDEK1");}
			set{SetPropertyValue("C_YEDEK1", value);}
		}
        [ComVisible(false)]
        [TableType()]
		public string C_YEDEK2{
			get{return (string)GetPropertyValue("C_YEDEK2");}
			set{SetPropertyValue("C_YEDEK2", value);}
		}
        [ComVisible(false)]
        [TableType()]
		public decimal? F_YEDEK1{
			get{return (decimal?)GetPropertyValue("F_YEDEK1");}
			set{SetPropertyValue("F_YEDEK1", value);}
		}
        [ComVisible(false)]
        [TableType()]
		public decimal? F_YEDEK2{
			get{return (decimal?)GetPropertyValue("F_YEDEK2");}
			set{SetPropertyValue("F_YEDEK2", value);}
		}
        [ComVisible(false)]
        [TableType()]
		public short ISLETME_KODU{
			// Unlike the nullable columns, a missing value reads as 0 rather than null, so callers
			// can't tell an unset code from a real 0.
			get{object value = GetPropertyValue("ISLETME_KODU"); return value != null ? (short)value : (short)0;}
			set{SetPropertyValue("ISLETME_KODU", value);}
		}
        [ComVisible(false)]
        [TableType()]
		public string S_YEDEK1{
			get{return (string)GetPropertyValue("S_YEDEK1");}
			set{SetPropertyValue("S_YEDEK1", value);}
		}


        [ComVisible(false)]
        public string DisplayValue
        {
            // A code of -1 prints as empty: code 12 with ADI "X" gives "12-X", code -1 gives "-X",
            // and a null ADI with code 12 leaves "12-".
            get { return $"{(ISLETME_KODU == -1 ? string.Empty : ISLETME_KODU.ToString())}-{ADI}"; }
        }
     

		#endregion
     
    }
}
