/*
 * Composes SQL query text for four reports and returns it without running it: one over CAHAREKR,
 * two over SIPATRA order lines with their joined headers, and one over STHAR_EKR. Each method
 * starts from a fixed SELECT whose CASE columns embed text from GetLang as quoted literals. It
 * then appends optional filters for the request's id, start date and end date, and finally an
 * ordering. The filters are joined by plain string concatenation, so the order of the appends is
 * what keeps each WHERE clause well formed. The methods hold no state of their own and call only
 * inherited helpers.
 */
using Dapper;
using Microsoft.Data.SqlClient;
using TalroVia.Helpers;
using TalroVia.Interfaces;
using TalroVia.Models;

namespace TalroVia.Repositories
{
    /// <summary>
    /// Inherits from GenericRepository&lt;Report&gt; and implements IReportsRepository; its own
    /// members only build SQL text and declare no fields.
    /// </summary>
    public class ReportsRepository : GenericRepository<Report>, IReportsRepository
    {
        public ReportsRepository() : base()
        {
        }

        #region Transaction
        /// <summary>
        /// Returns the query for CAHAREKR rows, with HAREKET_TURU codes 'A' to 'L' turned into
        /// localized labels in the TIP column; any other code gives NULL, since the CASE has no
        /// ELSE.
        /// </summary>
        public string GetCustomerTransactionReportTable(ReportDetailRequest request)
        {
            // Records whether any WHERE condition has been appended yet; it decides both whether a
            // later condition needs a leading AND and whether the fallback 1 = 1 is written at the
            // end.
            bool conditionAssigned = false;
            // The text ends in a bare WHERE, so the steps below must always append at least one
            // predicate before ORDER BY for the statement to be complete.
            var Sqlstr =
                   $@"SELECT 
	                SUBE_KODU, 
	                CARI_KOD, 
	                ACIKLAMA, 
	                TARIH, 
	                VADE_TARIHI, 
	                BELGE_NO,
	                CASE 
		                WHEN HAREKET_TURU='A' THEN '{GetLang(487, TemelsetModule.nmCari)}' --Devir
		                WHEN HAREKET_TURU='B' THEN '{GetLang(488, TemelsetModule.nmCari)}' --Fatura
		                WHEN HAREKET_TURU='C' THEN '{GetLang(489, TemelsetModule.nmCari)}' --İade Fatura
		                WHEN HAREKET_TURU='D' THEN '{GetLang(490, TemelsetModule.nmCari)}' --Kasa
		                WHEN HAREKET_TURU='E' THEN '{GetLang(491, TemelsetModule.nmCari)}' --Müşteri Senedi
		                WHEN HAREKET_TURU='F' THEN '{GetLang(492, TemelsetModule.nmCari)}' --Borç Senedi
		                WHEN HAREKET_TURU='G' THEN '{GetLang(493, TemelsetModule.nmCari)}' --Müşteri Çeki
		                WHEN HAREKET_TURU='H' THEN '{GetLang(494, TemelsetModule.nmCari)}' --Borç Çeki
		                WHEN HAREKET_TURU='I' THEN '{GetLang(495, TemelsetModule.nmCari)}' --Protestolu Senet
		                WHEN HAREKET_TURU='J' THEN '{GetLang(496, TemelsetModule.nmCari)}' --Karşılıksız Çek
		                WHEN HAREKET_TURU='K' THEN '{GetLang(497, TemelsetModule.nmCari)}' --Dekont
		                WHEN HAREKET_TURU='L' THEN '{GetLang(498, TemelsetModule.nmCari)}' --Muhtelif
	                END TIP,
	                BORC, 
	                ALACAK, 
	                DOVIZ_TURU, 
	                DOVIZ_TUTAR, 
	                KAPATILMIS_TUTAR,
	                MIKTAR, 
	                PROJE_KODU, 
	                PLASIYER_KODU,
                    INC_KEY_NUMBER
                FROM CAHAREKR {TableNoLock()} 
                WHERE ";
            // The account code is placed inside a quoted literal with each single quote doubled,
            // so for id AB'C the condition reads CARI_KOD = 'AB''C'.
            if (request.id.isAssigned())
            {
                Sqlstr += "CARI_KOD = '" + request.id.Replace("'", "''") + "'";
                conditionAssigned = true;
            }
            if (request.startDate.isAssigned())
            {
                // A date equal to DateTime.MinValue is treated as not given; passing this check
                // also guarantees the nullable has a value, so the cast below cannot throw.
                if (request.startDate.GetValueOrDefault(DateTime.MinValue) > DateTime.MinValue)
                {
                    // Only the first condition written skips the AND separator.
                    if (conditionAssigned)
                    {
                        Sqlstr += " AND ";
                    }
                    Sqlstr += "TARIH >= " + DBToDate((DateTime)request.startDate);
                    conditionAssigned = true;
                }
            }
            if (request.endDate.isAssigned())
            {
                // Same rule as the start date: MinValue is ignored, and the separator depends on
                // whether an id or start date was already written.
                if (request.endDate.GetValueOrDefault(DateTime.MinValue) > DateTime.MinValue)
                {
                    if (conditionAssigned)
                    {
                        Sqlstr += " AND ";
                    }
                    Sqlstr += "TARIH <= " + DBToDate((DateTime)request.endDate);
                    conditionAssigned = true;
                }
            }
            // Worked example: with no id and no dates the flag stays false and the text becomes
            // WHERE 1 = 1 ORDER BY ...; with id X and only an end date it becomes WHERE CARI_KOD =
            // 'X' AND TARIH <= ... ORDER BY .... INC_KEY_NUMBER as the last sort key orders rows
            // of the same account and date.
            Sqlstr += (conditionAssigned ? "" : "1 = 1") + " ORDER BY CARI_KOD ASC, TARIH ASC, INC_KEY_NUMBER ASC";
            return Sqlstr;
        }
        #endregion

