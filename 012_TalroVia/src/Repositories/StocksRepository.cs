/*
 * Builds SQL for a stock list, one stock's detail and its movement history, and runs such queries
 * through Dapper into models. The three builders each return a parenthesised SELECT aliased T,
 * usable as a FROM source. Both runners open one connection, set three session-context keys from
 * _DorlevelSessionInfo, then run the query on that connection and split each row at fixed column
 * names. The column order in the builders must therefore match the splitOn lists in the runners.
 */
using Dapper;
using TalroVia.Helpers;
using TalroVia.Interfaces;
using TalroVia.Models;
using System.Data;

namespace TalroVia.Repositories;
public class StocksRepository : GenericRepository<Stock>, IStocksRepository
{
	#region Constructor

	public StocksRepository() { }

	#endregion

	#region Stocks Transactions Methods

	/// <summary>
	/// Returns one stock code's movements; PeriodType picks a date filter or a latest-ten limit,
	/// and any other period adds no extra condition.
	/// </summary>
	public string GetTransactionsTable(string Id, TransactionsPeriod PeriodType)
	{
		string query = "(SELECT ";

		if (PeriodType == TransactionsPeriod.Last10)
		{
			// For Last10 the query is nested one level deeper: DBTopRows is emitted at the select,
			// order-by and outer where positions, and this "* FROM (SELECT" is closed by ") A"
			// further down.
			query += "* FROM (SELECT \r\n\t\t\t\t\t" + DBTopRows(10, TopRowPos.trpSelect);
		}

		#region Transactions Query

		// Id is embedded as a literal with single quotes doubled. DOCUMENT_TYPE maps STHAR_HTUR
		// letters A to M to GetLang labels and is NULL for other letters. Joining C on NETSISSIRA
		// = 0 gives every movement the same currency. Type N rows, and H rows with FTIRSIP F or E
		// and zero quantity, are excluded.
		query += $@"A.INCKEYNO ID,
						A.STHAR_TARIH ORDERDATE,
						A.STHAR_GCMIK QUANTITY,
						A.STOK_KODU CODE,
						B.STOK_ADI NAME,
						CASE WHEN A.STOK_KODU LIKE 'HIZ%' THEN 1 ELSE 0 END TYPE,
						B.OLCU_BR1 UNIT,
						A.STHAR_NF PRICE,
						CASE WHEN STHAR_GCKOD = 'G' THEN 'In' ELSE 'Out' END ACTIVITYTYPE,
						C.DOVIZ_ISIM CURRENCY_NAME,
						C.DOVIZ_ISOCODE CURRENCY_TYPE,
						C.DOVIZ_SYMBOL CURRENCY_SIGN,
						CONCAT({DBNullValue("A.FISNO", "''")} , '~¨' , {DBNullValue("A.STHAR_ACIKLAMA", "''")} , '~¨' , {DBNullValue("A.STHAR_FTIRSIP", "''")} , '~¨' , {DBNullValue("A.STHAR_HTUR", "''")}) DOCUMENT_ID,
                        A.FISNO DOCUMENT_NO,
						CASE 
							WHEN STHAR_HTUR='A' THEN '{GetLang(721, TemelsetModule.nmStok, true)}' --Devir
							WHEN STHAR_HTUR='B' THEN '{GetLang(722, TemelsetModule.nmStok, true)}' --Depo Transferi
							WHEN STHAR_HTUR='C' THEN '{GetLang(723, TemelsetModule.nmStok, true)}' --Üretim
							WHEN STHAR_HTUR='D' THEN '{GetLang(724, TemelsetModule.nmStok, true)}' --Muhtelif
							WHEN STHAR_HTUR='E' THEN '{GetLang(725, TemelsetModule.nmStok, true)}' --Maliyet
							WHEN STHAR_HTUR='F' THEN '{GetLang(726, TemelsetModule.nmStok, true)}' --Konsinye
							WHEN STHAR_HTUR='G' THEN '{GetLang(727, TemelsetModule.nmStok, true)}' --Müstahsil
							WHEN STHAR_HTUR='H' THEN '{GetLang(728, TemelsetModule.nmStok, true)}' --İrsaliye
							WHEN STHAR_HTUR='I' THEN '{GetLang(729, TemelsetModule.nmStok, true)}' --Kapalı Fatura
							WHEN STHAR_HTUR='J' THEN '{GetLang(730, TemelsetModule.nmStok, true)}' --Açık Fatura
							WHEN STHAR_HTUR='K' THEN '{GetLang(731, TemelsetModule.nmStok, true)}' --Muht.Müş.Fatura
							WHEN STHAR_HTUR='L' THEN '{GetLang(732, TemelsetModule.nmStok, true)}' --İade
							WHEN STHAR_HTUR='M' THEN '{GetLang(913, TemelsetModule.nmStok, true)}' --Zayi İade
						END DOCUMENT_TYPE,
						A.DEPO_KODU WAREHOUSE_ID,
						A.DEPO_KODU WAREHOUSE_CODE,
						D.DEPO_ISMI WAREHOUSE_NAME
					FROM
					STHAR A {TableNoLock()}
						INNER JOIN STSABIT B {TableNoLock()} ON (A.STOK_KODU = B.STOK_KODU)
						LEFT OUTER JOIN {DBTableName("DORLEVEL", "TBLDOVIZSYMBOL")} C ON (C.NETSISSIRA = 0)
						LEFT OUTER JOIN STOKDP D {TableNoLock()} ON (A.DEPO_KODU = D.DEPO_KODU)
					WHERE A.STOK_KODU = '{Id?.Replace("'", "''")}'
						AND A.STHAR_HTUR <> 'N' 
						AND NOT ((A.STHAR_HTUR='H') AND A.STHAR_FTIRSIP IN ('F','E') AND A.STHAR_GCMIK=0) ";

		// Today matches only rows dated exactly today.
		if (PeriodType == TransactionsPeriod.Today)
		{
			query += " AND A.STHAR_TARIH = " + DBToDate(DateTime.Today);
		}
		else if (PeriodType == TransactionsPeriod.Weekly || PeriodType == TransactionsPeriod.HalfMonth || PeriodType == TransactionsPeriod.Monthly)
		{
			// The range is inclusive at both ends, from the start date
			// GetStartDateOfTransactionsPeriod gives for this period up to today.
			query += " AND A.STHAR_TARIH <= " + DBToDate(DateTime.Today) + " AND A.STHAR_TARIH >= " + DBToDate(DateTime.Today.GetStartDateOfTransactionsPeriod(PeriodType));
		}

		if (PeriodType == TransactionsPeriod.Last10)
		{
			// Newest first, so the ten rows kept are the latest by STHAR_TARIH; WHERE 1=1 lets the
			// where-position DBTopRows text follow.
			query += " ORDER BY A.STHAR_TARIH DESC\r\n\t\t\t\t\t" + DBTopRows(10, TopRowPos.trpOrder) + ") A WHERE 1=1 \r\n\t\t\t\t" + DBTopRows(10, TopRowPos.trpWhere);
		}

		#endregion

		// Closes the opening parenthesis so the text forms a derived table named T.
		query += ") T";

		return query;
	}

