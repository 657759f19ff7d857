/*
 * Holds one row with text columns, a byte-array BILGI beside a separate int BILGIBOYUT, date,
 * byte-typed, integer and code columns. Each column goes through the inherited GetPropertyValue
 * and SetPropertyValue by name string. Unlike the other TBLBASE entity classes here, this class
 * itself is not COM-visible, and it is marked Serializable.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.InteropServices;

namespace Dorlevel.EFatura.DataObjects.Entity
{
    [ComVisible(false)]
    [Serializable()]
    public class TBLEVRAK : TBLBASE
    {
        [ComVisible(false)]
        [TableType()]
        public System.String ACIKLAMA
        {
            get { return ((System.String)(this.GetPropertyValue("ACIKLAMA"))); }
            set { this.SetPropertyValue("ACIKLAMA", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public Byte[] BILGI
        {
            get { return ((Byte[])(this.GetPropertyValue("BILGI"))); }
            set { this.SetPropertyValue("BILGI", value); }
        }
        /// <summary>
        /// Nothing in this class links BILGIBOYUT to BILGI.Length; setting BILGI leaves BILGIBOYUT
        /// unchanged, so callers must keep the two consistent. Unset reads as 0.
        /// </summary>
        [ComVisible(false)]
        [TableType()]
        public int BILGIBOYUT
        {
            get { return ((int)(this.GetPropertyValue("BILGIBOYUT") ?? 0)); }
            set { this.SetPropertyValue("BILGIBOYUT", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public System.String DOSYAADI
        {
            get { return ((System.String)(this.GetPropertyValue("DOSYAADI"))); }
            set { this.SetPropertyValue("DOSYAADI", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public Nullable<System.DateTime> DUZELTTAR
        {
            get { return ((Nullable<System.DateTime>)(this.GetPropertyValue("DUZELTTAR"))); }
            set { this.SetPropertyValue("DUZELTTAR", value); }
        }
        /// <summary>
        /// Unlike TABLOTIPI, this byte column is nullable with no default, so an unset value reads
        /// as null.
        /// </summary>
        [ComVisible(false)]
        [TableType()]
        public Nullable<System.Byte> EVRAKTIPI
        {
            get { return ((Nullable<System.Byte>)(this.GetPropertyValue("EVRAKTIPI"))); }
            set { this.SetPropertyValue("EVRAKTIPI", value); }
        }
        /// <summary>
        /// A null from the store reads as 0, so an unset KAYITNO looks the same as an explicit 0.
        /// </summary>
        [ComVisible(false)]
        [TableType()]
        public int KAYITNO
        {
            get { return ((int)(this.GetPropertyValue("KAYITNO") ?? 0)); }
            set { this.SetPropertyValue("KAYITNO", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public Nullable<System.DateTime> KAYITTAR
        {
            get { return ((Nullable<System.DateTime>)(this.GetPropertyValue("KAYITTAR"))); }
            set { this.SetPropertyValue("KAYITTAR", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public System.String KOD
        {
            get { return ((System.String)(this.GetPropertyValue("KOD"))); }
            set { this.SetPropertyValue("KOD", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public Nullable<int> KULID
        {
            get { return ((Nullable<int>)(this.GetPropertyValue("KULID"))); }
            set { this.SetPropertyValue("KULID", value); }
        }
        /// <summary>
        /// The fallback is cast to Byte so that it boxes as a byte; a plain 0 would box as int, and
        /// the unboxing cast to Byte would throw. An unset TABLOTIPI therefore reads as 0.
        /// </summary>
        [ComVisible(false)]
        [TableType()]
        public System.Byte TABLOTIPI
        {
            get { return ((System.Byte)(this.GetPropertyValue("TABLOTIPI") ?? (System.Byte)0)); }
            set { this.SetPropertyValue("TABLOTIPI", value); }
        }
    }
}
