/*
 * Builds SQL text for customer account lists, a single account's detail and its transaction
 * history, and runs caller-supplied SQL through Dapper into Customer, CustomerDetail and
 * CustomerTransaction objects. Each of the three builders returns a parenthesized derived table
 * aliased T, with labels from GetLang inlined as string literals and base-class helpers such as
 * TableNoLock, DBToDate, DBNullValue and DBTopRows supplying the varying SQL fragments. Each query
 * method opens a connection and stores the session's user, group and branch ids as SQL Server
 * session context on it. It then runs the query on that same connection and splits every row into
 * nested objects at fixed column names. Those splitOn lists name columns the builders emit, so
 * reordering or renaming builder columns changes how rows split.
 */
using System;
using TalroVia.Helpers;
using TalroVia.Interfaces;
using System.Collections.Generic;
using System.Data;
using Dapper;
using TalroVia.Models;
using System.Linq;

namespace TalroVia.Repositories
{
    /// <summary>
    /// Customers
    /// </summary>
    public class CustomersRepository : GenericRepository<Customer>, ICustomersRepository
    {
        public CustomersRepository() : base()
        {
        }

        /// <summary>
        /// Returns a derived table of one account's movements, filtered by PeriodType. The first
        /// columns through BRANCHCODE fill CustomerTransaction, CURRENCY_NAME to CURRENCY_SIGN fill
        /// Currency, and DOCUMENT_ID onward fill NetDocument, matching the splitOn used in
        /// GetCustomersTransactions.
        /// </summary>
        public string GetTransactionsTable(string Id, TransactionsPeriod PeriodType)
        {
            // Doubles single quotes so the code stays inside the quoted literal of the WHERE
            // clause, e.g. AB'C becomes AB''C; a null Id stays null and interpolates as nothing.
            Id = Id?.Replace("'", "''");

            string SQL = "(SELECT ";
            // For Last10 the main select is opened as an inner query so it can be sorted and cut
            // to ten rows before being wrapped; DBTopRows is called here and again at the order
            // and where positions with the same count.
            if (PeriodType == TransactionsPeriod.Last10)
            {
                SQL += "* FROM (SELECT " +
                    DBTopRows(10, TopRowPos.trpSelect);
            }

            // PRICE takes BORC when it is positive, else ALACAK, and ACTIVITYTYPE records which
            // one was used: BORC 150 gives PRICE 150 and type 0, BORC 0 with ALACAK 80 gives PRICE
            // 80 and type 1. The movement-type CASE appears twice, once as TRANSACTIONTYPE and
            // once as DOCUMENT_TYPE for the document part. The currency join is on C.NETSISSIRA =
            // 0 only, so every movement gets the same currency row regardless of the account.
            SQL += $"A.INC_KEY_NUMBER ID,	" +
                    $"A.CARI_KOD CODE," +
                    $"B.CARI_ISIM TITLE," +
                    $"A.TARIH TRANSACTIONDATE," +
                    $"CASE " +
                    $"	WHEN A.HAREKET_TURU='A' THEN '{GetLang(487, TemelsetModule.nmCari, true)}'" +

                    $"	WHEN A.HAREKET_TURU='B' THEN '{GetLang(488, TemelsetModule.nmCari, true)}'" +
                    $"	WHEN A.HAREKET_TURU='C' THEN '{GetLang(489, TemelsetModule.nmCari, true)}'" +
                    $"	WHEN A.HAREKET_TURU='D' THEN '{GetLang(490, TemelsetModule.nmCari, true)}'" +
                    $"	WHEN A.HAREKET_TURU='E' THEN '{GetLang(491, TemelsetModule.nmCari, true)}'" +
                    $"	WHEN A.HAREKET_TURU='F' THEN '{GetLang(492, TemelsetModule.nmCari, true)}'" +
                    $"	WHEN A.HAREKET_TURU='G' THEN '{GetLang(493, TemelsetModule.nmCari, true)}'" +
                    $"	WHEN A.HAREKET_TURU='H' THEN '{GetLang(494, TemelsetModule.nmCari, true)}'" +
                    $"	WHEN A.HAREKET_TURU='I' THEN '{GetLang(495, TemelsetModule.nmCari, true)}'" +
                    $"	WHEN A.HAREKET_TURU='J' THEN '{GetLang(496, TemelsetModule.nmCari, true)}'" +
                    $"	WHEN A.HAREKET_TURU='K' THEN '{GetLang(497, TemelsetModule.nmCari, true)}'" +
                    $"	WHEN A.HAREKET_TURU='L' THEN '{GetLang(498, TemelsetModule.nmCari, true)}'" +
                    $"END TRANSACTIONTYPE," +

                    $"A.VADE_TARIHI EXPIRYDATE," +
                    $"CASE WHEN A.BORC > 0 THEN A.BORC ELSE A.ALACAK END PRICE," +
                    $"CASE WHEN A.BORC > 0 THEN 0 ELSE 1 END ACTIVITYTYPE," +
                    $"A.ACIKLAMA DESCRIPTION," +
                    $"CONCAT('{GetLang(1027, TemelsetModule.nmUretim, true)}' , ': ' , {DBCASTVARCHAR("A.SUBE_KODU", 5)}) BRANCHCODE," +
                    $"C.DOVIZ_ISIM CURRENCY_NAME," +
                    $"C.DOVIZ_ISOCODE CURRENCY_TYPE," +
                    $"C.DOVIZ_SYMBOL CURRENCY_SIGN," +
                    $"{DBNullValue("A.ENT_REF_KEY", "''")} DOCUMENT_ID," +
                    $"A.BELGE_NO DOCUMENT_NO," +

                    $"CASE " +
                    $"	WHEN A.HAREKET_TURU='A' THEN '{GetLang(487, TemelsetModule.nmCari, true)}'" +
                    $"	WHEN A.HAREKET_TURU='B' THEN '{GetLang(488, TemelsetModule.nmCari, true)}'" +
                    $"	WHEN A.HAREKET_TURU='C' THEN '{GetLang(489, TemelsetModule.nmCari, true)}'" +
                    $"	WHEN A.HAREKET_TURU='D' THEN '{GetLang(490, TemelsetModule.nmCari, true)}'" +
                    $"	WHEN A.HAREKET_TURU='E' THEN '{GetLang(491, TemelsetModule.nmCari, true)}'" +
                    $"	WHEN A.HAREKET_TURU='F' THEN '{GetLang(492, TemelsetModule.nmCari, true)}'" +
                    $"	WHEN A.HAREKET_TURU='G' THEN '{GetLang(493, TemelsetModule.nmCari, true)}'" +
                    $"	WHEN A.HAREKET_TURU='H' THEN '{GetLang(494, TemelsetModule.nmCari, true)}'" +
                    $"	WHEN A.HAREKET_TURU='I' THEN '{GetLang(495, TemelsetModule.nmCari, true)}'" +
                    $"	WHEN A.HAREKET_TURU='J' THEN '{GetLang(496, TemelsetModule.nmCari, true)}'" +
                    $"	WHEN A.HAREKET_TURU='K' THEN '{GetLang(497, TemelsetModule.nmCari, true)}'" +
                    $"	WHEN A.HAREKET_TURU='L' THEN '{GetLang(498, TemelsetModule.nmCari, true)}'" +
                    $"END DOCUMENT_TYPE" +
                    $"	FROM CAHAR A {TableNoLock()}" +
                    $"	INNER JOIN CASABIT B {TableNoLock()} ON (A.CARI_KOD = B.CARI_KOD)" +
                    $"	LEFT OUTER JOIN {DBTableName("DORLEVEL", "TBLDOVIZSYMBOL")} C ON (C.NETSISSIRA = 0)	" +
                    $"	WHERE A.CARI_KOD = '{Id}'";

            // Today keeps only rows dated today; Weekly, HalfMonth and Monthly keep rows from the
            // period start up to today, both ends inclusive. Last10 and any other value add no
            // date filter.
            if (PeriodType == TransactionsPeriod.Today)
            {
                SQL += " AND A.TARIH = " + DBToDate(System.DateTime.Today, false);
            }
            else if (PeriodType == TransactionsPeriod.Weekly || PeriodType == TransactionsPeriod.HalfMonth || PeriodType == TransactionsPeriod.Monthly)
            {
                // The start date comes from GetStartDateOfTransactionsPeriod applied to today's
                // date, so the window always ends today.
                SQL += " AND A.TARIH <= " + DBToDate(System.DateTime.Today, false) + " AND A.TARIH >= " + DBToDate(UtilityExtentions.GetStartDateOfTransactionsPeriod(System.DateTime.Today, PeriodType), false);
            }


            // Closes the Last10 inner query: newest dates first, limited to ten, and aliased A
            // before the outer T wrapper is added.
            if (PeriodType == TransactionsPeriod.Last10)
            {
                SQL += "ORDER BY A.TARIH DESC\r\n" +
                    DBTopRows(10, TopRowPos.trpOrder) + ") A WHERE 1=1 " +
                    DBTopRows(10, TopRowPos.trpWhere);
            }

            // Every variant ends as a derived table aliased T, which the caller can select from.
            SQL += ") T";

            return SQL;
        }

