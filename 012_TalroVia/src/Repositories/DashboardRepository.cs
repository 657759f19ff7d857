/*
 * Builds SQL text for dashboard widgets and returns it without running it. Each public method
 * picks a scope (sales or purchases, collections or payments) and hands it to a private builder.
 * The builder writes the fixed part of the query, then a date filter for the chosen period, then
 * the grouping and ordering. Top-five builders return NAME, VALUE, TITLE and DESCRIPTION columns.
 * The order and collection builders return KEY_ and VALUE_ rows, one for each listed category.
 * Dialect-specific pieces such as row limits, casts, null defaults, date literals and lock hints
 * come from helper calls, so one text serves each supported database.
 */
using Dapper;
using TalroVia.Helpers;
using TalroVia.Interfaces;
using TalroVia.Models;
using System;

#nullable disable

namespace TalroVia.Repositories
{
    /// <summary>
    /// Holds no state of its own: every method reads today's date and its arguments, so the same
    /// call on another day yields different SQL.
    /// </summary>
    public class DashboardRepository : GenericRepository<dynamic>, IDashboardRepository
    {
        public DashboardRepository() : base()
        {

        }

        #region YükseltMaliyetVeDüşenMaliyet

        /// <summary>
        /// Lists the five stock codes with the largest movement total for one STHAR_GCKOD value in
        /// the period. The amount is the sum, per line, of STHAR_NF times STHAR_GCMIK, or STHAR_NF
        /// alone when the quantity is zero. For example, lines (NF 10, qty 3) and (NF 5, qty 0)
        /// give 30 + 5 = 35. Amount and quantity sums default to 0 through DBNullValue before the
        /// cast to decimal(28,2).
        /// </summary>
        private string GetHighestSalesPurchasePriceTable(DashboardPeriod pPrediod, string pGCKOD, string pAmountLabel, string pQuantityLabel)
        {
            // The row limit of 5 is requested at three positions (select list, after ORDER BY,
            // outer WHERE). Which one the helper fills decides where the cap lands for the current
            // dialect. The outer WHERE 1=1 gives that fragment an existing condition to follow.
            // Environment.NewLine inside the quoted literals puts line breaks into DESCRIPTION.
            string result = $@"
                SELECT * FROM (
                    SELECT 
                        {DBTopRows(5, TopRowPos.trpSelect)} 
                        AA.STOK_KODU NAME,
                        AA.NETALISSATISTUTARI VALUE,
                        '{GetLang(2327, TemelsetModule.nmYardimci)}' TITLE,
                        CONCAT('{GetLang(657, TemelsetModule.nmCari)}', ': ', AA.STOK_ADI, '{Environment.NewLine}', '{pAmountLabel}', 	': ', {DBCASTVARCHAR("AA.NETALISSATISTUTARI", 40)}, ' ', AA.CURRENCY_SIGN, '{Environment.NewLine}', '{pQuantityLabel}' , ': ', {DBCASTVARCHAR("AA.ALISSATISMIKTARI", 40)}, ' ', AA.OLCU_BR) DESCRIPTION
                    FROM
                    (
                        SELECT
                            A.STOK_KODU,
                            B.STOK_ADI,
                            {DBCASTDECIMAL(DBNullValue("SUM( CASE WHEN (STHAR_GCMIK <> 0) THEN STHAR_NF*STHAR_GCMIK ELSE STHAR_NF END )", 0), 28, 2)} NETALISSATISTUTARI,
                            {DBCASTDECIMAL(DBNullValue("SUM( A.STHAR_GCMIK )", 0), 28, 2)} ALISSATISMIKTARI,
                            C.DOVIZ_SYMBOL CURRENCY_SIGN,
                            CASE WHEN B.OLCU_BR1 IS NOT NULL THEN B.OLCU_BR1 ELSE '{GetLang(610, TemelsetModule.nmBSen)}' END OLCU_BR
                        FROM STHAR A {TableNoLock()}
                            INNER JOIN STSABIT B {TableNoLock()} ON  (A.STOK_KODU = B.STOK_KODU)
                            LEFT OUTER JOIN {DBTableName("DORLEVEL", "TBLDOVIZSYMBOL")} C ON (C.NETSISSIRA = 0)	
                        WHERE ((STHAR_HTUR IN ('I','J','K')) OR ( (STHAR_HTUR = 'E') AND (STHAR_GCMIK = 0) ) )
                        AND (STHAR_GCKOD = '{pGCKOD}')";
            // Daily matches today's date exactly. Every other period keeps rows from the start
            // date returned by GetStartDateOfDashboardPeriod up to today, both ends inclusive. The
            // same two-branch filter is repeated in each builder below, and each copy must stay in
            // step with the others.
            switch (pPrediod)
            {
                case DashboardPeriod.Daily:
                    result += " AND STHAR_TARIH = " + DBToDate(DateTime.Today, false);
                    break;
                default:
                    result += " AND STHAR_TARIH <= " + DBToDate(DateTime.Today, false) + " AND STHAR_TARIH >= " + DBToDate(DateTime.Today.GetStartDateOfDashboardPeriod(pPrediod), false);
                    break;
            }
            // The GROUP BY lists every non-aggregated column in the inner select, including the
            // currency symbol and unit. Adding a column above means adding it here too.
            result += $@" GROUP BY A.STOK_KODU, B.STOK_ADI, C.DOVIZ_SYMBOL, B.OLCU_BR1
                    ) AA
                    ORDER BY NETALISSATISTUTARI DESC {DBTopRows(5, TopRowPos.trpOrder)}
                ) A WHERE 1=1 {DBTopRows(5, TopRowPos.trpWhere)}
                ";

            return result;
        }

