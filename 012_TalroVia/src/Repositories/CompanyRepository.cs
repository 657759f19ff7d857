/*
 * Builds SQL describing the current company and its bank accounts, runs that SQL and shapes the
 * flat result rows into nested CompanyInfo objects, and builds SQL listing the companies and
 * branches open to one single sign-on user. GetCompanyInfoTable only returns text, and
 * GetCompanyInfo takes such text as its query argument. Before running the query, GetCompanyInfo
 * sets session context values on the same connection. GetCompanyInfoTable picks its SQL Server or
 * Oracle syntax from ConnectionHelper.Self.DbProvider and throws NotImplementedException for
 * Postgre.
 */
using Dapper;
using MigraDoc.DocumentObjectModel;
using TalroVia.Helpers;
using TalroVia.Interfaces;
using TalroVia.Models;
using TalroVia.Models.DTOs;
using System.Collections;
using System.Data;
using System.Text;


namespace TalroVia.Repositories
{
    /// <summary>
    /// Repository for Company that adds company-info and company-list queries on top of
    /// GenericRepository; the constructor only defers to the base constructor.
    /// </summary>
    public class CompanyRepository : GenericRepository<Company>, ICompanyRepository
    {
        public CompanyRepository() : base()
        {
            
        }

        /// <summary>
        /// Assembles the SELECT in five pieces: provider-specific leading columns, shared columns
        /// and the FROM, provider-specific branch join, shared joins, and a provider-specific WHERE
        /// on the company. Each piece is appended in this order, so every switch must append
        /// something for the text to stay valid SQL.
        /// </summary>
        public string GetCompanyInfoTable()
        {
            string sql = "SELECT";

            switch (ConnectionHelper.Self.DbProvider)
            {
                case DbProviderType.MsSql:
                    // Period start is the first day of month BASAY (1 when null) in year
                    // SIRKETYILI, or of the year before when BASAY is not 1. The end is one day
                    // before the same month a year later. With BASAY 4 and SIRKETYILI Y, start is
                    // Y-1 April 1 and end is Y March 31; with BASAY null, start is Y January 1 and
                    // end is Y December 31. This branch also emits an ID column that the Oracle
                    // branch does not.
                    sql += @"
                        DB_NAME() ID,
				        DB_NAME() COMPANY_NAME,
				        CAST(CAST((CASE WHEN ISNULL(C.BASAY,1) = 1 THEN A.SIRKETYILI ELSE A.SIRKETYILI - 1 END) AS VARCHAR(4)) + '-' + CAST(ISNULL(C.BASAY,1) AS VARCHAR(2)) + '-01' AS DATETIME) COMPANY_PERIODINFO_START,
				        DATEADD(DAY,-1,CAST(CAST((CASE WHEN ISNULL(C.BASAY,1) = 1 THEN A.SIRKETYILI + 1 ELSE A.SIRKETYILI END) AS VARCHAR(4)) + '-' + CAST(ISNULL(C.BASAY,1) AS VARCHAR(2)) + '-01' AS DATETIME)) COMPANY_PERIODINFO_END,	        
				        E.BANKAHESNO NUMBER,";
                    break;
                case DbProviderType.Oracle:
                    // Same period arithmetic as the SQL Server branch, using NVL and TO_DATE, and
                    // date minus 1 in place of DATEADD. NUMBER is quoted here so it is taken as a
                    // column alias.
                    sql += @"
	                    SYS_CONTEXT ('USERENV', 'SESSION_USER') COMPANY_NAME,
	                    TO_DATE((CASE WHEN NVL(C.BASAY,1) = 1 THEN A.SIRKETYILI ELSE A.SIRKETYILI - 1 END) || '-' || NVL(C.BASAY,1) || '-01','YYYY-MM-DD') COMPANY_PERIODINFO_START,
	                    TO_DATE((CASE WHEN NVL(C.BASAY,1) = 1 THEN A.SIRKETYILI + 1 ELSE A.SIRKETYILI END) || '-' || NVL(C.BASAY,1) || '-01','YYYY-MM-DD') - 1 COMPANY_PERIODINFO_END,
	                    E.BANKAHESNO ""NUMBER"",";
                    break;
                case DbProviderType.Postgre:
                	// Reached before any SQL is returned, so Postgre callers get an exception
                	// rather than partial text.
                	throw new NotImplementedException();
            }

            // Shared column list and FROM clause. Account-type labels come from GetLang at build
            // time and are embedded as string literals, so the SQL text depends on the language in
            // effect when this runs. HESAPTIPI values outside 0 to 20 match no WHEN and yield NULL
            // for BANKACCOUNTS_TYPE.
            sql += $@"D.ADRES ADDRESSES_DESCRIPTION,
				        D.TEL PHONES_NUMBER,
				        D.EMAIL EMAIL,
				        D.WEBADRESI WEBSITE,
				        E.NETHESKODU BANKACCOUNTS_ID,
				        E.NETHESKODU BANKACCOUNTS_NAME,
				        E.ACIKLAMA BANKACCOUNTS_DESCRIPTION,
				        CASE 						
					        WHEN E.HESAPTIPI = 0 THEN  '{GetLang(231, TemelsetModule.nmBanka, true)}'	--Vadesiz Mevduat' 							
                            WHEN E.HESAPTIPI = 1 THEN  '{GetLang(232, TemelsetModule.nmBanka, true)}'	--Vadeli Mevduat'								
                            WHEN E.HESAPTIPI = 2 THEN  '{GetLang(233, TemelsetModule.nmBanka, true)}'	--Repo' 										
                            WHEN E.HESAPTIPI = 3 THEN  '{GetLang(234, TemelsetModule.nmBanka, true)}'	--Teminat Cekleri'								
                            WHEN E.HESAPTIPI = 4 THEN  '{GetLang(235, TemelsetModule.nmBanka, true)}'	--Teminat Senetleri'							
                            WHEN E.HESAPTIPI = 5 THEN  '{GetLang(236, TemelsetModule.nmBanka, true)}'	--Tahsil Cekleri'								
                            WHEN E.HESAPTIPI = 6 THEN  '{GetLang(237, TemelsetModule.nmBanka, true)}'	--Tahsil Senetleri'							
                            WHEN E.HESAPTIPI = 7 THEN  '{GetLang(238, TemelsetModule.nmBanka, true)}'	--Nakit Kredi - Borçlu Cari Kredi (Rotatif)'	
                            WHEN E.HESAPTIPI = 8 THEN  '{GetLang(239, TemelsetModule.nmBanka, true)}'	--Nakit Kredi - Spot'							
                            WHEN E.HESAPTIPI = 9 THEN  '{GetLang(240, TemelsetModule.nmBanka, true)}'	--Nakit Kredi - İskonto (İştira)'				
                            WHEN E.HESAPTIPI = 10 THEN '{GetLang(241, TemelsetModule.nmBanka, true)}'	--Gayri Nakdi Kredi - Teminat Mektubu'		
                            WHEN E.HESAPTIPI = 11 THEN '{GetLang(242, TemelsetModule.nmBanka, true)}'	--Gayri Nakdi Kredi - Harici Garanti'			
                            WHEN E.HESAPTIPI = 12 THEN '{GetLang(243, TemelsetModule.nmBanka, true)}'	--Gayri Nakdi Kredi - İthalat Akreditifi'		
                            WHEN E.HESAPTIPI = 13 THEN '{GetLang(244, TemelsetModule.nmBanka, true)}'	--Gayri Nakdi Kredi - Kabul ve Aval'			
                            WHEN E.HESAPTIPI = 14 THEN '{GetLang(8, TemelsetModule.nmBanka, true)}'	    --Kredi Kartı'									
                            WHEN E.HESAPTIPI = 15 THEN '{GetLang(2156, TemelsetModule.nmBanka, true)}'	--Taksitli Kredi'								
                            WHEN E.HESAPTIPI = 16 THEN '{GetLang(2157, TemelsetModule.nmBanka, true)}'	--Uzun Vadeli Kredi'							
                            WHEN E.HESAPTIPI = 17 THEN '{GetLang(2330, TemelsetModule.nmBanka, true)}'	--Borç Çekleri'								
                            WHEN E.HESAPTIPI = 18 THEN '{GetLang(2331, TemelsetModule.nmBanka, true)}'	--Borç Senetleri'								
                            WHEN E.HESAPTIPI = 19 THEN '{GetLang(2822, TemelsetModule.nmBanka, true)}'	--Firma Kredi Kartı'							
                            WHEN E.HESAPTIPI = 20 THEN '{GetLang(2822, TemelsetModule.nmBanka, true)}'	--Fon hesabı'	
				        END BANKACCOUNTS_TYPE,
				        {DBNullValue("F.ISIM","G.DOVIZ_ISIM")} CURRENCY_NAME,
				        G.DOVIZ_ISIM CURRENCY_TYPE,
				        G.DOVIZ_SYMBOL CURRENCY_SIGN,
				        H.SUBEADI BRANCH,
                        E.IBANNO IBAN
			        FROM {DBTableName("DORLEVEL", "SIRKETLER30")} A";

            // The branch row D is matched to the session's branch code: on SQL Server through the
            // NETCONTEXT object, on Oracle through SYS_CONTEXT.
            switch (ConnectionHelper.Self.DbProvider)
            {
                case DbProviderType.MsSql:
                    sql += @"
                        INNER JOIN NETCONTEXT ON (1=1)
                        INNER JOIN TBLSUBELER D ON (D.SUBE_KODU = NETCONTEXT.V$SUBE_KODU) ";
                    break;
                case DbProviderType.Oracle:
                    sql += @"
                        INNER JOIN TBLSUBELER D ON (D.SUBE_KODU = SYS_CONTEXT('NETCONTEXT', 'SUBE_KODU')) ";
                    break;
                case DbProviderType.Postgre:
                    throw new NotImplementedException();
            }


            // MUHAPRM and BNKHESSABIT are joined on 1=1, so each BNKHESSABIT row produces its own
            // result row, with the company, period and address columns repeated on every one. If
            // there are no account rows, the left join still returns one row with null account
            // fields.
            sql += $@"
                    LEFT OUTER JOIN MUHAPRM C ON (1=1)
                    LEFT OUTER JOIN BNKHESSABIT E ON (1=1)
                    LEFT OUTER JOIN BNKSUBESABIT H ON (E.NETBANKAKODU = H.NETBANKAKODU AND E.NETSUBEKODU = H.NETSUBEKODU)
			        LEFT OUTER JOIN {DBTableName("DORLEVEL", "KUR")} F ON (E.DOVIZTIPI = F.SIRA)
			        LEFT OUTER JOIN {DBTableName("DORLEVEL", "TBLDOVIZSYMBOL")} G ON ({DBNullValue("F.NETSISSIRA", 0)} = G.NETSISSIRA)
                WHERE";

            // Restricts rows to the company of the current database or session user, matching the
            // COMPANY_NAME expression used in the SELECT.
            switch (ConnectionHelper.Self.DbProvider)
            {
                case DbProviderType.MsSql:
                    sql += @"
                        SIRKET = DB_NAME() ";
                    break;
                case DbProviderType.Oracle:
                    sql += @"
                        SIRKET = SYS_CONTEXT ('USERENV', 'SESSION_USER') ";
                    break;
                case DbProviderType.Postgre:
                    throw new NotImplementedException();
            }

            return sql;
                
        }