        /// <summary>
        /// Returns a derived table describing one account, with columns grouped for the four-way
        /// split in GetCustomersDetail: account fields from ID, currency from CURRENCY_NAME, a
        /// single communication from COMMUNICATION_ID and risk from RISK_ASSIGNEDLIMIT.
        /// </summary>
        public string GetDetailTable(string Id)
        {
            // Quote doubling as in GetTransactionsTable; the escaped Id is embedded in the main
            // WHERE and in three subqueries.
            Id = Id?.Replace("'", "''");

            // Today's date is formatted once and reused in the D filter and the INTERNALCARISKBUL
            // call, so both compare against the same day.
            string today = DBToDate(System.DateTime.Today, false);

            //genel bilgiler
            string SQL = $"(SELECT " +
                    $"		A.CARI_KOD ID," +
                    $"		A.CARI_KOD CODE," +
                    $"		A.CARI_ISIM TITLE," +
                    $"		CASE" +
                    $"			WHEN A.CARI_TIP = 'A' THEN '{GetLang(325, TemelsetModule.nmCari, true)}'	--ALICI\r\n" +
                    $"			WHEN A.CARI_TIP = 'S' THEN '{GetLang(326, TemelsetModule.nmCari, true)}'	--SATICI\r\n" +
                    $"			WHEN A.CARI_TIP = 'T' THEN '{GetLang(2203, TemelsetModule.nmCari, true)}'	--TOPTANCI\r\n" +
                    $"			WHEN A.CARI_TIP = 'K' THEN '{GetLang(1946, TemelsetModule.nmCari, true)}'	--KEFIL\r\n" +
                    $"			WHEN A.CARI_TIP = 'M' THEN '{GetLang(2240, TemelsetModule.nmCari, true)}'	--MUSTAHSIL\r\n" +
                    $"			WHEN A.CARI_TIP = 'D' THEN '{GetLang(327, TemelsetModule.nmCari, true)}'	--DIGER\r\n" +
                    $"			WHEN A.CARI_TIP = 'I' THEN '{GetLang(2606, TemelsetModule.nmCari, true)}'	--IHR/ITH KOMISYONCU\r\n" +
                    $"			WHEN A.CARI_TIP = 'V' THEN '{GetLang(2895, TemelsetModule.nmCari, true)}' 	--AVUKAT\r\n" +
                    $"		END ACCOUNTTYPE," +
                    $"		CASE WHEN B.TCKIMLIKNO IS NOT NULL THEN 'true' ELSE 'false' END ISPERSONCOMPANY," +
                    $"		A.VERGI_DAIRESI TAXOFFICE," +
                    $"		A.VERGI_NUMARASI TAXNO," +
                    $"		B.TCKIMLIKNO TCKN," +
                    $"		CASE WHEN D.EFAT_COUNT> 0 THEN 'true' ELSE 'false' END EINVOICE," +
                    $"		CASE WHEN E.EIRS_COUNT> 0 THEN 'true' ELSE 'false' END EDISPATCH," +
                    $"		CASE " +
                    $"			WHEN A.ODEMETIPI = '0' THEN '{GetLang(1781, TemelsetModule.nmCari, true)}'	--ALICI\r\n" +
                    $"			WHEN A.ODEMETIPI = '1' THEN '{GetLang(1438, TemelsetModule.nmCari, true)}'	--SATICI\r\n" +
                    $"			WHEN A.ODEMETIPI = '2' THEN '{GetLang(1439, TemelsetModule.nmCari, true)}'	--TOPTANCI\r\n" +
                    $"		END PAYMENTTYPE," +
                    $"		{DBNullValue("A.CM_BORCT", 0)} DEBT," +
                    $"		{DBNullValue("A.CM_ALACT", 0)} RECEIVABLE," +
                    $"		{DBNullValue("A.CM_BORCT", 0)} - {DBNullValue("A.CM_ALACT", 0)} BALANCE," +
                    $"		C.DOVIZ_ISIM CURRENCY_NAME," +
                    $"		C.DOVIZ_ISOCODE CURRENCY_TYPE," +
                    $"		C.DOVIZ_SYMBOL CURRENCY_SIGN," +
                    $"		A.CARI_KOD COMMUNICATION_ID," +
                    $"		'{GetLang(2352, TemelsetModule.nmCari, true)}' COMMUNICATION_TYPE," +
                    $"		NULL COMMUNICATION_LATITUDE," +
                    $"		NULL COMMUNICATION_LONGITUDE," +
                    $"		A.CARI_ADRES COMMUNICATION_ADDRESS," +
                    $"		A.POSTAKODU COMMUNICATION_POSTCODE," +
                    $"		NULL COMMUNICATION_EINVOICE," +
                    $"		NULL COMMUNICATION_EDISPATCH," +
                    $"		A.CARI_TEL COMMUNICATION_TELEPHONE," +
                    $"		A.FAX COMMUNICATION_FAX," +
                    $"		A.EMAIL COMMUNICATION_EMAIL," +
                    $"		A.WEB COMMUNICATION_WEBSITE," +
                    $"		F.ATANANLIMIT RISK_ASSIGNEDLIMIT," +
                    $"		F.KULLANILAN_RISK RISK_ACTIVELYUSEDLIMIT," +
                    $"		F.KALAN_RISK RISK_AVAILABLELIMIT" +
                    $"	FROM CASABIT A" +
                    $"		INNER JOIN CASABITEK B WITH(NOLOCK) ON (A.CARI_KOD = B.CARI_KOD)" +
                    $"	LEFT OUTER JOIN {DBTableName("DORLEVEL", "TBLDOVIZSYMBOL")} C ON (C.NETSISSIRA = 0)" +
                    $"	LEFT OUTER JOIN" +
                    $"	(" +
                    $"		SELECT COUNT(*) EFAT_COUNT FROM CASABIT AA WITH(NOLOCK) " +
                    $"		INNER JOIN {DBTableName("DORLEVEL", "TBLEFATCARI")} BB ON (AA.VERGI_NUMARASI = BB.IDENTIFIER)" +
                    $"		WHERE AA.CARI_KOD = '{Id}'" +
                    $"		AND BB.AKTIF = 'E'" +
                    $"		AND BB.TARIH >= {today}" +
                    $"	) D ON (1=1)" +
                    $"	LEFT OUTER JOIN " +
                    $"	(" +
                    $"		SELECT COUNT(*) EIRS_COUNT FROM CASABIT AA WITH(NOLOCK) " +
                    $"		INNER JOIN {DBTableName("DORLEVEL", "TBLEIRSCARI")} BB ON (AA.VERGI_NUMARASI = BB.IDENTIFIER)" +
                    $"		WHERE AA.CARI_KOD = '{Id}'" +
                    $"		AND BB.AKTIF = 'E'" +
                    $"	) E ON (1=1)" +
                    $"	LEFT OUTER JOIN" +
                    $"	(" +
                    $"		SELECT " +
                    $"			CARI_KOD," +
                    $"			{DBNullValue("CARISK.RISKLIMITI", 0)} + {DBNullValue("CARISK.TEMINATI", 0)} ATANANLIMIT, " +
                    $"			{DBNullValue("TOPLAM", 0)} + {DBNullValue("CHK", 0)} + {DBNullValue("SVK", 0)} + {DBNullValue("YUK", 0)} + {DBNullValue("SIP", 0)} + {DBNullValue("IRS", 0)} + {DBNullValue("SCR", 0)} + {DBNullValue("SAR", 0)} + {DBNullValue("CCR", 0)} + {DBNullValue("CAR", 0)} KULLANILAN_RISK," +
                    $"			{DBNullValue("CARISK.RISKLIMITI", 0)} + {DBNullValue("CARISK.TEMINATI", 0)} - ({DBNullValue("TOPLAM", 0)} + {DBNullValue("CHK", 0)} + {DBNullValue("SVK", 0)} + {DBNullValue("YUK", 0)} + {DBNullValue("SIP", 0)} + {DBNullValue("IRS", 0)} + {DBNullValue("SCR", 0)} + {DBNullValue("SAR", 0)} + {DBNullValue("CCR", 0)} + {DBNullValue("CAR", 0)}) KALAN_RISK" +
                    $"		FROM CASABIT {TableNoLock()}" +
                    $"		LEFT OUTER JOIN CARISK WITH(NOLOCK) ON (CASABIT.CARI_KOD=CARISK.CARIKOD)" +
                    $"		CROSS APPLY {DBTableSchemaPrefix()}INTERNALCARISKBUL('H','ALL',CASABIT.CARI_KOD, {today}, NULL , NULL )" +
                    $"		WHERE CARI_KOD = '{Id}'	" +
                    $"	) F ON (1=1)" +
                    $"	WHERE A.CARI_KOD = '{Id}') T";

            // The string opens with "(SELECT" and ends with ") T", like the other builders.
            return SQL;
        }