        /// <summary>
        /// Passes "C" as the STHAR_GCKOD value, along with the amount and quantity labels shown in
        /// DESCRIPTION.
        /// </summary>
        public string GetHighestSalesPriceTable(DashboardPeriod pPrediod)
        {
            return GetHighestSalesPurchasePriceTable(pPrediod, "C", GetLang(1319, TemelsetModule.nmMaliyetM), GetLang(1752, TemelsetModule.nmMaliyetM));
        }

        /// <summary>
        /// Same query as the sales variant, but with "G" as the STHAR_GCKOD value and different
        /// label texts.
        /// </summary>
        public string GetHighestPurchasePriceTable(DashboardPeriod pPrediod)
        {
            return GetHighestSalesPurchasePriceTable(pPrediod, "G", GetLang(6499, TemelsetModule.nmRapor), GetLang(6500, TemelsetModule.nmRapor));
        }

        #endregion

        #region Total Sales and Total Purchases 

        /// <summary>
        /// Ranks accounts by net invoice total in the period and keeps the five largest positive
        /// totals. The inner query groups by FTIRSIP and TIPI so the sign CASE can read them beside
        /// the sums. The sign is +1 or -1 depending on the flag. With the flag true, FTIRSIP '1'
        /// with TIPI outside 4 and 5 counts positive, and FTIRSIP '2' with TIPI 4 or 5 counts
        /// negative. Any other combination leaves CASE null, so that group's NETTUTAR is null and
        /// SUM skips it.
        /// </summary>
        private string GetCustomersMostSalesSuppliersMostPurchasesTable(DashboardPeriod pPrediod, string pAmountLabel, bool pCustomersMostSales)
        {
            // Worked example with the flag true: one group with FTIRSIP '1', TIPI '1', gross 1000
            // and discounts 100 gives (1000 - 100) * 1 = 900. A second group with FTIRSIP '2',
            // TIPI '4' and net 200 gives -200. The outer GROUP BY per account then sums these to
            // VALUE 700. TOPLAMISK sums the five discount columns and is shown as text in
            // DESCRIPTION.
            string result = $@"
                SELECT * FROM (
                    SELECT 
                        {DBTopRows(5, TopRowPos.trpSelect)} * 
                    FROM
                    (
                        SELECT
                            AA.CARI_KODU NAME,
                            {DBCASTDECIMAL("SUM(AA.NETTUTAR)", 28, 2)} VALUE,
                            '{GetLang(2327, TemelsetModule.nmYardimci)}' TITLE,
                            CONCAT('{GetLang(307, TemelsetModule.nmCari)}', ': ', AA.CARI_ISIM, '{Environment.NewLine}', '{pAmountLabel}'	, ': ', {DBCASTVARCHAR(DBCASTDECIMAL("SUM(AA.NETTUTAR)", 28, 2), 40)}, ' ', AA.CURRENCY_SIGN, '{Environment.NewLine}', '{GetLang(2307, TemelsetModule.nmStok)}', ': ', {DBCASTVARCHAR("SUM(AA.TOPLAMISK)", 40)}, ' ', AA.CURRENCY_SIGN) DESCRIPTION
                        FROM
                        (
                            SELECT
                                FATUIRS.CARI_KODU,
                                {DBCASTDECIMAL("SUM(FATUIRS.SAT_ISKT + FATUIRS.MFAZ_ISKT + FATUIRS.GEN_ISK1T + FATUIRS.GEN_ISK2T + FATUIRS.GEN_ISK3T)", 28, 2)} TOPLAMISK,
                                (
                                    (
                                        CASE
                                            WHEN(FATUIRS.FTIRSIP = '1' AND FATUIRS.TIPI {Iff(pCustomersMostSales, "NOT", "")} IN('4', '5')) THEN {Iff(pCustomersMostSales, "1", "-1")}
                                            WHEN(FATUIRS.FTIRSIP = '2' AND FATUIRS.TIPI {Iff(pCustomersMostSales, "", "NOT")} IN('4', '5')) THEN {Iff(pCustomersMostSales, "-1", "1")}
                                        END
                                    ) *
                                    (
                                        SUM(FATUIRS.BRUTTUTAR) - SUM(FATUIRS.SAT_ISKT + FATUIRS.MFAZ_ISKT + FATUIRS.GEN_ISK1T + FATUIRS.GEN_ISK2T + FATUIRS.GEN_ISK3T)
                                    )
                                ) NETTUTAR,
		                        CASABIT.CARI_ISIM,
		                        C.DOVIZ_SYMBOL CURRENCY_SIGN
                            FROM FATUIRS {TableNoLock()}
                                LEFT OUTER JOIN CASABIT {TableNoLock()} ON(FATUIRS.CARI_KODU = CASABIT.CARI_KOD)
                                LEFT OUTER JOIN {DBTableName("DORLEVEL", "TBLDOVIZSYMBOL")} C ON(C.NETSISSIRA = 0)
                            WHERE(FATUIRS.FTIRSIP IN('1', '2'))
                                AND(FATUIRS.SUBE_KODU = 0)";
            // Same period filter as above, applied to FATUIRS.TARIH. Only rows with SUBE_KODU 0
            // and FTIRSIP '1' or '2' reach it.
            switch (pPrediod)
            {
                case DashboardPeriod.Daily:
                    result += " AND FATUIRS.TARIH = " + DBToDate(DateTime.Today, false);
                    break;
                default:
                    result += " AND FATUIRS.TARIH <= " + DBToDate(DateTime.Today, false) + " AND FATUIRS.TARIH >= " + DBToDate(DateTime.Today.GetStartDateOfDashboardPeriod(pPrediod), false);
                    break;
            }
            // The filter on BB.VALUE treats a null total as 0, so accounts whose groups were all
            // skipped by the sign CASE are dropped, as are net totals of zero or less.
            result += $@" GROUP BY FATUIRS.CARI_KODU,FATUIRS.FTIRSIP,FATUIRS.TIPI,CASABIT.CARI_ISIM,C.DOVIZ_SYMBOL
	                    ) AA
                        GROUP BY AA.CARI_KODU,AA.CARI_ISIM,AA.CURRENCY_SIGN
                    ) BB
                    WHERE {DBNullValue("BB.VALUE", 0)} > 0
                    ORDER BY BB.VALUE DESC {DBTopRows(5, TopRowPos.trpOrder)}
                ) A WHERE 1=1 {DBTopRows(5, TopRowPos.trpWhere)}
                ";

            return result;
        }