        /// <summary>
        /// Runs a query built by GetCompanyInfoTable and folds its per-account rows into one
        /// CompanyInfo per company. Any exception passes on to the caller.
        /// </summary>
        public IEnumerable<CompanyInfo> GetCompanyInfo(string query)
        {
            // Stays null only on paths that end in an exception, which the catch below rethrows.
            IEnumerable<CompanyInfo>? result = null;

            try
            {
                using (var conn = CreateConnection())
                {
                    conn.Open();

                    // Writes user, group and branch ids as strings into the SQL Server session
                    // context before the main query runs on the same open connection. The query
                    // may depend on these values, so this must come first.
                    var session_gr_info = conn.QueryMultiple(@"EXEC sp_set_session_context 'DORLEVEL_USER_ID', @DorlevelUserId; 
                       EXEC sp_set_session_context 'DORLEVEL_GROUP_ID', @DorlevelGroupId;
                       EXEC sp_set_session_context 'DORLEVEL_BRANCH_ID', @DorlevelBranchId;",
                       new
                       {
                           DorlevelUserId = $"{_DorlevelSessionInfo.DorlevelUserId}",
                           DorlevelGroupId = $"{_DorlevelSessionInfo.Dorlevel_UserGrp}",
                           DorlevelBranchId = $"{_DorlevelSessionInfo.BranchId}"
                       });

                    var _include_licence_table = session_gr_info.Read<string>(buffered: true).SingleOrDefault();

                    // Each row is one bank account carrying a copy of the company's fields, as
                    // produced by GetCompanyInfoTable.
                    var rows = conn.Query<CompanyInfoDTO>(query);

                    // Rows are grouped by COMPANY_NAME, so each company yields one CompanyInfo.
                    // Company-level values are taken from the group's first row.
                    var companyInfos = rows.GroupBy(p => new
                    {
                        p.COMPANY_NAME
                    })
                    .Select(g =>
                    {
                        // Since the query repeats company columns on every row, the first row
                        // stands for the whole group.
                        var first = g.First();

                        var companyInfo = new CompanyInfo
                        {
                            Company = new CompanyDetail
                            {
                                COMPANY_NAME = first.COMPANY_NAME,
                                PeriodInfo = new PeriodInfo
                                {
                                    COMPANY_PERIODINFO_START = first.COMPANY_PERIODINFO_START,
                                    COMPANY_PERIODINFO_END = first.COMPANY_PERIODINFO_END,
                                }
                            }
                        };

                        // Address, phone, email and website lists are created only when isAssigned
                        // passes, so those properties keep their default value otherwise. Each
                        // list holds at most one entry.
                        if (first.ADDRESSES_DESCRIPTION.isAssigned())
                        {
                            companyInfo.Addresses = new List<Address> {
                                    new Address  { ADDRESSES_DESCRIPTION = first.ADDRESSES_DESCRIPTION, }
                            };
                        }

                        if (first.PHONES_NUMBER.isAssigned())
                        {
                            companyInfo.Phones = new List<Phone> {
                                    new Phone {
                                        PHONES_NUMBER = first.PHONES_NUMBER,
                                    },
                            };
                        }

                        if (first.EMAIL.isAssigned())
                        {
                            companyInfo.Emails = new List<string> {
                                    first.EMAIL
                            };
                        }

                        if (first.WEBSITE.isAssigned())
                        {
                            companyInfo.Websites = new List<string> {
                                    first.WEBSITE
                            };
                        }

                        // Every row in the group becomes a BankAccount. A company with no accounts
                        // still gets one entry, because the left join returns a single row whose
                        // account fields are null.
                        companyInfo.BankAccounts = g.Select(
                                p => new BankAccount
                                {
                                    BANKACCOUNTS_ID = p.BANKACCOUNTS_ID,
                                    BANKACCOUNTS_DESCRIPTION = p.BANKACCOUNTS_DESCRIPTION,
                                    BANKACCOUNTS_NAME = p.BANKACCOUNTS_NAME,
                                    BANKACCOUNTS_TYPE = p.BANKACCOUNTS_TYPE,
                                    BRANCH = p.BRANCH,
                                    IBAN = p.IBAN,
                                    NUMBER = p.NUMBER,
                                    Currency = new Currency
                                    {
                                        CURRENCY_NAME = p.CURRENCY_NAME,
                                        CURRENCY_SIGN = p.CURRENCY_SIGN,
                                        CURRENCY_TYPE = p.CURRENCY_TYPE
                                    }
                                }
                            ).ToList();

                        return companyInfo;
                    }
                    );

                    // ToList runs the deferred grouping and projection here, inside the using
                    // block, so the caller receives a finished list rather than a deferred query.
                    result = companyInfos.ToList();
                }
            }
            catch (Exception)
            {
                throw;
            }

            return result;
        }