	/// <summary>
	/// Returns one stock's detail with one row per warehouse above 0 that has STOKPH rows, each row
	/// repeating the stock, price, currency and unit columns.
	/// </summary>
	public string GetDetailTable(string Id)
	{
		#region Stock Detail Query

		string query = $@"(SELECT 
						A.STOK_KODU ID,
						A.STOK_KODU CODE,
						STOK_ADI NAME,
						CASE WHEN A.STOK_KODU LIKE 'HIZ%' THEN 1 ELSE 0 END TYPE,
						R.BAKIYE QUANTITY,
						{DBNullValue("D.SON_ALIS_FIYAT", 0)} LASTPURCHASEPRICE,
						{DBNullValue("E.SON_SATIS_FIYAT", 0)} LASTSALEPRICE,
						F.BIRIM_MALIYET AVERAGEPRICE,
						A.KDV_ORANI SALESVAT,
						A.ALIS_KDV_KODU PURCHASEVAT,
						CONCAT(A.GRUP_KODU , (CASE WHEN K.GRUP_ISIM IS NOT NULL THEN CONCAT(' - ' , K.GRUP_ISIM) ELSE '' END)) GROUPCODE,
						CONCAT(A.KOD_1 , (CASE WHEN L.GRUP_ISIM IS NOT NULL THEN CONCAT(' - ' , L.GRUP_ISIM) ELSE '' END)) SPECIALCODE1,
						CONCAT(A.KOD_2 , (CASE WHEN M.GRUP_ISIM IS NOT NULL THEN CONCAT(' - ' , M.GRUP_ISIM) ELSE '' END)) SPECIALCODE2,
						CONCAT(A.KOD_3 , (CASE WHEN N.GRUP_ISIM IS NOT NULL THEN CONCAT(' - ' , N.GRUP_ISIM) ELSE '' END)) SPECIALCODE3,
						CONCAT(A.KOD_4 , (CASE WHEN O.GRUP_ISIM IS NOT NULL THEN CONCAT(' - ' , O.GRUP_ISIM) ELSE '' END)) SPECIALCODE4,
						CONCAT(A.KOD_5 , (CASE WHEN P.GRUP_ISIM IS NOT NULL THEN CONCAT(' - ' , P.GRUP_ISIM) ELSE '' END)) SPECIALCODE5,
						CASE 
							WHEN (
									(A.ALIS_DOV_TIP = 0 AND A.SAT_DOV_TIP = 0) 
									OR 
									(A.ALIS_DOV_TIP > 0 AND (A.SAT_DOV_TIP = 0 OR A.SAT_DOV_TIP > 0))
								) THEN {DBNullValue("G.ISIM", "H.DOVIZ_ISIM")}
							WHEN (A.ALIS_DOV_TIP = 0 AND A.SAT_DOV_TIP > 0) THEN {DBNullValue("I.ISIM", "J.DOVIZ_ISIM")}
						END CURRENCY_NAME,
						CASE 
							WHEN (
									(A.ALIS_DOV_TIP = 0 AND A.SAT_DOV_TIP = 0) 
									OR 
									(A.ALIS_DOV_TIP > 0 AND (A.SAT_DOV_TIP = 0 OR A.SAT_DOV_TIP > 0))
								) THEN H.DOVIZ_ISOCODE
							WHEN (A.ALIS_DOV_TIP = 0 AND A.SAT_DOV_TIP > 0) THEN J.DOVIZ_ISOCODE
						END CURRENCY_TYPE,
						CASE 
							WHEN (
									(A.ALIS_DOV_TIP = 0 AND A.SAT_DOV_TIP = 0) 
									OR 
									(A.ALIS_DOV_TIP > 0 AND (A.SAT_DOV_TIP = 0 OR A.SAT_DOV_TIP > 0))
								) THEN H.DOVIZ_SYMBOL
							WHEN (A.ALIS_DOV_TIP = 0 AND A.SAT_DOV_TIP > 0) THEN J.DOVIZ_SYMBOL
						END CURRENCY_SIGN,
						B.DEPO_KODU WAREHOUSE_ID,
						B.DEPO_KODU WAREHOUSE_CODE,
						C.DEPO_ISMI WAREHOUSE_NAME,
						B.BAKIYE WAREHOUSE_QUANTITY,
						A.OLCU_BR1 WAREHOUSE_UNIT,
						A.OLCU_BR1 UNITCONVERTS_UNITNAME,
						CASE WHEN A.OLCU_BR2 IS NOT NULL THEN A.PAYDA_1 ELSE 0 END UNITCONVERTS_CONVERTVALUE1,
						A.OLCU_BR2 UNITCONVERTS_CONVERTUNIT1,
						CASE WHEN A.OLCU_BR3 IS NOT NULL THEN A.PAYDA2 ELSE 0 END UNITCONVERTS_CONVERTVALUE2,
						A.OLCU_BR3 UNITCONVERTS_CONVERTUNIT2
					FROM STSABIT A {TableNoLock()}
					INNER JOIN STSABITEK F {TableNoLock()} ON (A.STOK_KODU = F.STOK_KODU)
					LEFT OUTER JOIN
					(
						SELECT
							STOK_KODU, DEPO_KODU, {DBNullValue("SUM(TOP_GIRIS_MIK - TOP_CIKIS_MIK)", 0)} BAKIYE	
						FROM STOKPH {TableNoLock()}
						WHERE STOK_KODU = '{Id?.Replace("'", "''")}'
						AND DEPO_KODU > 0 
						GROUP BY STOK_KODU, DEPO_KODU
					) B ON (A.STOK_KODU = B.STOK_KODU)
					LEFT OUTER JOIN 
					(
						SELECT
							STOK_KODU, 0 DEPO_KODU, {DBNullValue("SUM(TOP_GIRIS_MIK - TOP_CIKIS_MIK)", 0)} BAKIYE	
						FROM STOKPH {TableNoLock()}
						WHERE STOK_KODU = '{Id?.Replace("'", "''")}'
						AND DEPO_KODU > 0 
						GROUP BY STOK_KODU
					) R ON (A.STOK_KODU = R.STOK_KODU)
					LEFT OUTER JOIN STOKDP C {TableNoLock()} ON (C.DEPO_KODU = B.DEPO_KODU)
					LEFT OUTER JOIN {DBTableName("DORLEVEL", "KUR")} G {TableNoLock()} ON (A.ALIS_DOV_TIP = G.SIRA)
					LEFT OUTER JOIN {DBTableName("DORLEVEL", "TBLDOVIZSYMBOL")} H ON ({DBNullValue("G.NETSISSIRA", 0)} = H.NETSISSIRA)
					LEFT OUTER JOIN {DBTableName("DORLEVEL", "KUR")} I {TableNoLock()} ON (A.SAT_DOV_TIP = I.SIRA)
					LEFT OUTER JOIN {DBTableName("DORLEVEL", "TBLDOVIZSYMBOL")} J ON ({DBNullValue("I.NETSISSIRA", 0)} = J.NETSISSIRA)
					LEFT OUTER JOIN STGRUP K {TableNoLock()} ON (A.GRUP_KODU = K.GRUP_KOD)
					LEFT OUTER JOIN STOKKOD1 L {TableNoLock()} ON (A.KOD_1 = L.GRUP_KOD)
					LEFT OUTER JOIN STOKKOD2 M {TableNoLock()} ON (A.KOD_2 = M.GRUP_KOD)
					LEFT OUTER JOIN STOKKOD3 N {TableNoLock()} ON (A.KOD_3 = N.GRUP_KOD)
					LEFT OUTER JOIN STOKKOD4 O {TableNoLock()} ON (A.KOD_4 = O.GRUP_KOD)
					LEFT OUTER JOIN STOKKOD5 P {TableNoLock()} ON (A.KOD_5 = P.GRUP_KOD)
					LEFT OUTER JOIN 
					(
						SELECT SON_ALIS_FIYAT FROM (
							SELECT 
								{DBTopRows(1, TopRowPos.trpSelect)} STHAR_NF SON_ALIS_FIYAT 
							FROM STHAR {TableNoLock()}
							WHERE STOK_KODU = '{Id?.Replace("'", "''")}'
							AND STHAR_GCKOD = 'G'
							AND STHAR_HTUR IN ('J','H')
							ORDER BY STHAR_TARIH DESC
							{DBTopRows(1, TopRowPos.trpOrder)}
						) A WHERE 1=1 {DBTopRows(1, TopRowPos.trpWhere)}
					) D ON (1=1)
					LEFT OUTER JOIN 
					(
						SELECT SON_SATIS_FIYAT FROM (
							SELECT 
								{DBTopRows(1, TopRowPos.trpSelect)} STHAR_NF SON_SATIS_FIYAT 
							FROM STHAR {TableNoLock()}
							WHERE STOK_KODU = '{Id?.Replace("'", "''")}'
							AND STHAR_GCKOD = 'C'
							AND STHAR_HTUR IN ('J','H')
							ORDER BY STHAR_TARIH DESC
							{DBTopRows(1, TopRowPos.trpOrder)}
						) A WHERE 1=1 {DBTopRows(1, TopRowPos.trpWhere)}
					) E ON (1=1)
					WHERE A.STOK_KODU = '{Id?.Replace("'", "''")}') T";

		#endregion

		return query;
	}