        #region PurchaseOrderList
        /// <summary>
        /// Returns the query for SIPATRA lines with STHAR_GCKOD 'G', STHAR_BGTIP 'I' and STHAR_HTUR
        /// 'H'. Each line is joined to its SIPAMAS header, the CASABIT and STSABIT records, the
        /// branch and its STOKPARAM row, and the optional ESNYAPMAS record.
        /// </summary>
        public string GetPurchaseOrderReportTable(ReportDetailRequest request)
        {
            // TESLIM_MIK sums STHAR quantities that point back to this order line through order
            // number, SIRA, stock code and STHAR_ACIKLAMA, with STHAR_GCKOD 'G' and STHAR_HTUR
            // other than 'N'; the sum is passed to DBNullValue together with 0. YAPACIK picks one
            // of three ESNYAPMAS text columns according to STOKPARAM.C_YEDEK8 when
            // STSABIT.YAPILANDIR is 'E', and is NULL otherwise.
            string Sqlstr =
                    $@"SELECT 
				SIPATRA.SUBE_KODU,
				SIPATRA.FISNO,
				CASE 
					WHEN SIPAMAS.TIPI='2' THEN '{GetLang(544, TemelsetModule.nmFatura)}' --Yurt İçi
					WHEN SIPAMAS.TIPI='6' THEN '{GetLang(545, TemelsetModule.nmFatura)}' --Yurt Dışı
				END TIP, 
				CASE 
					WHEN SIPAMAS.EXPORTTYPE='0' THEN ''               --Yurtiçi
					WHEN SIPAMAS.EXPORTTYPE='1' THEN '{GetLang(1884, TemelsetModule.nmFatura)}'         --FOB
					WHEN SIPAMAS.EXPORTTYPE='2' THEN '{GetLang(1885, TemelsetModule.nmFatura)}'         --CIF
					WHEN SIPAMAS.EXPORTTYPE='3' THEN '{GetLang(1886, TemelsetModule.nmFatura)}'         --CF
					WHEN SIPAMAS.EXPORTTYPE='4' THEN '{GetLang(1887, TemelsetModule.nmFatura)}'         --FOT
					WHEN SIPAMAS.EXPORTTYPE='5' THEN '{GetLang(1888, TemelsetModule.nmFatura)}'         --İhr.Kayıt
					WHEN SIPAMAS.EXPORTTYPE='6' THEN '{GetLang(2028, TemelsetModule.nmFatura)}'         --DAF
					WHEN SIPAMAS.EXPORTTYPE='7' THEN '{GetLang(2029, TemelsetModule.nmFatura)}'         --EXW
					WHEN SIPAMAS.EXPORTTYPE='8' THEN '{GetLang(2333, TemelsetModule.nmFatura)}'         --İhr.KurFarkı
					WHEN SIPAMAS.EXPORTTYPE='9' THEN '{GetLang(3582, TemelsetModule.nmFatura)}'         --CIP
					WHEN SIPAMAS.EXPORTTYPE='10' THEN '{GetLang(3583, TemelsetModule.nmFatura)}'        --CPT
					WHEN SIPAMAS.EXPORTTYPE='11' THEN '{GetLang(2379, TemelsetModule.nmFatura)}'        --DAT
					WHEN SIPAMAS.EXPORTTYPE='12' THEN '{GetLang(3584, TemelsetModule.nmFatura)}'        --DAP
					WHEN SIPAMAS.EXPORTTYPE='13' THEN '{GetLang(3585, TemelsetModule.nmFatura)}'        --DDP
					WHEN SIPAMAS.EXPORTTYPE='14' THEN '{GetLang(3586, TemelsetModule.nmFatura)}'        --DES
					WHEN SIPAMAS.EXPORTTYPE='15' THEN '{GetLang(3587, TemelsetModule.nmFatura)}'        --DEQ
					WHEN SIPAMAS.EXPORTTYPE='16' THEN '{GetLang(3588, TemelsetModule.nmFatura)}'        --DDU
					WHEN SIPAMAS.EXPORTTYPE='17' THEN '{GetLang(3589, TemelsetModule.nmFatura)}'        --FCA
					WHEN SIPAMAS.EXPORTTYPE='18' THEN '{GetLang(3590, TemelsetModule.nmFatura)}'        --FAS
					WHEN SIPAMAS.EXPORTTYPE='19' THEN '{GetLang(3649, TemelsetModule.nmFatura)}'        --CFR
					WHEN SIPAMAS.EXPORTTYPE='20' THEN '{GetLang(5275, TemelsetModule.nmFatura)}'        --DPU
				END ITHALAT_TIP, 
				SIPAMAS.CARI_KODU, 
				CASABIT.CARI_ISIM,
				SIPATRA.STHAR_TARIH, 
				SIPATRA.D_YEDEK10 ISTTAR, 
				SIPATRA.STHAR_TESTAR, 
				SIPATRA.VADE_TARIHI, 
				SIPAMAS.GENELTOPLAM, 
				SIPAMAS.KDV, 
				SIPAMAS.DOVIZTIP, 
				SIPAMAS.DOVIZTUT D_GENELTOPLAM, 
				SIPATRA.STOK_KODU, 
				STSABIT.STOK_ADI, 
				SIPATRA.YAPKOD, 
				CASE 
					WHEN STSABIT.YAPILANDIR = 'E' THEN    
						CASE 
							WHEN STOKPARAM.C_YEDEK8 = 'K' THEN ESNYAPMAS.GEN_ACIKLAMA  
							WHEN STOKPARAM.C_YEDEK8 = 'A' THEN ESNYAPMAS.GEN_ACIKLAMA2  
							WHEN STOKPARAM.C_YEDEK8 = 'Y' THEN ESNYAPMAS.YAPACIK  
						END   
					ELSE    
						NULL    
					END YAPACIK,
			SIPATRA.DEPO_KODU, 
			SIPATRA.STHAR_GCMIK, 
			SIPATRA.STHAR_NF, 
			SIPATRA.STHAR_DOVTIP, 
			SIPATRA.STHAR_DOVFIAT, 
			SIPATRA.STHAR_KDV, 
			(
				SELECT {DBNullValue("SUM(STHAR.STHAR_GCMIK)", 0)} TESLIM_MIK FROM STHAR 
				WHERE STHAR.STHAR_SIPNUM = SIPATRA.FISNO AND STHAR.STRA_SIPKONT = SIPATRA.SIRA AND STHAR.STOK_KODU = SIPATRA.STOK_KODU 
				AND STHAR.STHAR_ACIKLAMA = SIPATRA.STHAR_ACIKLAMA AND STHAR.STHAR_GCKOD = 'G' AND STHAR.STHAR_HTUR <> 'N'
			) TESLIM_MIK, 
			{DBNullValue("SIPAMAS.CARI_KOD2", "SIPATRA.STHAR_ACIKLAMA")} TESLIM_CARI, 
			SIPATRA.PROJE_KODU SATIR_PROJE_KODU, 
			SIPATRA.PLASIYER_KODU SATIR_PLASIYER_KODU, 
			SIPATRA.S_YEDEK1 SATIR_REFERANS_KODU
			FROM SIPATRA
			LEFT OUTER JOIN SIPAMAS ON (SIPAMAS.FATIRS_NO=SIPATRA.FISNO AND SIPAMAS.FTIRSIP = SIPATRA.STHAR_FTIRSIP )
			INNER JOIN CASABIT ON CASABIT.CARI_KOD=SIPAMAS.CARI_KODU
			INNER JOIN STSABIT ON STSABIT.STOK_KODU=SIPATRA.STOK_KODU
			INNER JOIN TBLSUBELER SUBE ON SUBE.SUBE_KODU=SIPATRA.SUBE_KODU
			INNER JOIN STOKPARAM ON STOKPARAM.ISLETME_KODU=SUBE.ISLETME_KODU
			LEFT OUTER JOIN ESNYAPMAS ON (ESNYAPMAS.YAPKOD = SIPATRA.YAPKOD)
			WHERE STHAR_GCKOD = 'G'
				AND STHAR_BGTIP = 'I'";
            // The base WHERE already holds fixed conditions, so every optional filter here starts
            // with AND and no flag is needed. The id is compared with SIPATRA.STHAR_ACIKLAMA, with
            // single quotes doubled.
            if (request.id.isAssigned())
            {
                Sqlstr += " AND SIPATRA.STHAR_ACIKLAMA = '" + request.id.Replace("'", "''") + "'";
            }
            if (request.startDate.isAssigned())
            {
                // Dates equal to DateTime.MinValue add no filter; both bounds are inclusive on
                // STHAR_TARIH.
                if (request.startDate.GetValueOrDefault(DateTime.MinValue) > DateTime.MinValue)
                {
                    Sqlstr += " AND STHAR_TARIH >= " + DBToDate((DateTime)request.startDate);
                }
            }
            if (request.endDate.isAssigned())
            {
                if (request.endDate.GetValueOrDefault(DateTime.MinValue) > DateTime.MinValue)
                {
                    Sqlstr += " AND STHAR_TARIH <= " + DBToDate((DateTime)request.endDate);
                }
            }
            // The closing condition and ORDER BY come last so that they follow every optional
            // filter.
            Sqlstr +=
@"AND STHAR_HTUR = 'H'
			ORDER BY TARIH,FISNO,STOK_KODU";
            return Sqlstr;
        }
        #endregion