        /// <summary>
        /// Returns pValue1 when the flag is true, else pValue2. It swaps NOT, the sign and the
        /// empty string into the SQL text, so one template serves both directions.
        /// </summary>
        private string Iff(bool pCustomersMostSales, string pValue1, string pValue2)
        {
            if (pCustomersMostSales) return pValue1;

            return pValue2;
        }

        /// <summary>
        /// Uses the flag true and the amount label also used for the sales price widget.
        /// </summary>
        public string GetCustomersMostSalesTable(DashboardPeriod pPrediod)
        {
            return GetCustomersMostSalesSuppliersMostPurchasesTable(pPrediod, GetLang(1319, TemelsetModule.nmMaliyetM), true);
        }

        /// <summary>
        /// Uses the flag false, which flips both the TIPI membership tests and the signs in the
        /// NETTUTAR CASE.
        /// </summary>
        public string GetSuppliersMostPurchasesTable(DashboardPeriod pPrediod)
        {
            return GetCustomersMostSalesSuppliersMostPurchasesTable(pPrediod, GetLang(6499, TemelsetModule.nmRapor), false);
        }

        #endregion
        #region Cash And Bank Statement

        /// <summary>
        /// Sums KASA movements per KASAMAS code in the period. IO 'G' adds to GELIR and IO 'C' adds
        /// to GIDER. BAKIYE adds 'G' amounts and subtracts every other IO value. For example, G 500
        /// and C 200 give GELIR 500, GIDER 200, BAKIYE 300. Only positive balances are kept, and
        /// the five largest are returned.
        /// </summary>
        public string GetGeneralConditionCaseTable(DashboardPeriod pPrediod)
        {
            // GELIR is turned into text with a plain CAST to VARCHAR(40), while GIDER and BAKIYE
            // go through DBCASTVARCHAR.
            string result = $@"
                SELECT * FROM (
                    SELECT 
                        {DBTopRows(5, TopRowPos.trpSelect)} * 
                    FROM
                    (
	                    SELECT
		                    AA.KSMAS_KOD NAME, 
		                    AA.BAKIYE VALUE,
		                    '{GetLang(2327, TemelsetModule.nmYardimci)}' TITLE,
		                    CONCAT('{GetLang(2145, TemelsetModule.nmBanka)}', ': ', AA.KSMAS_NAME, '{Environment.NewLine}', '{GetLang(326, TemelsetModule.nmKasa)}', ': ',CAST(AA.GELIR AS VARCHAR(40)), ' ', AA.CURRENCY_SIGN ,'{Environment.NewLine}', '{GetLang(327, TemelsetModule.nmKasa)}', ': ', {DBCASTVARCHAR("AA.GIDER", 40)}, ' ', AA.CURRENCY_SIGN ,'{Environment.NewLine}', '{GetLang(152, TemelsetModule.nmBanka)}', ': ', {DBCASTVARCHAR("AA.BAKIYE", 40)}, ' ', AA.CURRENCY_SIGN ) DESCRIPTION
	                    FROM 
	                    (
		                    SELECT
			                    A.KSMAS_KOD, 
			                    A.KSMAS_NAME, 
			                    {DBCASTDECIMAL("SUM(CASE WHEN IO = 'G' THEN TUTAR ELSE 0 END)", 28, 2)} GELIR,
			                    {DBCASTDECIMAL("SUM(CASE WHEN IO = 'C' THEN TUTAR ELSE 0 END)", 28, 2)} GIDER,
			                    {DBCASTDECIMAL("SUM(CASE WHEN IO = 'G' THEN TUTAR ELSE (-1 * TUTAR) END)", 28, 2)} BAKIYE,
			                    C.DOVIZ_SYMBOL CURRENCY_SIGN
		                    FROM KASAMAS A {TableNoLock()}
		                    INNER JOIN KASA B {TableNoLock()} ON (A.KSMAS_KOD = B.KSMAS_KOD)
                            LEFT OUTER JOIN {DBTableName("DORLEVEL", "TBLDOVIZSYMBOL")} C ON(C.NETSISSIRA = 0)
		                    WHERE (1=1)";
            // Filters on the movement date B.TARIH, so the balance covers only movements inside
            // the period, not everything before it.
            switch (pPrediod)
            {
                case DashboardPeriod.Daily:
                    result += " AND B.TARIH = " + DBToDate(DateTime.Today, false);
                    break;
                default:
                    result += " AND B.TARIH <= " + DBToDate(DateTime.Today, false) + " AND B.TARIH >= " + DBToDate(DateTime.Today.GetStartDateOfDashboardPeriod(pPrediod), false);
                    break;
            }
            result += $@" GROUP BY A.KSMAS_KOD, A.KSMAS_NAME, C.DOVIZ_SYMBOL
	                    ) AA
	                    WHERE {DBNullValue("AA.BAKIYE", 0)} > 0 
                    ) BB
                    ORDER BY BB.VALUE DESC {DBTopRows(5, TopRowPos.trpOrder)}
                ) A WHERE 1=1 {DBTopRows(5, TopRowPos.trpWhere)}
                ";

            return result;
        }