        /// <summary>
        /// Returns SQL listing distinct active company and branch pairs for the given single
        /// sign-on user id, ordered by company. The id is an int, so it is written into the text as
        /// digits.
        /// </summary>
        public string GetCompanyListSql(int pSSOUserId)
        {
            StringBuilder sb = new StringBuilder();
            // UNVAN is the branch code followed by " - " and the title when the title exists; for
            // branch code 5 with no matching title row, the result is just "5".
            sb.AppendLine($"SELECT DISTINCT A.SIRKET, A.SUBE_KODU, CONCAT(A.SUBE_KODU, CASE WHEN B.UNVAN IS NOT NULL THEN ' - ' ELSE '' END, {DBNullValue("B.UNVAN", "''")}) UNVAN FROM {DBTableName("DORLEVEL", "TBLKULLANP_ALL")} A");
            sb.AppendLine($"   LEFT OUTER JOIN {DBTableName("DORLEVEL", "TBLSUBELER_ALL")} B ON (A.SIRKET = B.SIRKET AND A.SUBE_KODU = B.SUBE_KODU)");
            // Rows are kept only when ISLETME_KODU is above -1 and AKTIF is 'E'.
            sb.AppendLine($"WHERE ISLETME_KODU > -1  AND AKTIF='E' AND SSOUSERID = {pSSOUserId.ToString()}");
            sb.AppendLine("ORDER BY A.SIRKET");

            return sb.ToString();
        }
    }
}