        #region SalesOrderList
        /// <summary>
        /// Same query shape as the purchase order report, except that the outer filter and the
        /// TESLIM_MIK subquery use STHAR_GCKOD 'C' instead of 'G', and the EXPORTTYPE label column
        /// is named IHRACAT_TIP.
        /// </summary>
        public string GetSalesOrderReportTable(ReportDetailRequest request)
        {
            string Sqlstr =
                    $@"SELECT 
				SIPATRA.SUBE_KODU, SIPATRA.FISNO,
				CASE 
					WHEN SIPAMAS.TIPI='2' THEN '{GetLang(544, TemelsetModule.nmFatura)}' --Yurt İçi
					WHEN SIPAMAS.TIPI='6' THEN '{GetLang(545, TemelsetModule.nmFatura)}' --Yurt Dışı
				END TIP, 
				CASE 
					WHEN SIPAMAS.EXPORTTYPE='0' THEN ''               --Yurtiçi
					WHEN SIPAMAS.EXPORTTYPE='1' THEN '{GetLang(1884, TemelsetModule.nmFatura)}'         --FOB
					WHEN SIPAMAS.EXPORTTYPE='2' THEN '{GetLang(1885, TemelsetModule.nmFatura)}'         --CIF
					WHEN SIPAMAS.EXPORTTYPE='3' THEN '{GetLang(1886, TemelsetModule.nmFatura)}'         --CF
					WHEN SIPAMAS.EXPORTTYPE='4' THEN '{GetLang(1887, TemelsetModule.nmFatura)}'         --FOT
					WHEN SIPAMAS.EXPORTTYPE='5' THEN '{GetLang(1888, TemelsetModule.nmFatura)}'         --İhr.Kayıt
					WHEN SIPAMAS.EXPORTTYPE='6' THEN '{GetLang(2028, TemelsetModule.nmFatura)}'         --DAF
					WHEN SIPAMAS.EXPORTTYPE='7' THEN '{GetLang(2029, TemelsetModule.nmFatura)}'         --EXW
					WHEN SIPAMAS.EXPORTTYPE='8' THEN '{GetLang(2333, TemelsetModule.nmFatura)}'         --İhr.KurFarkı
					WHEN SIPAMAS.EXPORTTYPE='9' THEN '{GetLang(3582, TemelsetModule.nmFatura)}'         --CIP
					WHEN SIPAMAS.EXPORTTYPE='10' THEN '{GetLang(3583, TemelsetModule.nmFatura)}'        --CPT
					WHEN SIPAMAS.EXPORTTYPE='11' THEN '{GetLang(2379, TemelsetModule.nmFatura)}'        --DAT
					WHEN SIPAMAS.EXPORTTYPE='12' THEN '{GetLang(3584, TemelsetModule.nmFatura)}'        --DAP
					WHEN SIPAMAS.EXPORTTYPE='13' THEN '{GetLang(3585, TemelsetModule.nmFatura)}'        --DDP
					WHEN SIPAMAS.EXPORTTYPE='14' THEN '{GetLang(3586, TemelsetModule.nmFatura)}'        --DES
					WHEN SIPAMAS.EXPORTTYPE='15' THEN '{GetLang(3587, TemelsetModule.nmFatura)}'        --DEQ
					WHEN SIPAMAS.EXPORTTYPE='16' THEN '{GetLang(3588, TemelsetModule.nmFatura)}'        --DDU
					WHEN SIPAMAS.EXPORTTYPE='17' THEN '{GetLang(3589, TemelsetModule.nmFatura)}'        --FCA
					WHEN SIPAMAS.EXPORTTYPE='18' THEN '{GetLang(3590, TemelsetModule.nmFatura)}'        --FAS
					WHEN SIPAMAS.EXPORTTYPE='19' THEN '{GetLang(3649, TemelsetModule.nmFatura)}'        --CFR
					WHEN SIPAMAS.EXPORTTYPE='20' THEN '{GetLang(5275, TemelsetModule.nmFatura)}'        --DPU
				END IHRACAT_TIP, 
				SIPAMAS.CARI_KODU, 
				CASABIT.CARI_ISIM,
				SIPATRA.STHAR_TARIH, 
				SIPATRA.D_YEDEK10 ISTTAR, 
				SIPATRA.STHAR_TESTAR, 
				SIPATRA.VADE_TARIHI, 
				SIPAMAS.GENELTOPLAM, 
				SIPAMAS.KDV, 
				SIPAMAS.DOVIZTIP, 
				SIPAMAS.DOVIZTUT D_GENELTOPLAM, 
				SIPATRA.STOK_KODU, 
				STSABIT.STOK_ADI, 
				SIPATRA.YAPKOD, 
				CASE 
					WHEN STSABIT.YAPILANDIR = 'E' THEN    
						CASE WHEN STOKPARAM.C_YEDEK8 = 'K' THEN ESNYAPMAS.GEN_ACIKLAMA  
						WHEN STOKPARAM.C_YEDEK8 = 'A' THEN ESNYAPMAS.GEN_ACIKLAMA2  
						WHEN STOKPARAM.C_YEDEK8 = 'Y' THEN ESNYAPMAS.YAPACIK  
					END   
				ELSE    
					NULL    
				END YAPACIK,
				SIPATRA.DEPO_KODU, 
				SIPATRA.STHAR_GCMIK, 
				SIPATRA.STHAR_NF,
				SIPATRA.STHAR_DOVTIP, 
				SIPATRA.STHAR_DOVFIAT, 
				SIPATRA.STHAR_KDV, 
				(
					SELECT {DBNullValue("SUM(STHAR.STHAR_GCMIK)", 0)} TESLIM_MIK FROM STHAR 
					WHERE STHAR.STHAR_SIPNUM = SIPATRA.FISNO AND STHAR.STRA_SIPKONT = SIPATRA.SIRA AND STHAR.STOK_KODU = SIPATRA.STOK_KODU 
					AND STHAR.STHAR_ACIKLAMA = SIPATRA.STHAR_ACIKLAMA AND STHAR.STHAR_GCKOD = 'C' AND STHAR.STHAR_HTUR <> 'N'
				) TESLIM_MIK, 
				{DBNullValue("SIPAMAS.CARI_KOD2", "SIPATRA.STHAR_ACIKLAMA")} TESLIM_CARI, 
				SIPATRA.PROJE_KODU SATIR_PROJE_KODU, 
				SIPATRA.PLASIYER_KODU SATIR_PLASIYER_KODU, 
				SIPATRA.S_YEDEK1 SATIR_REFERANS_KODU
			FROM SIPATRA
			LEFT OUTER JOIN SIPAMAS ON (SIPAMAS.FATIRS_NO=SIPATRA.FISNO AND SIPAMAS.FTIRSIP = SIPATRA.STHAR_FTIRSIP )
			INNER JOIN CASABIT ON CASABIT.CARI_KOD=SIPAMAS.CARI_KODU
			INNER JOIN STSABIT ON STSABIT.STOK_KODU=SIPATRA.STOK_KODU
			INNER JOIN TBLSUBELER SUBE ON SUBE.SUBE_KODU=SIPATRA.SUBE_KODU
			INNER JOIN STOKPARAM ON STOKPARAM.ISLETME_KODU=SUBE.ISLETME_KODU
			LEFT OUTER JOIN ESNYAPMAS ON (ESNYAPMAS.YAPKOD = SIPATRA.YAPKOD)
			WHERE STHAR_GCKOD = 'C'
				AND STHAR_BGTIP = 'I'";
            // The id is matched against SIPATRA.STHAR_ACIKLAMA as in the purchase order report,
            // with single quotes doubled.
            if (request.id.isAssigned())
            {
                Sqlstr += " AND SIPATRA.STHAR_ACIKLAMA = '" + request.id.Replace("'", "''") + "'";
            }
            if (request.startDate.isAssigned())
            {
                // Only dates later than DateTime.MinValue become inclusive STHAR_TARIH bounds.
                if (request.startDate.GetValueOrDefault(DateTime.MinValue) > DateTime.MinValue)
                {
                    Sqlstr += " AND STHAR_TARIH >= " + DBToDate((DateTime)request.startDate);
                }
            }
            if (request.endDate.isAssigned())
            {
                if (request.endDate.GetValueOrDefault(DateTime.MinValue) > DateTime.MinValue)
                {
                    Sqlstr += " AND STHAR_TARIH <= " + DBToDate((DateTime)request.endDate);
                }
            }
            // Appended after the optional filters, as in the purchase order report.
            Sqlstr +=
@"AND STHAR_HTUR = 'H'
			ORDER BY TARIH,FISNO,STOK_KODU";
            return Sqlstr;
        }
        #endregion