        /// <summary>
        /// Computes a balance per bank account code from BNKHESTRA rows in the period. BA 'B'
        /// amounts add and every other BA value subtracts. For example, B 1000 and A 400 give 600.
        /// Bank name, branch, account description and IBAN are folded into DESCRIPTION. Only
        /// positive balances are kept, and the top five are returned.
        /// </summary>
        public string GetGeneralConditionBankTable(DashboardPeriod pPrediod)
        {
            string result = $@"
                SELECT * FROM (
                    SELECT 
                        {DBTopRows(5, TopRowPos.trpSelect)} * 
                    FROM
                    (
	                    SELECT
		                    AA.NETHESKODU NAME, 
		                    AA.BAKIYE VALUE,
		                    '{GetLang(2327, TemelsetModule.nmYardimci)}' TITLE,
		                    CONCAT('{GetLang(120, TemelsetModule.nmBanka)}', ': ', AA.HESAPISMI, '{Environment.NewLine}', '{GetLang(5670, TemelsetModule.nmDorlevel)}', ': ', AA.BANKADI, '{Environment.NewLine}', '{GetLang(2030, TemelsetModule.nmBanka)}', ': ', AA.SUBEADI, '{Environment.NewLine}', 'IBAN', ': ', AA.IBANNO, '{Environment.NewLine}', '{GetLang(152, TemelsetModule.nmBanka)}', ': ', {DBCASTVARCHAR("AA.BAKIYE", 40)}, ' ', AA.CURRENCY_SIGN ) DESCRIPTION
	                    FROM 
	                    (
		                    SELECT
			                    A.NETHESKODU,
			                    A.TCMBBANKAADI BANKADI,
			                    A.TCMBSUBEADI SUBEADI,
			                    A.ACIKLAMA HESAPISMI,
			                    A.IBANNO,
                                {DBCASTDECIMAL("SUM(CASE WHEN BA='B' THEN TUTAR ELSE (-1 * TUTAR) END)", 28, 2)} BAKIYE,
			                    C.DOVIZ_SYMBOL CURRENCY_SIGN
		                    FROM BNKHESSABITOTR A {TableNoLock()}
		                    INNER JOIN BNKHESTRA B {TableNoLock()} ON (A.NETHESKODU = B.NETHESKODU)
                            LEFT OUTER JOIN {DBTableName("DORLEVEL", "TBLDOVIZSYMBOL")} C ON(C.NETSISSIRA = 0)
		                    WHERE (1=1)";
            switch (pPrediod)
            {
                case DashboardPeriod.Daily:
                    result += " AND B.TARIH = " + DBToDate(DateTime.Today, false);
                    break;
                default:
                    result += " AND B.TARIH <= " + DBToDate(DateTime.Today, false) + " AND B.TARIH >= " + DBToDate(DateTime.Today.GetStartDateOfDashboardPeriod(pPrediod), false);
                    break;
            }
            // IBANNO and the name columns appear in GROUP BY because they are selected without
            // aggregation. Two accounts sharing a code but differing in these columns would yield
            // separate rows.
            result += $@" GROUP BY A.NETHESKODU, A.ACIKLAMA, A.TCMBBANKAADI, A.TCMBSUBEADI, C.DOVIZ_SYMBOL, A.IBANNO
	                    ) AA
	                    WHERE {DBNullValue("AA.BAKIYE", 0)} > 0 
                    ) BB
                    ORDER BY BB.VALUE DESC {DBTopRows(5, TopRowPos.trpOrder)}
                ) A WHERE 1=1 {DBTopRows(5, TopRowPos.trpWhere)}
                ";

            return result;
        }