        /// <summary>
        /// Returns the account list as a derived table in the shape GetCustomers splits: account
        /// fields from ID, currency from CURRENCY_NAME, communication from COMMUNICATION_ID.
        /// </summary>
        public override string GetTableName()
        {
            // Here DEBT is the net value CM_BORCT minus CM_ALACT with nulls as 0, the value
            // GetDetailTable calls BALANCE. The communication columns come from the account's own
            // address, phone, fax, email and web fields, with COMMUNICATION_TYPE set to a fixed
            // GetLang label and coordinates left NULL.
            return $"(SELECT " +
                $"A.CARI_KOD ID," +
                $"A.CARI_KOD CODE," +
                $"A.CARI_ISIM TITLE," +
                $"CASE " +

                $"	WHEN A.CARI_TIP = 'A' THEN '{GetLang(325, TemelsetModule.nmCari, true)}'	--ALICI\r\n" +
                $"	WHEN A.CARI_TIP = 'S' THEN '{GetLang(326, TemelsetModule.nmCari, true)}'	--SATICI\r\n" +
                $"	WHEN A.CARI_TIP = 'T' THEN '{GetLang(2203, TemelsetModule.nmCari, true)}'	--TOPTANCI\r\n" +
                $"	WHEN A.CARI_TIP = 'K' THEN '{GetLang(1946, TemelsetModule.nmCari, true)}'	--KEFIL\r\n" +
                $"	WHEN A.CARI_TIP = 'M' THEN '{GetLang(2240, TemelsetModule.nmCari, true)}'	--MUSTAHSIL\r\n" +
                $"	WHEN A.CARI_TIP = 'D' THEN '{GetLang(327, TemelsetModule.nmCari, true)}'	--DIGER\r\n" +
                $"	WHEN A.CARI_TIP = 'I' THEN '{GetLang(2606, TemelsetModule.nmCari, true)}'	--IHR/ITH KOMISYONCU\r\n" +
                $"	WHEN A.CARI_TIP = 'V' THEN '{GetLang(2895, TemelsetModule.nmCari, true)}' 	--AVUKAT\r\n" +
                $"END ACCOUNTTYPE," +

                $"CASE WHEN B.TCKIMLIKNO IS NOT NULL THEN 'true' ELSE 'false' END ISPERSONCOMPANY," +

                $"{DBNullValue("A.CM_BORCT", 0)} - {DBNullValue("A.CM_ALACT", 0)} DEBT," +
                $"C.DOVIZ_ISIM CURRENCY_NAME," +
                $"C.DOVIZ_ISOCODE CURRENCY_TYPE," +
                $"C.DOVIZ_SYMBOL CURRENCY_SIGN," +
                $"A.CARI_KOD COMMUNICATION_ID," +
                $"'{GetLang(2352, TemelsetModule.nmCari, true)}' COMMUNICATION_TYPE," +
                $"NULL COMMUNICATION_LATITUDE," +
                $"NULL COMMUNICATION_LONGITUDE," +
                $"A.CARI_ADRES COMMUNICATION_ADDRESS," +
                $"A.POSTAKODU COMMUNICATION_POSTCODE," +
                $"NULL COMMUNICATION_EINVOICE," +
                $"NULL COMMUNICATION_EDISPATCH," +
                $"A.CARI_TEL COMMUNICATION_TELEPHONE," +
                $"A.FAX COMMUNICATION_FAX," +
                $"A.EMAIL COMMUNICATION_EMAIL," +
                $"A.WEB COMMUNICATION_WEBSITE" +
            $" FROM CASABIT A {TableNoLock()}" +
                $"	INNER JOIN CASABITEK B {TableNoLock()} ON (A.CARI_KOD = B.CARI_KOD)" +
            $" LEFT OUTER JOIN {DBTableName("DORLEVEL", "TBLDOVIZSYMBOL")} C ON (C.NETSISSIRA = 0)) T";
        }

