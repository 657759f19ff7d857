/*
 * Holds one row naming a company in SIRKET and a short ISLETME_KODU, along with integrator user,
 * password, version and branch, seal library and password settings, certificate, key and slot
 * handles, a test flag, and spare columns of each type in the C_, D_, F_, I_ and S_ YEDEK pairs.
 * Column properties delegate to the inherited GetPropertyValue and SetPropertyValue by name
 * string. Label is computed from two of those columns on every read, while OzelDonemAyYil and
 * SirketYili are ordinary auto-properties outside that store with no TableType attribute. The
 * class is Serializable, and the class is COM-visible while every one of its members is not.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.InteropServices;

namespace Dorlevel.EFatura.DataObjects.Entity
{
    [ComVisible(true)]
    [Serializable()]
    public class TBLEIMZAREG : TBLBASE
    {
        [ComVisible(false)]
        [TableType()]
        public System.String C_YEDEK1
        {
            get { return ((System.String)(this.GetPropertyValue("C_YEDEK1"))); }
            set { this.SetPropertyValue("C_YEDEK1", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public System.String C_YEDEK2
        {
            get { return ((System.String)(this.GetPropertyValue("C_YEDEK2"))); }
            set { this.SetPropertyValue("C_YEDEK2", value); }
        }
        /// <summary>
        /// Handle columns are nullable ints with no default, so an unset handle reads as null
        /// rather than 0.
        /// </summary>
        [ComVisible(false)]
        [TableType()]
        public Nullable<int> CERTIFICATE_HANDLE
        {
            get { return ((Nullable<int>)(this.GetPropertyValue("CERTIFICATE_HANDLE"))); }
            set { this.SetPropertyValue("CERTIFICATE_HANDLE", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public System.String COMPUTERNAME
        {
            get { return ((System.String)(this.GetPropertyValue("COMPUTERNAME"))); }
            set { this.SetPropertyValue("COMPUTERNAME", value); }
        }
        /// <summary>
        /// Date spares have no default either; an unset value reads as null.
        /// </summary>
        [ComVisible(false)]
        [TableType()]
        public Nullable<System.DateTime> D_YEDEK1
        {
            get { return ((Nullable<System.DateTime>)(this.GetPropertyValue("D_YEDEK1"))); }
            set { this.SetPropertyValue("D_YEDEK1", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public Nullable<System.DateTime> D_YEDEK2
        {
            get { return ((Nullable<System.DateTime>)(this.GetPropertyValue("D_YEDEK2"))); }
            set { this.SetPropertyValue("D_YEDEK2", value); }
        }
        /// <summary>
        /// Decimal spares return null when unset, unlike the Boolean columns further down, which
        /// fall back to false.
        /// </summary>
        [ComVisible(false)]
        [TableType()]
        public Nullable<decimal> F_YEDEK1
        {
            get { return ((Nullable<decimal>)(this.GetPropertyValue("F_YEDEK1"))); }
            set { this.SetPropertyValue("F_YEDEK1", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public Nullable<decimal> F_YEDEK2
        {
            get { return ((Nullable<decimal>)(this.GetPropertyValue("F_YEDEK2"))); }
            set { this.SetPropertyValue("F_YEDEK2", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public Nullable<int> I_YEDEK1
        {
            get { return ((Nullable<int>)(this.GetPropertyValue("I_YEDEK1"))); }
            set { this.SetPropertyValue("I_YEDEK1", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public Nullable<int> I_YEDEK2
        {
            get { return ((Nullable<int>)(this.GetPropertyValue("I_YEDEK2"))); }
            set { this.SetPropertyValue("I_YEDEK2", value); }
        }
        /// <summary>
        /// Read as a nullable short; a value stored as a boxed int rather than a boxed short would
        /// make this cast throw.
        /// </summary>
        [ComVisible(false)]
        [TableType()]
        public Nullable<short> INTEGRATOR_BRANCH
        {
            get { return ((Nullable<short>)(this.GetPropertyValue("INTEGRATOR_BRANCH"))); }
            set { this.SetPropertyValue("INTEGRATOR_BRANCH", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public System.String INTEGRATOR_OLDDATA
        {
            get { return ((System.String)(this.GetPropertyValue("INTEGRATOR_OLDDATA"))); }
            set { this.SetPropertyValue("INTEGRATOR_OLDDATA", value); }
        }
        /// <summary>
        /// Stored and returned as given; this class applies no transformation to the text.
        /// </summary>
        [ComVisible(false)]
        [TableType()]
        public System.String INTEGRATOR_PASSWORD
        {
            get { return ((System.String)(this.GetPropertyValue("INTEGRATOR_PASSWORD"))); }
            set { this.SetPropertyValue("INTEGRATOR_PASSWORD", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public System.String INTEGRATOR_USER
        {
            get { return ((System.String)(this.GetPropertyValue("INTEGRATOR_USER"))); }
            set { this.SetPropertyValue("INTEGRATOR_USER", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public System.String INTEGRATOR_VERSION
        {
            get { return ((System.String)(this.GetPropertyValue("INTEGRATOR_VERSION"))); }
            set { this.SetPropertyValue("INTEGRATOR_VERSION", value); }
        }
        /// <summary>
        /// The fallback is cast to Int16 because a plain 0 would box as int, and unboxing an int to
        /// Int16 throws InvalidCastException; with the cast, an unset ISLETME_KODU reads as 0.
        /// </summary>
        [ComVisible(false)]
        [TableType()]
        public Int16 ISLETME_KODU
        {
            get { return ((Int16)(this.GetPropertyValue("ISLETME_KODU") ?? (Int16)0)); }
            set { this.SetPropertyValue("ISLETME_KODU", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public Nullable<int> PRIVATEKEY_HANDLE
        {
            get { return ((Nullable<int>)(this.GetPropertyValue("PRIVATEKEY_HANDLE"))); }
            set { this.SetPropertyValue("PRIVATEKEY_HANDLE", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public Nullable<int> PUBLICKEY_HANDLE
        {
            get { return ((Nullable<int>)(this.GetPropertyValue("PUBLICKEY_HANDLE"))); }
            set { this.SetPropertyValue("PUBLICKEY_HANDLE", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public System.String S_YEDEK1
        {
            get { return ((System.String)(this.GetPropertyValue("S_YEDEK1"))); }
            set { this.SetPropertyValue("S_YEDEK1", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public System.String S_YEDEK2
        {
            get { return ((System.String)(this.GetPropertyValue("S_YEDEK2"))); }
            set { this.SetPropertyValue("S_YEDEK2", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public System.String SEAL_LIBRARY
        {
            get { return ((System.String)(this.GetPropertyValue("SEAL_LIBRARY"))); }
            set { this.SetPropertyValue("SEAL_LIBRARY", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public System.String SEAL_PASSWORD
        {
            get { return ((System.String)(this.GetPropertyValue("SEAL_PASSWORD"))); }
            set { this.SetPropertyValue("SEAL_PASSWORD", value); }
        }
        /// <summary>
        /// Unset reads as false, so a missing SEAL_USAGE behaves the same as an explicit false.
        /// </summary>
        [ComVisible(false)]
        [TableType()]
        public Boolean SEAL_USAGE
        {
            get { return ((Boolean)(this.GetPropertyValue("SEAL_USAGE") ?? false)); }
            set { this.SetPropertyValue("SEAL_USAGE", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public System.String SIRKET
        {
            get { return ((System.String)(this.GetPropertyValue("SIRKET"))); }
            set { this.SetPropertyValue("SIRKET", value); }
        }
        [ComVisible(false)]
        [TableType()]
        public Nullable<int> SLOTID
        {
            get { return ((Nullable<int>)(this.GetPropertyValue("SLOTID"))); }
            set { this.SetPropertyValue("SLOTID", value); }
        }
        /// <summary>
        /// Same false default as SEAL_USAGE; here too, a value stored as anything but a boxed bool
        /// would make the cast throw.
        /// </summary>
        [ComVisible(false)]
        [TableType()]
        public Boolean TEST
        {
            get { return ((Boolean)(this.GetPropertyValue("TEST") ?? false)); }
            set { this.SetPropertyValue("TEST", value); }
        }
        /// <summary>
        /// Recomputed on every read and has no setter. With SIRKET "ABC" and ISLETME_KODU 3 it
        /// yields "ABC_3"; a null SIRKET interpolates as empty, giving "_3", and an unset
        /// ISLETME_KODU contributes 0, as in "ABC_0".
        /// </summary>
        [ComVisible(false)]
        public string Label
        {
            get
            {
                return $"{SIRKET}_{ISLETME_KODU}";
            }
        }

        /// <summary>
        /// Kept in a compiler backing field rather than passed to SetPropertyValue, and unlike the
        /// column properties it has no TableType attribute.
        /// </summary>
        [ComVisible(false)]
        public String OzelDonemAyYil { get; set; }
        /// <summary>
        /// Also an auto-property outside the column store; on a new instance it starts at 0.
        /// </summary>
        [ComVisible(false)]
        public int SirketYili { get; set; }

    }
}