        #endregion
        #region Total Sales Orders and Total Purchase Orders

        /// <summary>
        /// Returns one row for each of the fixed TIPI values '2' and '6', even when no orders
        /// match. A TIPI with no SIPAMAS rows finds nothing in the LEFT OUTER JOIN, so VALUE_
        /// becomes "0 " plus the label. Otherwise VALUE_ shows the count, the label and the summed
        /// GENELTOPLAM with the currency symbol in parentheses.
        /// </summary>
        private string GetTotalSalesAndPurchaseOrdersTable(DashboardPeriod pPrediod, string pFTIRSIP)
        {
            // Count and total are cast to text inside VALUELIST so CONCAT can join them directly.
            string result = $@"SELECT 
	                KEYLIST.KEY_, 
	                CASE
		                WHEN VALUELIST.TIPI IS NOT NULL THEN CONCAT(VALUELIST.CT, ' ', '{GetLang(5086, TemelsetModule.nmDorlevel)}', ' (', VALUELIST.GENELTOPLAM, ' ',  VALUELIST.DOVIZ_SYMBOL, ')')		
		                WHEN VALUELIST.TIPI IS NULL THEN CONCAT('0 ', '{GetLang(5086, TemelsetModule.nmDorlevel)}')
	                END VALUE_ 
                FROM
                (
	                SELECT '2' TIPI, '{GetLang(544, TemelsetModule.nmFatura)}' KEY_		--YURT ICI 
	                UNION ALL
	                SELECT '6' TIPI, '{GetLang(545, TemelsetModule.nmFatura)}' KEY_		--YURT DISI
                ) KEYLIST
                LEFT OUTER JOIN
                (
	                SELECT 
		                A.TIPI,
		                C.DOVIZ_SYMBOL,
		                {DBCASTVARCHAR(DBCASTDECIMAL("SUM(A.GENELTOPLAM)", 28, 2), 30)} GENELTOPLAM,
		                {DBCASTVARCHAR("COUNT(*)", 10)} CT
	                FROM SIPAMAS A {TableNoLock()}
	                LEFT OUTER JOIN {DBTableName("DORLEVEL", "TBLDOVIZSYMBOL")} C ON (C.NETSISSIRA = 0)
	                WHERE FTIRSIP= '{pFTIRSIP}' 
	                AND (A.TIPI = '2' OR A.TIPI = '6')";

            // Period filter on the order date A.TARIH, added after the FTIRSIP and TIPI
            // conditions.
            switch (pPrediod)
            {
                case DashboardPeriod.Daily:
                    result += " AND A.TARIH = " + DBToDate(DateTime.Today, false);
                    break;
                default:
                    result += " AND A.TARIH <= " + DBToDate(DateTime.Today, false) + " AND A.TARIH >= " + DBToDate(DateTime.Today.GetStartDateOfDashboardPeriod(pPrediod), false);
                    break;
            }
            // VALUELIST is grouped by TIPI and currency symbol, then joined back to KEYLIST on
            // TIPI.
            result += $@" GROUP BY A.TIPI, C.DOVIZ_SYMBOL
                ) VALUELIST ON (KEYLIST.TIPI = VALUELIST.TIPI)";
            return result;
        }