	/// <summary>
	/// Sums STOKPH movements outside warehouse 0 per stock; the left join keeps stocks with no
	/// STOKPH rows, which get 0 as the DBNullValue fallback.
	/// </summary>
	public override string GetTableName()
	{
		return "(SELECT ID,CODE,NAME,TYPE,QUANTITY, UNIT\r\n\t\t\t\tFROM\r\n\t\t\t\t(\r\n\t\t\t\t\tSELECT \r\n\t\t\t\t\t\tA.STOK_KODU ID,\r\n\t\t\t\t\t\tA.STOK_KODU CODE,\r\n\t\t\t\t\t\tA.STOK_ADI NAME,\t\t\t\t\t\t\r\n\t\t\t\t\t\tCASE WHEN A.STOK_KODU LIKE 'HIZ%' THEN 1 ELSE 0 END TYPE,\r\n\t\t\t\t\t\t" + DBNullValue("SUM(B.TOP_GIRIS_MIK - B.TOP_CIKIS_MIK)", 0) + " QUANTITY,\r\n\t\t\t\t\t\tA.OLCU_BR1 UNIT\r\n\t\t\t\t\tFROM STSABIT A\r\n\t\t\t\t\tLEFT OUTER JOIN STOKPH B ON (A.STOK_KODU = B.STOK_KODU AND B.DEPO_KODU <> 0)\r\n\t\t\t\t\tGROUP BY A.STOK_KODU, A.STOK_KODU, A.STOK_ADI, A.OLCU_BR1, A.ALIS_DOV_TIP, A.SAT_DOV_TIP\r\n\t\t\t\t) AA) T";
	}