        /// <summary>
        /// Runs a customer-list query and maps each row to a Customer holding its Currency and
        /// Communication.
        /// </summary>
        public IEnumerable<Customer> GetCustomers(string query)
        {

            IEnumerable<Customer> customers = null;


            try
            {
                // The connection is disposed at the end of the block; Dapper's Query buffers rows
                // by default, so the returned sequence is already filled before disposal.
                using (IDbConnection conn = CreateConnection())
                {
                    conn.Open();
                    // The session context values must be set on this same open connection before
                    // the query runs, because SQL Server keeps them per session and
                    // SESSION_CONTEXT reads made by the query see only this session's values.
                    string cmd = "EXEC sp_set_session_context 'DORLEVEL_USER_ID', @DorlevelUserId; " +
                        @"EXEC sp_set_session_context 'DORLEVEL_GROUP_ID', @DorlevelUserGrp;
                    EXEC sp_set_session_context 'DORLEVEL_BRANCH_ID', @BranchId;";

                    // Each id is passed as a parameter after being formatted as a string by
                    // interpolation.
                    var result = conn.QueryMultiple(cmd, new
                    {
                        DorlevelUserId = $"{_DorlevelSessionInfo.DorlevelUserId}",
                        DorlevelUserGrp = $"{_DorlevelSessionInfo.Dorlevel_UserGrp}",
                        BranchId = $"{_DorlevelSessionInfo.BranchId}"
                    }).Read<string>().SingleOrDefault();

                    // Dapper starts a new object at the first column named ID, then at
                    // CURRENCY_NAME, then at COMMUNICATION_ID, so the query must return columns in
                    // that order.
                    customers = conn.Query<Customer, Currency, Communication, Customer>(query, (cst, cur, com) =>
                                    {
                                        cst.currency = cur;
                                        cst.communication = com;
                                        return cst;
                                    }, splitOn: "ID,CURRENCY_NAME,COMMUNICATION_ID");
                }
            }
            catch (Exception)
            {
                // A bare throw passes the exception up unchanged, keeping its stack trace.
                throw;
            }


            return customers;
        }