        /// <summary>
        /// Passes "6" as the FTIRSIP value.
        /// </summary>
        public string GetTotalSalesOrdersTable(DashboardPeriod pPrediod)
        {
            return GetTotalSalesAndPurchaseOrdersTable(pPrediod, "6");
        }

        /// <summary>
        /// Passes "7" as the FTIRSIP value.
        /// </summary>
        public string GetTotalPurchaseOrdersTable(DashboardPeriod pPrediod)
        {
            return GetTotalSalesAndPurchaseOrdersTable(pPrediod, "7");
        }

        #endregion
        #region Collections and Payments

        /// <summary>
        /// Summarises collection or payment records by ISLEM_TIPI into four fixed categories, using
        /// the same zero-fill LEFT OUTER JOIN as the order summary. The fourth key is built from
        /// the first character of the table name. "TAHSILAT_KAYITLARI" gives 'BT' and
        /// "ODEME_KAYITLARI" gives 'BO'. An empty table name would throw when indexing [0]. Rows
        /// are limited to the branches allowed by the session context.
        /// </summary>
        private string GetCollectionsAndPaymentsTable(DashboardPeriod pPrediod, string pTableName)
        {
            // TBLSUBELER is joined by SUBE_KODU so the branch and ISLETME_KODU filter below can
            // read B's columns.
            string result = $@"SELECT 
	                KEYLIST.KEY_, 
	                CASE
		                WHEN VALUELIST.ISLEM_TIPI IS NOT NULL THEN CONCAT(VALUELIST.CT, ' ', '{GetLang(5086, TemelsetModule.nmDorlevel)}', ' (', VALUELIST.GENELTOPLAM, ' ',  VALUELIST.DOVIZ_SYMBOL, ')')		
		                WHEN VALUELIST.ISLEM_TIPI IS NULL THEN CONCAT('0 ', '{GetLang(5086, TemelsetModule.nmDorlevel)}')
	                END VALUE_ 
                FROM
                (
                    SELECT 'N' ISLEM_TIPI, '{GetLang(2015, TemelsetModule.nmBanka)}' KEY_		--NAKIT
	                UNION ALL
	                SELECT 'KK' ISLEM_TIPI, '{GetLang(2937, TemelsetModule.nmBanka)}' KEY_		--KREDI KARTI
	                UNION ALL
	                SELECT 'CS' ISLEM_TIPI, '{GetLang(2549, TemelsetModule.nmBanka)}' KEY_		--CEK SENET
	                UNION ALL
	                SELECT 'B{pTableName[0]}' ISLEM_TIPI, '{GetLang(386, TemelsetModule.nmBanka)}' KEY_		--BANKA HAVALE
                ) KEYLIST
                LEFT OUTER JOIN
                (
	                SELECT 
		                A.ISLEM_TIPI,
		                C.DOVIZ_SYMBOL,
		                {DBCASTVARCHAR(DBCASTDECIMAL("SUM(A.TUTAR)", 28, 2), 30)} GENELTOPLAM,
		                {DBCASTVARCHAR("COUNT(*)", 10)} CT
	                FROM {pTableName} A {TableNoLock()}
                    INNER JOIN TBLSUBELER B ON (A.SUBE_KODU = B.SUBE_KODU)";
            // For MsSql, NETCONTEXT is cross-joined so its V$ columns can be used in the WHERE
            // clause. Oracle needs no join because it reads SYS_CONTEXT there. Postgre throws
            // NotImplementedException. There is no default branch, so any other provider adds
            // nothing here.
            switch (ConnectionHelper.Self.DbProvider)
            {
                case DbProviderType.MsSql:
                    result += @" INNER JOIN NETCONTEXT ON (1=1)"; break;
                case DbProviderType.Oracle:
                    result += @" "; break;
                case DbProviderType.Postgre:
                    throw new NotImplementedException();
            }
            result += $@" LEFT OUTER JOIN {DBTableName("DORLEVEL", "TBLDOVIZSYMBOL")} C ON (C.NETSISSIRA = 0)
	                WHERE (1=1)";
            // A row passes when the holding flag is 1 or its business code is -1 or the session's
            // code. It must also pass the same test on the head-office flag and branch code. The
            // MsSql and Oracle versions express this one rule in their own syntax.
            switch (ConnectionHelper.Self.DbProvider)
            {
                case DbProviderType.MsSql:
                    result += @" AND
	                    (
		                    ((V$HOLDINGMI=1) OR (B.ISLETME_KODU IN (-1,V$ISLETME_KODU)))   
		                    AND  
		                    ((V$MERKEZMI=1) OR (B.SUBE_KODU IN (-1,V$SUBE_KODU)))  
	                    )"; break;
                case DbProviderType.Oracle:
                    result += @" AND
                        (
	                        ((SYS_CONTEXT('NETCONTEXT', 'HOLDINGMI')=1) OR (B.ISLETME_KODU IN (-1,SYS_CONTEXT('NETCONTEXT', 'ISLETME_KODU'))))
	                        AND 
	                        ((SYS_CONTEXT('NETCONTEXT', 'MERKEZMI')=1) OR (B.SUBE_KODU IN (-1,SYS_CONTEXT('NETCONTEXT', 'SUBE_KODU'))))
                        )"; break;
                case DbProviderType.Postgre:
                    throw new NotImplementedException();
            }
            // The period filter comes last, after the branch condition, and uses the record date
            // A.TARIH.
            switch (pPrediod)
            {
                case DashboardPeriod.Daily:
                    result += " AND A.TARIH = " + DBToDate(DateTime.Today, false);
                    break;
                default:
                    result += " AND A.TARIH <= " + DBToDate(DateTime.Today, false) + " AND A.TARIH >= " + DBToDate(DateTime.Today.GetStartDateOfDashboardPeriod(pPrediod), false);
                    break;
            }
            // Groups by ISLEM_TIPI and currency so each category joins to at most one row per
            // currency symbol.
            result += $@" GROUP BY A.ISLEM_TIPI, C.DOVIZ_SYMBOL
                ) VALUELIST ON (KEYLIST.ISLEM_TIPI = VALUELIST.ISLEM_TIPI)";
            return result;
        }

        /// <summary>
        /// Reads from TAHSILAT_KAYITLARI, so the bank transfer key is 'BT'.
        /// </summary>
        public string GetCollectionsTable(DashboardPeriod pPrediod)
        {
            return GetCollectionsAndPaymentsTable(pPrediod, "TAHSILAT_KAYITLARI");
        }

        /// <summary>
        /// Reads from ODEME_KAYITLARI, so the bank transfer key is 'BO'.
        /// </summary>
        public string GetPaymentsTable(DashboardPeriod pPrediod)
        {
            return GetCollectionsAndPaymentsTable(pPrediod, "ODEME_KAYITLARI");
        }

        #endregion
    }
}
