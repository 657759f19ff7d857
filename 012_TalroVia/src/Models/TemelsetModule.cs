/*
 * Module numbers mixing explicit and implicit values, where an unassigned member takes the
 * previous member's value plus one. So nmStok = 4 makes nmCari 5, and nmMrp is 30 despite
 * following nmDorlevel = 255 because it is set explicitly. Moving an unassigned member changes its
 * number.
 */
namespace TalroVia.Models
{
    public enum TemelsetModule
    {
        nmKullanici,
        nmFatura,
        nmStok = 4,
        nmCari,
        nmKasa,
        nmMSen,
        nmBSen,
        nmMCek,
        nmBCek,
        nmDekont,
        nmMuhasebe,
        nmEntegre,
        nmRapor,
        nmUretim = 16,
        nmPOS,
        nmDoviz,
        nmMustahsilF = 21,
        nmYardimci,
        nmDevir = 24,
        nmLog = 27,
        nmMaliyetM,
        nmAMenu = 100,
        nmDizayn = 29,
        nmDorlevel = 255,
        nmMrp = 30,
        nmKantar,
        nmFine,
        nmDinDepo,
        nmUAK,
        nmKKont,
        nmBanka = 37,
        nmDagitim = 36,
        nmWorkFlow = 38,
        nmExtend,
        nmTeklif,
        nmNNR,
        nmCRM,
        nmMakBkm,
        nmNPM = 45,
        nmEDorlevel = 44,
        nmNec = 46,
        nmDisTic = 48,
        nmKargo,
        nmBildirim
    }
}