        /// <summary>
        /// Runs a detail query and maps each row to a CustomerDetail with currency, a
        /// communications list and risk.
        /// </summary>
        public IEnumerable<CustomerDetail> GetCustomersDetail(string query)
        {
            IEnumerable<CustomerDetail> customerDetail = null;


            try
            {
                using (IDbConnection conn = CreateConnection())
                {
                    conn.Open();

                    // Same session context setup as GetCustomers, required before the query on
                    // this connection.
                    string cmd = "EXEC sp_set_session_context 'DORLEVEL_USER_ID', @DorlevelUserId; " +
                        @"EXEC sp_set_session_context 'DORLEVEL_GROUP_ID', @DorlevelUserGrp;
                    EXEC sp_set_session_context 'DORLEVEL_BRANCH_ID', @BranchId;";

                    var result = conn.QueryMultiple(cmd, new
                    {
                        DorlevelUserId = $"{_DorlevelSessionInfo.DorlevelUserId}",
                        DorlevelUserGrp = $"{_DorlevelSessionInfo.Dorlevel_UserGrp}",
                        BranchId = $"{_DorlevelSessionInfo.BranchId}"
                    }).Read<string>().SingleOrDefault();

                    // Rows are not grouped, so each row becomes its own CustomerDetail. The split
                    // points add RISK_ASSIGNEDLIMIT, the first risk column emitted by
                    // GetDetailTable.
                    customerDetail = conn.Query<CustomerDetail, Currency, Communication, Risk, CustomerDetail>(query, (cst, cur, com, r) =>
                                    {
                                        cst.currency = cur;
                                        // A fresh list is built per row and holds at most one
                                        // entry, added only when the mapped Communication's
                                        // isAssigned() returns true.
                                        cst.communications = new List<Communication>();
                                        if (com.isAssigned()) cst.communications.Add(com);
                                        cst.risk = r;
                                        return cst;
                                    }, splitOn: "ID,CURRENCY_NAME,COMMUNICATION_ID,RISK_ASSIGNEDLIMIT");
                }
            }
            catch (Exception)
            {
                throw;
            }


            return customerDetail;
        }

