/*
 * Holds one line row carrying EIRSMASINC, with unit, stock name and code, quantity, order number,
 * order control, order date and sequence columns. All columns delegate by name string to the
 * inherited GetPropertyValue and SetPropertyValue, and every getter returns a nullable value or a
 * string with no fallback, so unset columns read as null.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.InteropServices;

namespace Dorlevel.EFatura.DataObjects.Entity
{
    [ComVisible(true)]
    public class TBLEIRSKALEM : TBLBASE
    {
        [ComVisible(false)]
        [TableType()]
        public Nullable<int> EIRSMASINC
        {
            get { return ((Nullable<int>)(this.GetPropertyValue("EIRSMASINC"))); }
            set { this.SetPropertyValue("EIRSMASINC", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public System.String OLCUBR
        {
            get { return ((System.String)(this.GetPropertyValue("OLCUBR"))); }
            set { this.SetPropertyValue("OLCUBR", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public System.String STOK_ADI
        {
            get { return ((System.String)(this.GetPropertyValue("STOK_ADI"))); }
            set { this.SetPropertyValue("STOK_ADI", value); }
        }
        /// <summary>
        /// The setter passes the value through SafeSubstring(0, 35) before storing, so reading back
        /// may give something other than what was assigned; the getter applies no such step.
        /// </summary>
        [ComVisible(false)]
        [TableType()]
        public System.String STOK_KODU
        {
            get { return ((System.String)(this.GetPropertyValue("STOK_KODU"))); }
            set { this.SetPropertyValue("STOK_KODU", value.SafeSubstring(0, 35)); }
        }
        [ComVisible(false)]
        [TableType()]
        public Nullable<decimal> STRA_GCMIK
        {
            get { return ((Nullable<decimal>)(this.GetPropertyValue("STRA_GCMIK"))); }
            set { this.SetPropertyValue("STRA_GCMIK", value); }
        }
        /// <summary>
        /// Same SafeSubstring(0, 35) step on set as STOK_KODU; writing the column through
        /// SetPropertyValue directly skips it.
        /// </summary>
        [ComVisible(false)]
        [TableType()]
        public System.String SIPARISNO
        {
            get { return ((System.String)(this.GetPropertyValue("SIPARISNO"))); }
            set { this.SetPropertyValue("SIPARISNO", value.SafeSubstring(0, 35)); }
        }
        [ComVisible(false)]
        [TableType()]
        public Nullable<int> SIPKONT
        {
            get { return ((Nullable<int>)(this.GetPropertyValue("SIPKONT"))); }
            set { this.SetPropertyValue("SIPKONT", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public Nullable<System.DateTime> SIPARIS_TARIH
        {
            get { return ((Nullable<System.DateTime>)(this.GetPropertyValue("SIPARIS_TARIH"))); }
            set { this.SetPropertyValue("SIPARIS_TARIH", value); }
        }
        /// <summary>
        /// No default applies: an unset SIRA reads as null, not 0.
        /// </summary>
        [ComVisible(false)]
        [TableType()]
        public Nullable<int> SIRA
        {
            get { return ((Nullable<int>)(this.GetPropertyValue("SIRA"))); }
            set { this.SetPropertyValue("SIRA", value); }
        }
    }
}