        #region StockTransactions
        /// <summary>
        /// Returns the query for STHAR_EKR rows and labels STHAR_HTUR codes 'A' to 'M'. STHAR_GCMIK
        /// goes into GIRIS_MIKTAR when STHAR_GCKOD is 'G' and into CIKIS_MIKTAR when it is 'C',
        /// with 0 in the other column.
        /// </summary>
        public string GetStockTransactionReportTable(ReportDetailRequest request)
        {
            // The text ends with an opening parenthesis after WHERE, which the final append
            // closes; everything between must form one boolean expression.
            string Sqlstr =
                    $@"SELECT 
				SUBE_KODU, 
				STOK_KODU, 
				YAPKOD, 
				CLC_YAPACIK YAP_ACIKLAMA, 
				STHAR_TARIH TARIH, 
				FISNO, 
				CASE 
					WHEN STHAR_HTUR='A' THEN '{GetLang(721, TemelsetModule.nmStok)}' --Devir	
					WHEN STHAR_HTUR='B' THEN '{GetLang(722, TemelsetModule.nmStok)}' --Depo Transferi	
					WHEN STHAR_HTUR='C' THEN '{GetLang(723, TemelsetModule.nmStok)}' --Üretim	
					WHEN STHAR_HTUR='D' THEN '{GetLang(724, TemelsetModule.nmStok)}' --Muhtelif	
					WHEN STHAR_HTUR='E' THEN '{GetLang(725, TemelsetModule.nmStok)}' --Maliyet	
					WHEN STHAR_HTUR='F' THEN '{GetLang(726, TemelsetModule.nmStok)}' --Konsinye	
					WHEN STHAR_HTUR='G' THEN '{GetLang(727, TemelsetModule.nmStok)}' --Müstahsil	
					WHEN STHAR_HTUR='H' THEN '{GetLang(728, TemelsetModule.nmStok)}' --İrsaliye	
					WHEN STHAR_HTUR='I' THEN '{GetLang(729, TemelsetModule.nmStok)}' --Kapalı Fatura	
					WHEN STHAR_HTUR='J' THEN '{GetLang(730, TemelsetModule.nmStok)}' --Açık Fatura	
					WHEN STHAR_HTUR='K' THEN '{GetLang(731, TemelsetModule.nmStok)}' --Muht.Müş.Fatura
					WHEN STHAR_HTUR='L' THEN '{GetLang(732, TemelsetModule.nmStok)}' --İade	
					WHEN STHAR_HTUR='M' THEN '{GetLang(913, TemelsetModule.nmStok)}' --Zayi İade	
				END TIP,
				STHAR_NF FIYAT, 
				(CASE WHEN STHAR_GCKOD='G' THEN STHAR_GCMIK ELSE 0 END) GIRIS_MIKTAR, 
				(CASE WHEN STHAR_GCKOD='C' THEN STHAR_GCMIK ELSE 0 END) CIKIS_MIKTAR, 
				DEPO_KODU, 
				CLC_ACIKLAMA, 
				STHAR_DOVTIP, 
				STHAR_DOVFIAT, 
				PROJE_KODU, 
				PLASIYER_KODU
			FROM STHAR_EKR {TableNoLock()} 
			WHERE 
			(";
            // The id condition ends in AND because the fixed conditions appended next always
            // follow it; for id S1 the clause starts (STOK_KODU = 'S1' AND STHAR_HTUR <> 'N' ....
            if (request.id.isAssigned())
            {
                Sqlstr += "STOK_KODU = '" + request.id.Replace("'", "''") + "' AND";
            }
            // These conditions are always present, so the parenthesis is never empty. They drop
            // STHAR_HTUR 'N', drop rows of type 'H' with STHAR_FTIRSIP 'F' or 'E' and zero
            // quantity, and keep only SUBE_KODU 0.
            Sqlstr += @" STHAR_HTUR <> 'N' AND NOT ((STHAR_HTUR='H') AND STHAR_FTIRSIP IN ('F','E') AND STHAR_GCMIK=0) AND (SUBE_KODU = 0) ";
            if (request.startDate.isAssigned())
            {
                // A DateTime.MinValue date adds no bound; otherwise the date is appended as an
                // inclusive limit inside the parenthesis.
                if (request.startDate.GetValueOrDefault(DateTime.MinValue) > DateTime.MinValue)
                {
                    Sqlstr += " AND STHAR_TARIH >= " + DBToDate((DateTime)request.startDate);
                }
            }
            if (request.endDate.isAssigned())
            {
                if (request.endDate.GetValueOrDefault(DateTime.MinValue) > DateTime.MinValue)
                {
                    Sqlstr += " AND STHAR_TARIH <= " + DBToDate((DateTime)request.endDate);
                }
            }
            // Closes the parenthesis opened in the base text and orders by branch, stock code,
            // date and then INCKEYNO, which separates rows sharing the same date.
            Sqlstr +=
            @" )
            ORDER BY SUBE_KODU ASC, STOK_KODU ASC, STHAR_TARIH ASC, INCKEYNO ASC";
            return Sqlstr;
        }
        #endregion
    }
}
