/*
 * Holds one tax row that carries EFATMASINC and INVOICELINEID along with tax name, percent,
 * amounts and exemption data. No property has a backing field: each getter and setter passes a
 * column-name string to the inherited GetPropertyValue and SetPropertyValue, so that string, not
 * the C# property name, is the key. Getters unbox the stored object, so it must be boxed as the
 * exact declared type or the cast throws InvalidCastException. The two int columns and the
 * exemption code read as 0 when the store returns null.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.InteropServices;

namespace Dorlevel.EFatura.DataObjects.Entity
{
    [ComVisible(true)]
    public class TBLEFATKALEMTAX : TBLBASE
    {
        /// <summary>
        /// Nullable decimal and string columns have no default: a null in the store reads back as
        /// null.
        /// </summary>
        [ComVisible(false)]
        [TableType()]
        public Nullable<decimal> BASEUNITMEASURE
        {
            get { return ((Nullable<decimal>)(this.GetPropertyValue("BASEUNITMEASURE"))); }
            set { this.SetPropertyValue("BASEUNITMEASURE", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public Nullable<decimal> CALCULATIONSEQUENCENUMERIC
        {
            get { return ((Nullable<decimal>)(this.GetPropertyValue("CALCULATIONSEQUENCENUMERIC"))); }
            set { this.SetPropertyValue("CALCULATIONSEQUENCENUMERIC", value); }
        }
        /// <summary>
        /// A null from the store reads as 0 here, so a caller cannot tell an unset EFATMASINC from
        /// an explicit 0.
        /// </summary>
        [ComVisible(false)]
        [TableType()]
        public int EFATMASINC
        {
            get { return ((int)(this.GetPropertyValue("EFATMASINC") ?? 0)); }
            set { this.SetPropertyValue("EFATMASINC", value); }
        }
        /// <summary>
        /// Same null-to-0 rule as EFATMASINC; the boxed 0 is an int, which matches the unboxing
        /// cast.
        /// </summary>
        [ComVisible(false)]
        [TableType()]
        public int INVOICELINEID
        {
            get { return ((int)(this.GetPropertyValue("INVOICELINEID") ?? 0)); }
            set { this.SetPropertyValue("INVOICELINEID", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public System.String NAME
        {
            get { return ((System.String)(this.GetPropertyValue("NAME"))); }
            set { this.SetPropertyValue("NAME", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public Nullable<decimal> PERUNITAMOUNT
        {
            get { return ((Nullable<decimal>)(this.GetPropertyValue("PERUNITAMOUNT"))); }
            set { this.SetPropertyValue("PERUNITAMOUNT", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public Nullable<decimal> TAXABLEAMOUNT
        {
            get { return ((Nullable<decimal>)(this.GetPropertyValue("TAXABLEAMOUNT"))); }
            set { this.SetPropertyValue("TAXABLEAMOUNT", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public Nullable<decimal> TAXAMOUNT
        {
            get { return ((Nullable<decimal>)(this.GetPropertyValue("TAXAMOUNT"))); }
            set { this.SetPropertyValue("TAXAMOUNT", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public System.String TAXEXEMPTIONREASON
        {
            get { return ((System.String)(this.GetPropertyValue("TAXEXEMPTIONREASON"))); }
            set { this.SetPropertyValue("TAXEXEMPTIONREASON", value); }
        }
        /// <summary>
        /// Although this property is declared nullable, its getter never returns null: the ?? 0
        /// runs before the cast, so assigning null and reading back yields 0.
        /// </summary>
        [ComVisible(false)]
        [TableType()]
        public Nullable<int> TAXEXEMPTIONREASONCODE
        {
            get { return ((Nullable<int>)(this.GetPropertyValue("TAXEXEMPTIONREASONCODE") ?? 0)); }
            set { this.SetPropertyValue("TAXEXEMPTIONREASONCODE", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public Nullable<decimal> TAXPERCENT
        {
            get { return ((Nullable<decimal>)(this.GetPropertyValue("TAXPERCENT"))); }
            set { this.SetPropertyValue("TAXPERCENT", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public System.String TAXTYPECODE
        {
            get { return ((System.String)(this.GetPropertyValue("TAXTYPECODE"))); }
            set { this.SetPropertyValue("TAXTYPECODE", value); }
        }
        /// <summary>
        /// Kept apart from TAXAMOUNT; nothing in this class derives one value from the other.
        /// </summary>
        [ComVisible(false)]
        [TableType()]
        public Nullable<decimal> TRANSACTIONCURRENCYTAXAMOUNT
        {
            get { return ((Nullable<decimal>)(this.GetPropertyValue("TRANSACTIONCURRENCYTAXAMOUNT"))); }
            set { this.SetPropertyValue("TRANSACTIONCURRENCYTAXAMOUNT", value); }
        }
    }
}
