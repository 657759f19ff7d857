/*
 * Exposes one record's columns as typed properties, each reading and writing a value stored under
 * the column name through GetPropertyValue and SetPropertyValue inherited from TBLBASE. Each
 * getter turns a missing value (null) into null and otherwise casts the stored object straight to
 * the declared type, so the stored object must already be of that type; a boxed int under
 * PROFILEID, for example, would make the (Byte?) cast throw InvalidCastException. Every property
 * here carries the [TableType] attribute.
 */
using System;
using System.Runtime.InteropServices;

namespace Dorlevel.EFatura.DataObjects
{
    /// <summary>
	/// TBLEFATCARI Entity Object Model Entity
	/// </summary>
	[ComVisible(false)]
	public class TBLEFATCARI : TBLBASE
    {
        #region (+) class property

        [ComVisible(false)]
        [TableType]
        public string ALIAS { get { object value = GetPropertyValue("ALIAS"); return value == null ? null : (String)value; } set { SetPropertyValue("ALIAS", value); } }
        [ComVisible(false)]
		[TableType]
		public string EFATTYPE{ get { object value = GetPropertyValue("EFATTYPE"); return value == null ? null : (String)value; } set { SetPropertyValue("EFATTYPE", value); } }
        [ComVisible(false)]
		[TableType]
		public string IDENTIFIER{ get { object value = GetPropertyValue("IDENTIFIER"); return value == null ? null : (String)value; } set { SetPropertyValue("IDENTIFIER", value); } }
        [ComVisible(false)]
		[TableType]
		public byte? PROFILEID{ get { object value = GetPropertyValue("PROFILEID"); return value == null ? (Byte?)null : (Byte?)value; } set { SetPropertyValue("PROFILEID", value); } }
        /// <summary>
        /// Being nullable, TARIH yields null, not a default date, when nothing is stored under the
        /// column.
        /// </summary>
        [ComVisible(false)]
		[TableType]
		public DateTime? TARIH{ get { object value = GetPropertyValue("TARIH"); return value == null ? (DateTime?)null : (DateTime?)value; } set { SetPropertyValue("TARIH", value); } }
        [ComVisible(false)]
		[TableType]
		public string TITLE{ get { object value = GetPropertyValue("TITLE"); return value == null ? null : (String)value; } set { SetPropertyValue("TITLE", value); } }
        [ComVisible(false)]
		[TableType]
		public string UPDATE_KODU{ get { object value = GetPropertyValue("UPDATE_KODU"); return value == null ? null : (String)value; } set { SetPropertyValue("UPDATE_KODU", value); } }
        [ComVisible(false)]
		[TableType]
		public string AKTIF { get { object value = GetPropertyValue("AKTIF"); return value == null ? null : (String)value; } set { SetPropertyValue("AKTIF", value); } }
        [ComVisible(false)]
		[TableType]
		public string C_YEDEK1 { get { object value = GetPropertyValue("C_YEDEK1"); return value == null ? null : (String)value; } set { SetPropertyValue("C_YEDEK1", value); } }        

		#endregion
	}
}