        /// <summary>
        /// Runs a transaction query and maps each row to a CustomerTransaction with its Currency
        /// and NetDocument.
        /// </summary>
        public IEnumerable<CustomerTransaction> GetCustomersTransactions(string query)
        {
            IEnumerable<CustomerTransaction> customerTransactions = null;

            try
            {
                using (IDbConnection conn = CreateConnection())
                {
                    conn.Open();

                    // Same session context setup as the other query methods, on the connection
                    // that then runs the query.
                    string cmd = "EXEC sp_set_session_context 'DORLEVEL_USER_ID', @DorlevelUserId; " +
                        @"EXEC sp_set_session_context 'DORLEVEL_GROUP_ID', @DorlevelUserGrp;
                    EXEC sp_set_session_context 'DORLEVEL_BRANCH_ID', @BranchId;";

                    var result = conn.QueryMultiple(cmd, new
                    {
                        DorlevelUserId = $"{_DorlevelSessionInfo.DorlevelUserId}",
                        DorlevelUserGrp = $"{_DorlevelSessionInfo.Dorlevel_UserGrp}",
                        BranchId = $"{_DorlevelSessionInfo.BranchId}"
                    }).Read<string>().SingleOrDefault();

                    // Splits at ID, CURRENCY_NAME and DOCUMENT_ID, the column order
                    // GetTransactionsTable produces.
                    customerTransactions = conn.Query<CustomerTransaction, Currency, NetDocument, CustomerTransaction>(query, (sd, c, d) =>
                                    {
                                        sd.currency = c;
                                        sd.document = d;
                                        // DOCUMENT_TYPE is overwritten with the row's
                                        // TRANSACTIONTYPE; in GetTransactionsTable both come from
                                        // the same CASE, so the text matches.
                                        sd.document.DOCUMENT_TYPE = sd.TRANSACTIONTYPE;
                                        return sd;
                                    }, splitOn: "ID,CURRENCY_NAME,DOCUMENT_ID");

                }
            }
            catch (Exception)
            {
                throw;
            }

            return customerTransactions;
        }
    }
}
