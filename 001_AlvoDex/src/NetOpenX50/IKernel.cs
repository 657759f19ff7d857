/*
 * Declares the COM kernel interface and three enums under the NetOpenX50 namespace, embedded as
 * type-equivalent interop types matched by GUID and type identifier. yeniSirketWithToken builds a
 * Sirket from the database type, database name and credentials, an SSO user with a password or
 * token, Sube_Kodu and an encryption flag. yeniKasa, yeniDekomas and YeniHizliTahsilatAna each
 * take that Sirket, so it must be created first.
 */
using System;
using System.Runtime.InteropServices;

namespace NetOpenX50
{
    /// <summary>
    /// Passed as vtTipi to yeniSirketWithToken; the values are fixed numbers that must match the
    /// COM library, with vtMSSQL at 0.
    /// </summary>
    [Guid("FAFD95A7-4246-4D15-B94B-28CB22D89895"), TypeIdentifier("184b0a14-1416-44d7-978c-decc4fc09693", "NetOpenX50.TVTTipi")]
    public enum TVTTipi
    {
        vtMSSQL = 0,
        vtReserved = 1,
        vtOracle = 2,
        vtAS400 = 3
    }
    [Guid("420D212E-858F-49A3-8A70-142492E71B4D"), TypeIdentifier("184b0a14-1416-44d7-978c-decc4fc09693", "NetOpenX50.TKasaIslem")]
    public enum TKasaIslem
    {
        tkCariOdeme = 0,
        tkFaturaKayit = 1,
        tkMuhtelif = 2,
        tkKasaTransfer = 3,
        tkKasaIptal = 4,
        tkBankaHareket = 5
    }
    [Guid("B928FD35-F7FC-4540-B566-6E68C59D5000"), TypeIdentifier("184b0a14-1416-44d7-978c-decc4fc09693", "NetOpenX50.TDekontTip")]
    public enum TDekontTip
    {
        dekCari = 0,
        dekStok = 1,
        dekMuhasebe = 2,
        dekBanka = 3
    }
    /// <summary>
    /// The DispIds are sparse and must equal the library's dispatch ids; changing any of them
    /// breaks late-bound calls.
    /// </summary>
    [ComImport, Guid("F81334BC-DF24-4E73-886B-1486A3BF4D72"), TypeIdentifier]
    public interface IKernel
    {
        [DispId(201)]
        void FreeDorlevelLibrary();

        [DispId(204)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Kasa yeniKasa([In, MarshalAs(UnmanagedType.Interface)] Sirket Sirket);

        [DispId(225)]
        string Version
        {
            [DispId(225)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        [DispId(269)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Dekomas yeniDekomas([In, MarshalAs(UnmanagedType.Interface)] Sirket Sirket);

        [DispId(271)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Sirket yeniSirketWithToken([In] TVTTipi vtTipi, [In, MarshalAs(UnmanagedType.BStr)] string vtAdi, [In, MarshalAs(UnmanagedType.BStr)] string vtKulAdi, [In, MarshalAs(UnmanagedType.BStr)] string vtKulSifre, [In, MarshalAs(UnmanagedType.BStr)] string SsoKulAdi, [In, MarshalAs(UnmanagedType.BStr)] string SsoKulSifre, [In, MarshalAs(UnmanagedType.BStr)] string SsoToken, [In] int Sube_Kodu, [In] bool PasswordEncrypted);

        [DispId(272)]
        [return: MarshalAs(UnmanagedType.Interface)]
        HizliTahsilatAna YeniHizliTahsilatAna([In, MarshalAs(UnmanagedType.Interface)] Sirket Sirket);

        /// <summary>
        /// The only member with a setter; both accessors share dispatch id 280.
        /// </summary>
        [DispId(280)]
        string HashCode
        {
            [DispId(280)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(280)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
    }
}
