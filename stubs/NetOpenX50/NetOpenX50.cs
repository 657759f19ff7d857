// Stand-in for NetOpenX50, the Dorlevel ERP's COM library through which a plug-in posts cash
// movements, quick collections and vouchers (dekont) into a company. Plain managed classes with the
// members AlvoDex calls; the posted records are kept in PostedRecords so they can be read back. It
// does not open the company database and does not rebuild the ERP's own licensing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NetOpenX50
{
    public enum TVTTipi
    {
        vtMSSQL = 0,
        vtReserved = 1,
        vtOracle = 2,
        vtAS400 = 3
    }

    public enum TKasaIslem
    {
        tkCariOdeme = 0,
        tkFaturaKayit = 1,
        tkMuhtelif = 2,
        tkKasaTransfer = 3,
        tkKasaIptal = 4,
        tkBankaHareket = 5
    }

    public enum TDekontTip
    {
        dekCari = 0,
        dekStok = 1,
        dekMuhasebe = 2,
        dekBanka = 3
    }

    /// <summary>
    /// What the companies' sessions have posted, in posting order.
    /// </summary>
    public static class PostedRecords
    {
        public static readonly List<Kasa> KasaHareketleri = new List<Kasa>();
        public static readonly List<HizliTahsilatAna> HizliTahsilatlar = new List<HizliTahsilatAna>();
        public static readonly List<Dekomas> Dekontlar = new List<Dekomas>();
        internal static readonly Dictionary<string, int> SeriNumaralari = new Dictionary<string, int>();
    }

    public class Kernel
    {
        public string Version => "9.04.50";
        public string HashCode { get; set; }

        public Sirket yeniSirketWithToken(TVTTipi vtTipi, string vtAdi, string vtKulAdi, string vtKulSifre, string SsoKulAdi, string SsoKulSifre, string SsoToken, int Sube_Kodu, bool PasswordEncrypted)
        {
            if (string.IsNullOrEmpty(vtAdi))
                throw new ArgumentException("Şirket (veritabanı) adı boş.");
            return new Sirket { VtAdi = vtAdi, KullaniciAdi = SsoKulAdi, SubeKodu = Sube_Kodu };
        }

        public Kasa yeniKasa(Sirket Sirket) => new Kasa { Sirket = Sirket };
        public Dekomas yeniDekomas(Sirket Sirket) => new Dekomas { Sirket = Sirket };
        public HizliTahsilatAna YeniHizliTahsilatAna(Sirket Sirket) => new HizliTahsilatAna { Sirket = Sirket };
        public void FreeDorlevelLibrary() { }
    }

    public class Sirket
    {
        public string VtAdi { get; set; }
        public string KullaniciAdi { get; set; }
        public int SubeKodu { get; set; }
    }

    public class Kasa
    {
        public Sirket Sirket { get; set; }
        public int Sira { get; private set; }
        public TKasaIslem IslemTipi { get; private set; }
        public string Fisno { get; set; }
        public string Kod { get; set; }
        public DateTime Tarih { get; set; }
        public string KsMas_Kod { get; set; }
        public string Rapor_Kodu2 { get; set; }
        public string Aciklama { get; set; }
        public string BankaAciklama { get; set; }
        public string CariHareketAciklama { get; set; }
        public string BankaYevmiyeAciklama { get; set; }
        public string Plasiyer_Kodu { get; set; }
        public string ReferansKodu { get; set; }
        public double Tutar { get; set; }
        public int DovizTipi { get; set; }
        public double DovizTut { get; set; }
        public string Proje_Kodu { get; set; }
        public string IO { get; set; }
        public string Tip { get; set; }
        public string OnayTipi { get; set; }
        public string Cari_Muh { get; set; }
        public int Yedek9 { get; set; }

        /// <summary>
        /// Records the movement with the next sequence number; a movement without customer or cash
        /// register, or without an amount, is refused.
        /// </summary>
        public bool Islem(TKasaIslem islem)
        {
            if (string.IsNullOrEmpty(Kod) || string.IsNullOrEmpty(KsMas_Kod) || Tutar <= 0)
                throw new InvalidOperationException("Kasa hareketinde cari kodu, kasa kodu ve tutar zorunludur.");
            lock (PostedRecords.KasaHareketleri)
            {
                IslemTipi = islem;
                Sira = PostedRecords.KasaHareketleri.Count + 1;
                PostedRecords.KasaHareketleri.Add(this);
            }
            return true;
        }
    }

    public class HizliTahsilatAna
    {
        public Sirket Sirket { get; set; }
        public DateTime IslemTarihi { get; set; }
        public string KasaKod { get; set; }
        public string BelgeNo { get; set; }
        public string CariKod { get; set; }
        public List<HizliTahsilat> Tahsilatlar { get; } = new List<HizliTahsilat>();

        public HizliTahsilat tahsilatYeni()
        {
            var tahsilat = new HizliTahsilat();
            Tahsilatlar.Add(tahsilat);
            return tahsilat;
        }

        /// <summary>
        /// Saves the collection; it needs a customer, a cash register and at least one line.
        /// </summary>
        public void kayitYeni()
        {
            if (string.IsNullOrEmpty(CariKod) || string.IsNullOrEmpty(KasaKod) || Tahsilatlar.Count == 0)
                throw new InvalidOperationException("Hızlı tahsilatta cari kodu, kasa kodu ve en az bir tahsilat zorunludur.");
            lock (PostedRecords.HizliTahsilatlar)
                PostedRecords.HizliTahsilatlar.Add(this);
        }
    }

    public class HizliTahsilat
    {
        public string SozKodu { get; set; }
        public string Proje_Kodu { get; set; }
        public double Tutar { get; set; }
        public string PLA_KODU { get; set; }
        public string Referans_Kodu { get; set; }
        public string KartNo { get; set; }
        public int TaksitSay { get; set; }
    }

    public class Dekomas
    {
        public Sirket Sirket { get; set; }
        public string Seri_No { get; set; }
        public bool OtoVadeGunu { get; set; }
        public int Dekont_No { get; private set; }
        public List<Dekont> Kalemler { get; } = new List<Dekont>();
        private int ayrilanNumara;

        /// <summary>
        /// Reserves the series' next voucher number.
        /// </summary>
        public int YeniNumaraAl(string seri)
        {
            lock (PostedRecords.SeriNumaralari)
            {
                PostedRecords.SeriNumaralari.TryGetValue(seri ?? "", out var son);
                PostedRecords.SeriNumaralari[seri ?? ""] = ayrilanNumara = son + 1;
            }
            return ayrilanNumara;
        }

        public Dekont KalemEkle(TDekontTip tip)
        {
            var kalem = new Dekont { Tip = tip };
            Kalemler.Add(kalem);
            return kalem;
        }

        /// <summary>
        /// Completes the voucher under its reserved number. Credit ("A") and debit ("B") lines
        /// must balance to the cent.
        /// </summary>
        public void Tamamla()
        {
            var alacak = Kalemler.Where(k => k.B_A == "A").Sum(k => k.Tutar);
            var borc = Kalemler.Where(k => k.B_A == "B").Sum(k => k.Tutar);
            if (Kalemler.Count == 0 || Math.Abs(alacak - borc) >= 0.01)
                throw new InvalidOperationException($"Dekont dengesiz: borç {borc}, alacak {alacak}.");
            Dekont_No = ayrilanNumara;
            lock (PostedRecords.Dekontlar)
                PostedRecords.Dekontlar.Add(this);
        }
    }

    public class Dekont
    {
        public TDekontTip Tip { get; set; }
        public string Seri_No { get; set; }
        public int Dekont_No { get; set; }
        public double Tutar { get; set; }
        public string DovTL { get; set; }
        public double DOVTUT { get; set; }
        public int DOVTIP { get; set; }
        public string B_A { get; set; }
        public string Kod { get; set; }
        public string C_M { get; set; }
        public string OnayTipi { get; set; }
        public string Proje_Kodu { get; set; }
        public string Referans { get; set; }
        public DateTime ValorTrh { get; set; }
        public DateTime Tarih { get; set; }
        public int ValorGun { get; set; }
        public string Kdv_Dahil { get; set; }
        public string Yedek1 { get; set; }
        public string Fisno { get; set; }
        public int DEPO_KODU { get; set; }
        public string Belge_Tipi { get; set; }
        public string Odeme_Turu { get; set; }
        public string Aciklama1 { get; set; }
        public string Plasiyer { get; set; }
    }
}
