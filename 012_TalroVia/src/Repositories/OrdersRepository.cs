/*
 * Builds SQL SELECT text for orders and runs order queries through Dapper, turning each flat row
 * into an order object with nested currency, customer and status objects, plus sales rep and
 * shipping address for the detail query. GetTableName supplies the order list as a parenthesised
 * derived table aliased T. GetDetailTable and GetDetailReportTable supply one order, filtered by
 * an ID that the list and detail queries produce by joining order number and customer code with a
 * separator string, which SplitConcatedOrderId takes apart again. Both query methods open their
 * own connection, set three SQL Server session context values, and only then run the caller's
 * query on that same connection.
 */
using Dapper;
using TalroVia.Helpers;
using TalroVia.Interfaces;
using TalroVia.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace TalroVia.Repositories
{
    /// <summary>
    /// Relies on inherited helpers (GetLang, DBNullValue, TableNoLock, DBTableName,
    /// CreateConnection, _DorlevelSessionInfo) to build and run its SQL.
    /// </summary>
    public class OrdersRepository : GenericRepository<Order>, IOrdersRepository
    {
        public OrdersRepository() : base()
        {

        }

        #region GetTableName
        /// <summary>
        /// Returns one row per SIPATRA line of the order named by Id, wrapped as "(SELECT ...) T".
        /// Labels are resolved by GetLang while the string is built, so they sit in the SQL as
        /// quoted literals.
        /// </summary>
        public string GetDetailReportTable(string Id)
        {
            string pOrderNo = "";
            string pCustomerCode = "";
            // If Id does not split into exactly two parts, both values stay empty and the WHERE
            // clause compares against empty strings.
            SplitConcatedOrderId(Id, ref pOrderNo, ref pCustomerCode);
            StringBuilder sb = new StringBuilder();
            sb.Append($"(SELECT \r\n");
            sb.Append($"					SIPATRA.SUBE_KODU, SIPATRA.FISNO,\r\n");
            sb.Append($"					CASE \r\n");
            // Only TIPI '2' and '6' are mapped; any other value leaves TIP NULL because the CASE
            // has no ELSE.
            sb.Append($"						WHEN SIPAMAS.TIPI='2' THEN '{GetLang(544, TemelsetModule.nmFatura, true)}' --Yurt İçi\r\n");
            sb.Append($"						WHEN SIPAMAS.TIPI='6' THEN '{GetLang(545, TemelsetModule.nmFatura, true)}' --Yurt Dışı\r\n");
            sb.Append($"					END TIP, \r\n");
            sb.Append($"					CASE \r\n");
            // EXPORTTYPE '0' yields an empty string rather than NULL, while values outside '0' to
            // '20' fall through to NULL.
            sb.Append($"						WHEN SIPAMAS.EXPORTTYPE='0' THEN ''               --Yurtiçi\r\n");
            sb.Append($"						WHEN SIPAMAS.EXPORTTYPE='1' THEN '{GetLang(1884, TemelsetModule.nmFatura, true)}'         --FOB\r\n");
            sb.Append($"						WHEN SIPAMAS.EXPORTTYPE='2' THEN '{GetLang(1885, TemelsetModule.nmFatura, true)}'         --CIF\r\n");
            sb.Append($"						WHEN SIPAMAS.EXPORTTYPE='3' THEN '{GetLang(1886, TemelsetModule.nmFatura, true)}'         --CF\r\n");
            sb.Append($"						WHEN SIPAMAS.EXPORTTYPE='4' THEN '{GetLang(1887, TemelsetModule.nmFatura, true)}'         --FOT\r\n");
            sb.Append($"						WHEN SIPAMAS.EXPORTTYPE='5' THEN '{GetLang(1888, TemelsetModule.nmFatura, true)}'         --İhr.Kayıt\r\n");
            sb.Append($"						WHEN SIPAMAS.EXPORTTYPE='6' THEN '{GetLang(2028, TemelsetModule.nmFatura, true)}'         --DAF\r\n");
            sb.Append($"						WHEN SIPAMAS.EXPORTTYPE='7' THEN '{GetLang(2029, TemelsetModule.nmFatura, true)}'         --EXW\r\n");
            sb.Append($"						WHEN SIPAMAS.EXPORTTYPE='8' THEN '{GetLang(2333, TemelsetModule.nmFatura, true)}'         --İhr.KurFarkı\r\n");
            sb.Append($"						WHEN SIPAMAS.EXPORTTYPE='9' THEN '{GetLang(3582, TemelsetModule.nmFatura, true)}'         --CIP\r\n");
            sb.Append($"						WHEN SIPAMAS.EXPORTTYPE='10' THEN '{GetLang(3583, TemelsetModule.nmFatura, true)}'        --CPT\r\n");
            sb.Append($"						WHEN SIPAMAS.EXPORTTYPE='11' THEN '{GetLang(2379, TemelsetModule.nmFatura, true)}'        --DAT\r\n");
            sb.Append($"						WHEN SIPAMAS.EXPORTTYPE='12' THEN '{GetLang(3584, TemelsetModule.nmFatura, true)}'        --DAP\r\n");
            sb.Append($"						WHEN SIPAMAS.EXPORTTYPE='13' THEN '{GetLang(3585, TemelsetModule.nmFatura, true)}'        --DDP\r\n");
            sb.Append($"						WHEN SIPAMAS.EXPORTTYPE='14' THEN '{GetLang(3586, TemelsetModule.nmFatura, true)}'        --DES\r\n");
            sb.Append($"						WHEN SIPAMAS.EXPORTTYPE='15' THEN '{GetLang(3587, TemelsetModule.nmFatura, true)}'        --DEQ\r\n");
            sb.Append($"						WHEN SIPAMAS.EXPORTTYPE='16' THEN '{GetLang(3588, TemelsetModule.nmFatura, true)}'        --DDU\r\n");
            sb.Append($"						WHEN SIPAMAS.EXPORTTYPE='17' THEN '{GetLang(3589, TemelsetModule.nmFatura, true)}'        --FCA\r\n");
            sb.Append($"						WHEN SIPAMAS.EXPORTTYPE='18' THEN '{GetLang(3590, TemelsetModule.nmFatura, true)}'        --FAS\r\n");
            sb.Append($"						WHEN SIPAMAS.EXPORTTYPE='19' THEN '{GetLang(3649, TemelsetModule.nmFatura, true)}'        --CFR\r\n");
            sb.Append($"						WHEN SIPAMAS.EXPORTTYPE='20' THEN '{GetLang(5275, TemelsetModule.nmFatura, true)}'        --DPU\r\n");
            sb.Append($"					END EXPORT_TIP, \r\n");
            sb.Append($"					SIPAMAS.CARI_KODU, \r\n");
            sb.Append($"					CASABIT.CARI_ISIM,\r\n");
            sb.Append($"					SIPATRA.STHAR_TARIH, \r\n");
            sb.Append($"					SIPATRA.D_YEDEK10 ISTTAR, \r\n");
            sb.Append($"					SIPATRA.STHAR_TESTAR, \r\n");
            sb.Append($"					SIPATRA.VADE_TARIHI, \r\n");
            sb.Append($"					SIPAMAS.GENELTOPLAM, \r\n");
            sb.Append($"					SIPAMAS.KDV, \r\n");
            sb.Append($"					SIPAMAS.DOVIZTIP, \r\n");
            sb.Append($"					SIPAMAS.DOVIZTUT D_GENELTOPLAM, \r\n");
            sb.Append($"					SIPATRA.STOK_KODU, \r\n");
            sb.Append($"					STSABIT.STOK_ADI, \r\n");
            sb.Append($"					SIPATRA.YAPKOD, \r\n");
            // The configuration text is chosen only for stock items with YAPILANDIR = 'E'.
            // STOKPARAM.C_YEDEK8 then picks GEN_ACIKLAMA ('K'), GEN_ACIKLAMA2 ('A') or YAPACIK
            // ('Y'); any other flag value gives NULL.
            sb.Append($"					CASE \r\n");
            sb.Append($"						WHEN STSABIT.YAPILANDIR = 'E' THEN    \r\n");
            sb.Append($"							CASE WHEN STOKPARAM.C_YEDEK8 = 'K' THEN ESNYAPMAS.GEN_ACIKLAMA  \r\n");
            sb.Append($"							WHEN STOKPARAM.C_YEDEK8 = 'A' THEN ESNYAPMAS.GEN_ACIKLAMA2  \r\n");
            sb.Append($"							WHEN STOKPARAM.C_YEDEK8 = 'Y' THEN ESNYAPMAS.YAPACIK  \r\n");
            sb.Append($"						END   \r\n");
            sb.Append($"					ELSE    \r\n");
            sb.Append($"						NULL    \r\n");
            sb.Append($"					END YAPACIK,\r\n");
            sb.Append($"					SIPATRA.DEPO_KODU, \r\n");
            sb.Append($"					SIPATRA.STHAR_GCMIK, \r\n");
            sb.Append($"					SIPATRA.STHAR_NF,\r\n");
            sb.Append($"					SIPATRA.STHAR_DOVTIP, \r\n");
            sb.Append($"					SIPATRA.STHAR_DOVFIAT, \r\n");
            sb.Append($"					SIPATRA.STHAR_KDV, \r\n");
            sb.Append($"					(\r\n");
            // Delivered quantity: sums STHAR_GCMIK over STHAR rows tied to this line by order
            // number, line sequence, stock code, description and in/out code, skipping STHAR_HTUR
            // 'N'. With no matching rows the sum is wrapped with DBNullValue and fallback 0.
            sb.Append($"						SELECT {DBNullValue("SUM(STHAR.STHAR_GCMIK)",0)} TESLIM_MIK FROM STHAR \r\n");
            sb.Append($"						WHERE STHAR.STHAR_SIPNUM = SIPATRA.FISNO AND STHAR.STRA_SIPKONT = SIPATRA.SIRA AND STHAR.STOK_KODU = SIPATRA.STOK_KODU \r\n");
            sb.Append($"						AND STHAR.STHAR_ACIKLAMA = SIPATRA.STHAR_ACIKLAMA AND STHAR.STHAR_GCKOD = SIPATRA.STHAR_GCKOD AND STHAR.STHAR_HTUR <> 'N'\r\n");
            sb.Append($"					) TESLIM_MIK, \r\n");
            // Delivery account is SIPAMAS.CARI_KOD2 wrapped by DBNullValue with the line's
            // STHAR_ACIKLAMA as the fallback.
            sb.Append($"					{DBNullValue("SIPAMAS.CARI_KOD2", "SIPATRA.STHAR_ACIKLAMA")} TESLIM_CARI, \r\n");
            sb.Append($"					SIPATRA.PROJE_KODU SATIR_PROJE_KODU, \r\n");
            sb.Append($"					SIPATRA.PLASIYER_KODU SATIR_PLASIYER_KODU, \r\n");
            sb.Append($"					SIPATRA.S_YEDEK1 SATIR_REFERANS_KODU\r\n");
            sb.Append($"				FROM SIPATRA\r\n");
            // The CASABIT join compares against SIPAMAS.CARI_KODU, so only lines that found a
            // SIPAMAS header and a CASABIT account reach the output.
            sb.Append($"				LEFT OUTER JOIN SIPAMAS ON (SIPAMAS.FATIRS_NO=SIPATRA.FISNO AND SIPAMAS.FTIRSIP = SIPATRA.STHAR_FTIRSIP )\r\n");
            sb.Append($"				INNER JOIN CASABIT ON CASABIT.CARI_KOD=SIPAMAS.CARI_KODU\r\n");
            sb.Append($"				INNER JOIN STSABIT ON STSABIT.STOK_KODU=SIPATRA.STOK_KODU\r\n");
            sb.Append($"				INNER JOIN TBLSUBELER SUBE ON SUBE.SUBE_KODU=SIPATRA.SUBE_KODU\r\n");
            sb.Append($"				INNER JOIN STOKPARAM ON STOKPARAM.ISLETME_KODU=SUBE.ISLETME_KODU\r\n");
            sb.Append($"				LEFT OUTER JOIN ESNYAPMAS ON (ESNYAPMAS.YAPKOD = SIPATRA.YAPKOD)\r\n");
            // pOrderNo and pCustomerCode already have single quotes doubled by
            // SplitConcatedOrderId, which keeps them inside the quoted literals.
            sb.Append($"				WHERE SIPATRA.FISNO = '{pOrderNo}'\r\n");
            sb.Append($"				AND SIPATRA.STHAR_CARIKOD = '{pCustomerCode}'\r\n");
            sb.Append($"			) T");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the one-order header source used with GetOrdersDetail. Its columns must stay in
        /// this order because Dapper's split points (ID, CURRENCY_NAME, CUSTOMER_ID,
        /// ORDERSTATUS_COLOR, SALESREP_ID, SHIPPINGADDRESS_ID) decide which object each column
        /// fills.
        /// </summary>
        public string GetDetailTable(string Id)
        {
            string pOrderNo = "";
            string pCustomerCode = "";
            SplitConcatedOrderId(Id, ref pOrderNo, ref pCustomerCode);
            StringBuilder sb = new StringBuilder();
            sb.Append($"(SELECT \r\n");
            // Builds the same ID format that SplitConcatedOrderId parses; changing the separator
            // here means changing it in GetTableName and SplitConcatedOrderId too.
            sb.Append($"				CONCAT(A.FATIRS_NO , '~¨' , {DBNullValue("A.CARI_KODU", "''")}) ID,\r\n");
            sb.Append($"				A.FATIRS_NO ORDERNUMBER,\r\n");
            sb.Append($"				A.TARIH ORDERDATE,\r\n");
            sb.Append($"				CASE \r\n");
            sb.Append($"					WHEN A.TIPI='2' THEN '{GetLang(544, TemelsetModule.nmFatura, true)}'		--YURT ICI\r\n");
            sb.Append($"					WHEN A.TIPI='6' THEN '{GetLang(545, TemelsetModule.nmFatura, true)}'		--YURT DISI\r\n");
            sb.Append($"				END ORDERTYPE,\r\n");
            sb.Append($"				A.ACIKLAMA DESCRIPTION,\r\n");
            sb.Append($"				A.GENELTOPLAM PRICE,\r\n");
            sb.Append($"				A.BRUTTUTAR TOTAL,\r\n");
            // DISCOUNT adds five discount columns, each given a fallback of 0 through DBNullValue.
            sb.Append($"				{DBNullValue("A.SAT_ISKT", 0)} + {DBNullValue("A.GEN_ISK1T", 0)} + {DBNullValue("A.GEN_ISK2T", 0)} +  {DBNullValue("A.GEN_ISK3T", 0)} + {DBNullValue("A.MFAZ_ISKT", 0)} DISCOUNT,\r\n");
            // A negative FAT_ALTM2 is counted toward VAT, while a non-negative one goes to COST.
            // With KDV 18, FAT_ALTM1 10, FAT_ALTM3 2 and FAT_ALTM2 -5, VATTOTAL is 13 and COST 12.
            // With FAT_ALTM2 5 they are 18 and 17.
            sb.Append($"                A.KDV + (CASE WHEN {DBNullValue("FAT_ALTM2", 0)} < 0 THEN {DBNullValue("FAT_ALTM2", 0)} ELSE 0 END) VATTOTAL,\r\n");
            sb.Append($"                {DBNullValue("A.F_YEDEK3", 0)} ADDITIONALTAX,\r\n");
            sb.Append($"				{DBNullValue("FAT_ALTM1", 0)} + {DBNullValue("FAT_ALTM3", 0)} + (CASE WHEN {DBNullValue("FAT_ALTM2", 0)} < 0 THEN 0 ELSE {DBNullValue("FAT_ALTM2", 0)} END) COST,\r\n");
            sb.Append($"				A.GENELTOPLAM AMOUNTPAYABLE,\r\n");
            sb.Append($"				C.DOVIZ_ISIM CURRENCY_NAME,\r\n");
            sb.Append($"				C.DOVIZ_ISOCODE CURRENCY_TYPE,\r\n");
            sb.Append($"				C.DOVIZ_SYMBOL CURRENCY_SIGN,\r\n");
            sb.Append($"				B.CARI_KOD CUSTOMER_ID ,\r\n");
            sb.Append($"				B.CARI_KOD CUSTOMER_CODE,\r\n");
            sb.Append($"				B.CARI_ISIM CUSTOMER_TITLE,\r\n");
            // TIPI 2 or 6 and anything not equal to 1 are green; only TIPI 1 is red.
            sb.Append($"				CASE \r\n");
            sb.Append($"					WHEN (A.TIPI = 2 OR A.TIPI=6) THEN '#008000' --Green\r\n");
            sb.Append($"					WHEN A.TIPI = 1 THEN '#FF0000' --red \r\n");
            sb.Append($"					ELSE '#008000' --green\r\n");
            sb.Append($"				END ORDERSTATUS_COLOR,\r\n");
            sb.Append($"				0 ORDERSTATUS_ACTION, --0/Silinebilir >> 1/Guncellenebilir >> 2/EditEdilemez -- Ilk asamada hepsini 0 olarak gondereceğiz.\r\n");
            sb.Append($"				NULL ORDERSTATUS_DESCRIPTION,\r\n");
            sb.Append($"				A.PLA_KODU SALESREP_ID,\r\n");
            sb.Append($"				A.PLA_KODU SALESREP_CODE,\r\n");
            sb.Append($"				D.PLASIYER_ACIKLAMA SALESREP_NAME,\r\n");
            sb.Append($"				NULL SALESREP_SURNAME,\r\n");
            // When a separate delivery account CARI_KOD2 is present, its code, label and CASABIT
            // address (alias E) are used; otherwise the ordering account and its own address are.
            sb.Append($"				CASE WHEN CARI_KOD2 IS NOT NULL THEN A.CARI_KOD2 ELSE A.CARI_KODU END SHIPPINGADDRESS_ID,\r\n");
            sb.Append($"				CASE WHEN CARI_KOD2 IS NOT NULL THEN '{GetLang(2682, TemelsetModule.nmFatura, true)}' ELSE '{GetLang(1562, TemelsetModule.nmCari, true)}' END SHIPPINGADDRESS_TYPE,\r\n");
            sb.Append($"				NULL SHIPPINGADDRESS_LATITUDE,\r\n");
            sb.Append($"				NULL SHIPPINGADDRESS_LONGITUDE,\r\n");
            sb.Append($"				CASE WHEN CARI_KOD2 IS NOT NULL THEN E.CARI_ADRES ELSE B.CARI_ADRES END SHIPPINGADDRESS_DESCRIPTION\r\n");
            sb.Append($"			FROM SIPAMAS A {TableNoLock()}\r\n");
            sb.Append($"			INNER JOIN CASABIT B {TableNoLock()} ON (A.CARI_KODU = B.CARI_KOD)\r\n");
            // The join condition references only C, so every order row pairs with the same
            // currency row(s) whose NETSISSIRA is 0.
            sb.Append($"			LEFT OUTER JOIN {DBTableName("DORLEVEL", "TBLDOVIZSYMBOL")} C ON (C.NETSISSIRA = 0)\r\n");
            sb.Append($"			LEFT OUTER JOIN CARIPLASIYER D ON (D.PLASIYER_KODU = A.PLA_KODU)\r\n");
            sb.Append($"			LEFT OUTER JOIN CASABIT E {TableNoLock()} ON (A.CARI_KOD2 = E.CARI_KOD)\r\n");

            sb.Append($"			WHERE A.FATIRS_NO = '{pOrderNo}' AND A.CARI_KODU = '{pCustomerCode}' ) T ");

            return sb.ToString();
        }

        /// <summary>
        /// Reverses the ID built in GetTableName and GetDetailTable. "S1~¨C'9" gives pOrderNo "S1"
        /// and pCustomerCode "C''9", with quotes doubled for use inside SQL literals. Input with no
        /// separator, or more than one, leaves both refs unchanged. A null id throws
        /// NullReferenceException at Split.
        /// </summary>
        private void SplitConcatedOrderId(string id, ref string pOrderNo, ref string pCustomerCode)
        {
            string[] arr = id.Split(new string[] { "~¨" }, StringSplitOptions.None);
            if (arr.Length == 2)
            {
                pOrderNo = arr[0].Replace("'", "''");
                pCustomerCode = arr[1].Replace("'", "''");
            }
        }

        /// <summary>
        /// Overrides the base table name with a derived table over SIPAMAS and CASABIT so list
        /// queries read computed columns. Column order must match the split points used in
        /// GetOrders.
        /// </summary>
        public override string GetTableName()
		{
            StringBuilder sb = new StringBuilder();
			sb.Append($"(SELECT \r\n");
			// An empty CARI_KODU fallback keeps the ID as order number plus separator, so
			// SplitConcatedOrderId still finds two parts.
			sb.Append($"					CONCAT(A.FATIRS_NO , '~¨' , {DBNullValue("A.CARI_KODU", "''")}) ID,\r\n");
			sb.Append($"					A.FATIRS_NO ORDERNUMBER,\r\n");
			sb.Append($"					A.TARIH ORDERDATE,\r\n");
			sb.Append($"					CASE \r\n");
			sb.Append($"						WHEN A.TIPI='2' THEN '{GetLang(544, TemelsetModule.nmFatura, true)}'		--YURT ICI\r\n");
			sb.Append($"						WHEN A.TIPI='6' THEN '{GetLang(545, TemelsetModule.nmFatura, true)}'		--YURT DISI\r\n");
			sb.Append($"					END ORDERTYPE,\r\n");
			sb.Append($"					A.GENELTOPLAM PRICE,\r\n");
			sb.Append($"					C.DOVIZ_ISIM CURRENCY_NAME,\r\n");
			sb.Append($"					C.DOVIZ_ISOCODE CURRENCY_TYPE,\r\n");
			sb.Append($"					C.DOVIZ_SYMBOL CURRENCY_SIGN,\r\n");
			sb.Append($"					B.CARI_KOD CUSTOMER_ID ,\r\n");
			sb.Append($"					B.CARI_KOD CUSTOMER_CODE,\r\n");
			sb.Append($"					B.CARI_ISIM CUSTOMER_TITLE,\r\n");
			sb.Append($"					CASE \r\n");
			sb.Append($"						WHEN (A.TIPI = 2 OR A.TIPI=6) THEN '#008000' --green\r\n");
			sb.Append($"						WHEN A.TIPI = 1 THEN '#FF0000' --red\r\n");
			sb.Append($"						ELSE '#008000' --green\r\n");
			sb.Append($"					END ORDERSTATUS_COLOR,\r\n");
			sb.Append($"					0 ORDERSTATUS_ACTION, --0/Silinebilir >> 1/Guncellenebilir >> 2/EditEdilemez -- Ilk asamada hepsini 0 olarak gondereceğiz.\r\n");
			sb.Append($"					NULL ORDERSTATUS_DESCRIPTION\r\n");
			sb.Append($"				FROM SIPAMAS A {TableNoLock()}\r\n");
			sb.Append($"					INNER JOIN CASABIT B {TableNoLock()} ON (A.CARI_KODU = B.CARI_KOD)\r\n");
			sb.Append($"					LEFT OUTER JOIN {DBTableName("DORLEVEL","TBLDOVIZSYMBOL")} C ON (C.NETSISSIRA = 0)) T");
			return sb.ToString();
		}

		/// <summary>
		/// Runs a caller-built query that must expose the columns of GetTableName in that order.
		/// Each row is split at ID, CURRENCY_NAME, CUSTOMER_ID and ORDERSTATUS_COLOR into Order,
		/// Currency, OrderCustomer and OrderStatus, and the last three are attached to the Order.
		/// </summary>
		public IEnumerable<Order> GetOrders(string query) { 

			IEnumerable<Order> result = null;
			try
			{
				using(IDbConnection conn = CreateConnection())
				{
					conn.Open();
                    // Session context is per connection, so these values must be set after Open
                    // and before the main query on this same connection. SQL reading
                    // SESSION_CONTEXT then sees the current user, group and branch.
                    var setDorlevelSessionInfoResult = conn.QueryMultiple(@"EXEC sp_set_session_context 'DORLEVEL_USER_ID', @DorlevelUserId; 
                    EXEC sp_set_session_context 'DORLEVEL_GROUP_ID', @DorlevelUserGrp;
                    EXEC sp_set_session_context 'DORLEVEL_BRANCH_ID', @BranchId;", GetSessionContextParameters());
                    // Reads from the reader returned by QueryMultiple before the main query runs
                    // on the same connection.
                    var setDorlevelSessionInfo = setDorlevelSessionInfoResult.Read<string>().SingleOrDefault();

                    // buffered is true, so all rows are read into memory before the using block
                    // disposes the connection. That keeps the returned sequence usable after this
                    // method returns.
                    result = conn.Query<Order, Currency, OrderCustomer, OrderStatus, Order>(query, (ord, cur, cus, os) => { ord.currency = cur; ord.customer = cus; ord.orderStatus = os; return ord; }, null, null, true, "ID,CURRENCY_NAME,CUSTOMER_ID,ORDERSTATUS_COLOR");
				}
			} 
			catch (Exception ex)
			{
				// Rethrows with the original stack trace, so errors reach the caller unchanged and
				// result is returned only on success.
				throw;
			}
			return result;
		}


		/// <summary>
		/// Same flow as GetOrders for the GetDetailTable shape, with two more split points.
		/// SALESREP_ID starts SalesRep and SHIPPINGADDRESS_ID starts ShippingAddress, both attached
		/// to the OrderDetail.
		/// </summary>
		public IEnumerable<OrderDetail>? GetOrdersDetail(string query)
		{
			IEnumerable<OrderDetail> result = null;
			try
			{
				using (IDbConnection conn = CreateConnection())
				{
					conn.Open();
					var setDorlevelSessionInfoResult = conn.QueryMultiple(@"EXEC sp_set_session_context 'DORLEVEL_USER_ID', @DorlevelUserId; 
                    EXEC sp_set_session_context 'DORLEVEL_GROUP_ID', @DorlevelUserGrp;
                    EXEC sp_set_session_context 'DORLEVEL_BRANCH_ID', @BranchId;", GetSessionContextParameters());
					var setDorlevelSessionInfo = setDorlevelSessionInfoResult.Read<string>().SingleOrDefault();

                    // Each row yields one OrderDetail. A query built from GetDetailTable returns
                    // one row per currency row matched by the constant join.
                    result = conn.Query<OrderDetail, Currency, OrderCustomer, OrderStatus, SalesRep, ShippingAddress, OrderDetail>(query,
					(od, cur, cus, ost, srep, sadr) =>
					{
						od.currency = cur;
						od.customer = cus;
						od.orderStatus = ost;
						od.salesRep = srep;
						od.shippingAddress = sadr;

						return od;
					}, null, null, true, "ID,CURRENCY_NAME,CUSTOMER_ID,ORDERSTATUS_COLOR,SALESREP_ID,SHIPPINGADDRESS_ID");
				}
			}
			catch (Exception ex)
			{
				throw;
			}
			return result;
		}

		private object GetSessionContextParameters()
		{
			return new
			{
				DorlevelUserId = Convert.ToString(_DorlevelSessionInfo.DorlevelUserId),
				DorlevelUserGrp = Convert.ToString(_DorlevelSessionInfo.Dorlevel_UserGrp),
				BranchId = Convert.ToString(_DorlevelSessionInfo.BranchId)
			};
		}

		#endregion

	}
}