	/// <summary>
	/// Expects a query whose columns follow GetDetailTable's order, and folds its per-warehouse
	/// rows into one StockDetail per ID.
	/// </summary>
	public IEnumerable<StockDetail> GetStocksDetail(string query)
	{
		IEnumerable<StockDetail> stocksDetail = null;

		try
		{
			using (IDbConnection conn = CreateConnection())
			{
				conn.Open();

				// The keys are set on the same open connection as the main query, so they apply
				// while it runs.
				using var multi = conn.QueryMultiple($@"EXEC sp_set_session_context 'DORLEVEL_USER_ID', '{_DorlevelSessionInfo.DorlevelUserId}'; 
                    EXEC sp_set_session_context 'DORLEVEL_GROUP_ID', '{_DorlevelSessionInfo.Dorlevel_UserGrp}';
                    EXEC sp_set_session_context 'DORLEVEL_BRANCH_ID', '{_DorlevelSessionInfo.BranchId}';");

				var queryResult = multi.Read<string>().SingleOrDefault();

				// Dapper starts a new object at each split column: StockDetail at ID, Currency at
				// CURRENCY_NAME, WareHouse at WAREHOUSE_ID and UnitConvert at
				// UNITCONVERTS_UNITNAME; moving these columns breaks the mapping.
				var result = conn.Query<StockDetail, Currency, WareHouse, UnitConvert, StockDetail>(query, (sd, c, w, u) =>
				{
					sd.currency = c;

					sd.unitConverts = new List<UnitConvert>();
					if (u.isAssigned())
					{
						sd.unitConverts.Add(u);
					}

					sd.wareHouses = new List<WareHouse>();
					if (w.isAssigned())
					{
						sd.wareHouses.Add(w);
					}

					return sd;
				},
				splitOn: "ID,CURRENCY_NAME,WAREHOUSE_ID,UNITCONVERTS_UNITNAME");

				// The first row of each ID group supplies currency and unit conversions, and the
				// warehouse list is rebuilt from all rows; a stock in warehouses 1 and 3 arrives
				// as two rows and leaves as one StockDetail with two warehouses.
				var resultList = result.GroupBy(p => p.ID).Select(g =>
				{
					var stockDetail = g.First();
					// Single holds because the mapping put at most one warehouse in each row's
					// list.
					stockDetail.wareHouses = g.Where(x => x.wareHouses.Any(y => y.isAssigned())).Select(p => p.wareHouses.Single()).ToList();
					return stockDetail;
				}).ToList();

				stocksDetail = resultList;
			}
		}
		catch (Exception ex)
		{
			throw;
		}

		return stocksDetail;
	}

	/// <summary>
	/// Maps each row of a GetTransactionsTable-shaped query to a StockTransaction with currency,
	/// document and warehouse; rows are not grouped.
	/// </summary>
	public IEnumerable<StockTransaction> GetStocksTransactions(string query)
	{
		IEnumerable<StockTransaction> stocksDetail = null;

		try
		{
			using (IDbConnection conn = CreateConnection())
			{
				conn.Open();

				using var multi = conn.QueryMultiple($@"EXEC sp_set_session_context 'DORLEVEL_USER_ID', '{_DorlevelSessionInfo.DorlevelUserId}'; 
                    EXEC sp_set_session_context 'DORLEVEL_GROUP_ID', '{_DorlevelSessionInfo.Dorlevel_UserGrp}';
                    EXEC sp_set_session_context 'DORLEVEL_BRANCH_ID', '{_DorlevelSessionInfo.BranchId}';");

				var queryResult = multi.Read<string>().SingleOrDefault();

				// DOCUMENT_NO and DOCUMENT_TYPE fall inside the NetDocument segment, which starts
				// at DOCUMENT_ID and ends before WAREHOUSE_ID.
				var result = conn.Query<StockTransaction, Currency, NetDocument, WareHouse, StockTransaction>(query, (sd, c, d, w) =>
				{
					sd.currency = c;
					sd.document = d;
					sd.warehouse = w;
					return sd;
				},
				splitOn: "ID,CURRENCY_NAME,DOCUMENT_ID,WAREHOUSE_ID");

				// Dapper buffers results by default, so the rows stay readable after the
				// connection is disposed.
				stocksDetail = result;
			}
		}
		catch (Exception ex)
		{
			throw;
		}

		return stocksDetail;
	}

	#endregion

}
