/*
 * Builds and runs daily sale and purchasing totals for orders or invoices. GetDailyTable returns
 * the SQL text, and SummaryDaily runs it on one connection after setting session context from
 * _DorlevelSessionInfo, splitting each row into a SummaryInfo with Sale, Purchasing and Currency
 * parts, so the column order in the SQL must match the split list.
 */
using Dapper;
using TalroVia.Helpers;
using TalroVia.Interfaces;
using TalroVia.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TalroVia.Repositories
{
    public class SummaryRepository : GenericRepository<SummaryInfo>, ISummaryRepository
    {
        public SummaryRepository() : base()
        {
        }

        /// <summary>
        /// Type matches order or invoice in any letter case; other values give an empty string, and
        /// a null Type throws at ToLowerInvariant.
        /// </summary>
        public string GetDailyTable(string Type)
        {
            var today = DBToDate(DateTime.Today, false);
            if (Type.ToLowerInvariant().Equals("order"))
            {
                // Rows are counted and totalled by FTIRSIP: today's rows coded 6, 6 and 7 with
                // GENELTOPLAM 100, 50 and 30 give SALE_QUANTITY 2, SALE_PRICE 150,
                // PURCHASING_QUANTITY 1 and PURCHASING_PRICE 30. The currency join tests only
                // NETSISSIRA = 0, so each group takes that currency row, and with GROUP BY a day
                // without documents yields no row rather than zeros.
                return 
                    $@"SELECT
                        'Order' TYPE,
                        SUM(CASE WHEN A.FTIRSIP = '6' THEN 1 ELSE 0 END) SALE_QUANTITY,
                        SUM(CASE WHEN A.FTIRSIP = '6' THEN A.GENELTOPLAM ELSE 0 END) SALE_PRICE,
                        '{GetLang(2138, TemelsetModule.nmCari, true)}' SALE_UNIT,
                        SUM(CASE WHEN A.FTIRSIP = '7' THEN 1 ELSE 0 END) PURCHASING_QUANTITY,
                        SUM(CASE WHEN A.FTIRSIP = '7' THEN A.GENELTOPLAM ELSE 0 END) PURCHASING_PRICE,
                        '{GetLang(2138, TemelsetModule.nmCari, true)}' PURCHASING_UNIT,
                        B.DOVIZ_ISIM CURRENCY_NAME,
                        B.DOVIZ_ISOCODE CURRENCY_TYPE,
                        B.DOVIZ_SYMBOL CURRENCY_SIGN
                    FROM SIPANA A {TableNoLock()}
                    LEFT OUTER JOIN {DBTableName("DORLEVEL", "TBLDOVIZSYMBOL")} B ON (B.NETSISSIRA = 0)
                    WHERE (FTIRSIP = '6' OR FTIRSIP = '7') 
                    AND (TARIH = {today})  
                    GROUP BY B.DOVIZ_ISIM, B.DOVIZ_ISOCODE, B.DOVIZ_SYMBOL";
            }
            // Same shape over FATANAICM, with codes 1 and 2 in place of 6 and 7.
            if (Type.ToLowerInvariant().Equals("invoice"))
            {
                return 
                    $@"SELECT
                        'Invoice' TYPE,
                        SUM(CASE WHEN A.FTIRSIP = '1' THEN 1 ELSE 0 END) SALE_QUANTITY,
                        SUM(CASE WHEN A.FTIRSIP = '1' THEN A.GENELTOPLAM ELSE 0 END) SALE_PRICE,
                        '{GetLang(2138, TemelsetModule.nmCari, true)}' SALE_UNIT,
                        SUM(CASE WHEN A.FTIRSIP = '2' THEN 1 ELSE 0 END) PURCHASING_QUANTITY,
                        SUM(CASE WHEN A.FTIRSIP = '2' THEN A.GENELTOPLAM ELSE 0 END) PURCHASING_PRICE,
                        '{GetLang(2138, TemelsetModule.nmCari, true)}' PURCHASING_UNIT,
                        B.DOVIZ_ISIM CURRENCY_NAME,
                        B.DOVIZ_ISOCODE CURRENCY_TYPE,
                        B.DOVIZ_SYMBOL CURRENCY_SIGN
                    FROM FATANAICM A {TableNoLock()}
                    LEFT OUTER JOIN {DBTableName("DORLEVEL", "TBLDOVIZSYMBOL")} B ON (B.NETSISSIRA = 0)
                    WHERE (FTIRSIP = '1' OR FTIRSIP = '2') 
                    AND (TARIH = {today})
                    GROUP BY B.DOVIZ_ISIM, B.DOVIZ_ISOCODE, B.DOVIZ_SYMBOL";
            }
            return "";
        }

        public IEnumerable<SummaryInfo> SummaryDaily(string query)
        {
            IEnumerable<SummaryInfo> tableData = null;
            try
            {
                using (IDbConnection dbConn = CreateConnection())
                {
                    dbConn.Open();
                    // SQL Server session context lasts only for the session that set it, so these
                    // values must be set on this same open connection before the main query.
                    var result = dbConn.QueryMultiple($@"EXEC sp_set_session_context 'DORLEVEL_USER_ID', '{_DorlevelSessionInfo.DorlevelUserId}'; 
                    EXEC sp_set_session_context 'DORLEVEL_GROUP_ID', '{_DorlevelSessionInfo.Dorlevel_UserGrp}';
                    EXEC sp_set_session_context 'DORLEVEL_BRANCH_ID', '{_DorlevelSessionInfo.BranchId}';");

                    var context = result.Read<string>().SingleOrDefault();

                    // Sale starts at SALE_QUANTITY, Purchasing at PURCHASING_QUANTITY and Currency
                    // at CURRENCY_NAME, so SALE_UNIT lands in Sale and PURCHASING_UNIT in
                    // Purchasing.
                    var _query = dbConn.Query<SummaryInfo, Sale, Purchasing, Currency, SummaryInfo>($@"{query}",
                        map: (si, s, p, c) =>
                        {
                            si.Sale = s;
                            si.Purchasing = p;
                            si.Currency = c;
                            return si;
                        }, splitOn: "TYPE,SALE_QUANTITY,PURCHASING_QUANTITY,CURRENCY_NAME");

                    return _query;
                }
            }
            catch (Exception)
            {
                throw;
            }
            // Any exception passes on to the caller.
            return tableData;
        }
    }
}
