/*
 * Lists workflow records for the session's user and branch, shows one record in detail and fetches
 * its PDF report. GetTableNameBase wraps one shared SELECT as derived table T around a WHERE
 * fragment, which GetTableName supplies for the list and GetDetailTable for a single record.
 * GetWorkFlows and GetWorkFlowsDetail run such SQL on one connection after setting session
 * context, mapping the document columns into a WorkFlowDocument. GetWorkFlowsDetailReport looks up
 * a notification row for the user, company and document and converts its PDF file through
 * PDFHelper.
 */
using Dapper;
using TalroVia.Helpers;
using TalroVia.Interfaces;
using TalroVia.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace TalroVia.Repositories
{
    public class WorkFlowsRepository : GenericRepository<WorkFlow>, IWorkFlowsRepository
    {
        public WorkFlowsRepository() : base()
        {
        }

        /// <summary>
        /// The MODULNO and PROGRAMNO pair of each WORKFLOWTRA row decides which of the four left
        /// joins supplies its document fields; the join conditions use the same pairs, so only one
        /// join can apply to a given pair and other pairs give NULL document columns. DURUMU maps O
        /// to 1, R to 2 and anything else to 0. For the SIPAMAS and FATUIRS cases DOCUMENT_ID joins
        /// the document number and customer code with a fixed separator, the code going through
        /// DBNullValue with '' as default. Columns from DOCUMENT_ID on fill WorkFlowDocument, so
        /// new columns must sit on the correct side of it.
        /// </summary>
        private string GetTableNameBase(string pWhereStr)
        {
            return 
                $@"(
					SELECT 
						W.INCKEYNO ID
						,W.ILKACIKLAMA DESCRIPTION
						,W.GIRISZAMANI ASSIGNMENTDATE
						,W.CIKISZAMANI TRANSACTIONDATE
						,CASE 
							WHEN W.DURUMU = 'O' THEN 1
							WHEN W.DURUMU = 'R' THEN 2					
							ELSE 0
						END APPROVALSTATUS
						,CASE 
							WHEN W.MODULNO = 4 AND W.PROGRAMNO = 16 THEN S.STOK_KODU
							WHEN W.MODULNO = 5 AND W.PROGRAMNO = 2 THEN C.CARI_KOD
							WHEN ((W.MODULNO = 1 AND W.PROGRAMNO = 7) OR (W.MODULNO = 1 AND W.PROGRAMNO = 8)) THEN CONCAT(SIP.FATIRS_NO , '~¨' , {DBNullValue("SIP.CARI_KODU", "''")})
							WHEN ((W.MODULNO = 1 AND W.PROGRAMNO = 1) OR (W.MODULNO = 1 AND W.PROGRAMNO = 2)) THEN CONCAT(FAT.FATIRS_NO , '~¨' ,  {DBNullValue("FAT.CARI_KODU", "''")})
							ELSE NULL
						END DOCUMENT_ID
						,CASE 
							WHEN W.MODULNO = 4 AND W.PROGRAMNO = 16 THEN S.STOK_KODU
							WHEN W.MODULNO = 5 AND W.PROGRAMNO = 2 THEN C.CARI_KOD
							WHEN ((W.MODULNO = 1 AND W.PROGRAMNO = 7) OR (W.MODULNO = 1 AND W.PROGRAMNO = 8)) THEN SIP.FATIRS_NO
							WHEN ((W.MODULNO = 1 AND W.PROGRAMNO = 1) OR (W.MODULNO = 1 AND W.PROGRAMNO = 2)) THEN FAT.FATIRS_NO
							ELSE NULL
						END DOCUMENT_NO
						,CASE 
							WHEN W.MODULNO = 4 AND W.PROGRAMNO = 16 THEN '{GetLang(109, TemelsetModule.nmFatura)}'
							WHEN W.MODULNO = 5 AND W.PROGRAMNO = 2 THEN '{GetLang(111, TemelsetModule.nmFatura)}'
							WHEN ((W.MODULNO = 1 AND W.PROGRAMNO = 7) OR (W.MODULNO = 1 AND W.PROGRAMNO = 8)) THEN '{GetLang(683, TemelsetModule.nmFatura)}'
							WHEN ((W.MODULNO = 1 AND W.PROGRAMNO = 1) OR (W.MODULNO = 1 AND W.PROGRAMNO = 2)) THEN '{GetLang(488, TemelsetModule.nmCari)}'
							ELSE NULL
						END DOCUMENT_TYPE
					FROM  WORKFLOWTRA W 
						LEFT JOIN STSABIT S ON (W.MODULNO = 4 AND W.PROGRAMNO = 16 AND W.ONAYNUMARASI = S.ONAYNUM)
						LEFT JOIN CASABIT C ON (W.MODULNO = 5 AND W.PROGRAMNO = 2 AND W.ONAYNUMARASI = C.ONAYNUM)
						LEFT JOIN SIPAMAS SIP ON (((W.MODULNO = 1 AND W.PROGRAMNO = 7) OR (W.MODULNO = 1 AND W.PROGRAMNO = 8)) AND W.ONAYNUMARASI = SIP.ONAYNUM)
						LEFT JOIN FATUIRS FAT ON (((W.MODULNO = 1 AND W.PROGRAMNO = 1) OR (W.MODULNO = 1 AND W.PROGRAMNO = 2)) AND W.ONAYNUMARASI = FAT.ONAYNUM)
					WHERE {pWhereStr}
				) T";
        }

        public string GetDetailTable(string Id)
        {
            // A non-numeric Id becomes W.INCKEYNO = NULL, which SQL treats as unknown, so no row
            // matches; for example "42" gives W.INCKEYNO = 42 and "4x" an empty result.
            return GetTableNameBase("W.INCKEYNO = " + (long.TryParse(Id, out var id) ? id.ToString() : "NULL"));
        }

        public override string GetTableName()
        {
            // Limits rows to the session's branch and user with DURUMU B; the IS NULL test is
            // needed because C_YEDEK1 <> 'E' alone drops rows where C_YEDEK1 is NULL.
            var query = GetTableNameBase($@"W.SUBE_KODU = {_DorlevelSessionInfo.BranchId}
					AND KULLANICINO = {_DorlevelSessionInfo.DorlevelUserId}
					AND DURUMU='B'
					AND (W.C_YEDEK1<>'E' OR W.C_YEDEK1 IS NULL)");
            return query;
        }

        /// <summary>
        /// WorkFlow is mapped from ID and WorkFlowDocument from DOCUMENT_ID onward. Any failure
        /// passes on to the caller.
        /// </summary>
        public IEnumerable<WorkFlow> GetWorkFlows(string query)
        {
            IEnumerable<WorkFlow> tableData = null;
            try
            {
                using (IDbConnection dbConn = CreateConnection())
                {
                    dbConn.Open();
                    // Session context is set on this same open connection before the query, since
                    // SQL Server keeps those values only for the session that set them.
                    var result = dbConn.QueryMultiple($@"EXEC sp_set_session_context 'DORLEVEL_USER_ID', '{_DorlevelSessionInfo.DorlevelUserId}'; 
                    EXEC sp_set_session_context 'DORLEVEL_GROUP_ID', '{_DorlevelSessionInfo.Dorlevel_UserGrp}';
                    EXEC sp_set_session_context 'DORLEVEL_BRANCH_ID', '{_DorlevelSessionInfo.BranchId}';");

                    var context = result.Read<string>().SingleOrDefault();

                    var _query = dbConn.Query<WorkFlow, WorkFlowDocument, WorkFlow>($"{query}", map: (wf, doc) =>
                    {
                        wf.Document = doc;
                        return wf;
                    }, splitOn: "ID,DOCUMENT_ID");

                    tableData = _query;
                }
            }
            catch (Exception)
            {
                throw;
            }
            return tableData;
        }

        /// <summary>
        /// Works like GetWorkFlows but maps rows into WorkFlowDetail, with the same split at ID and
        /// DOCUMENT_ID.
        /// </summary>
        public IEnumerable<WorkFlowDetail> GetWorkFlowsDetail(string query)
        {
            IEnumerable<WorkFlowDetail> tableData = null;
            try
            {
                using (IDbConnection dbConn = CreateConnection())
                {
                    dbConn.Open();
                    var result = dbConn.QueryMultiple($@"EXEC sp_set_session_context 'DORLEVEL_USER_ID', '{_DorlevelSessionInfo.DorlevelUserId}'; 
                    EXEC sp_set_session_context 'DORLEVEL_GROUP_ID', '{_DorlevelSessionInfo.Dorlevel_UserGrp}';
                    EXEC sp_set_session_context 'DORLEVEL_BRANCH_ID', '{_DorlevelSessionInfo.BranchId}';");

                    var context = result.Read<string>().SingleOrDefault();

                    var _query = dbConn.Query<WorkFlowDetail, WorkFlowDocument, WorkFlowDetail>($"{query}", map: (wfd, doc) =>
                    {
                        wfd.Document = doc;
                        return wfd;
                    }, splitOn: "ID,DOCUMENT_ID");

                    tableData = _query;
                }
            }
            catch (Exception)
            {
                throw;
            }
            return tableData;
        }

        /// <summary>
        /// Always returns a result carrying Id. reportData is set only when a notification row
        /// exists and its file is on disk. Exceptions are rethrown here, as in the list
        /// methods.
        /// </summary>
        public WorkFlowDetailReport GetWorkFlowsDetailReport(int pSSOUserId, string pCompany, string Id)
        {
            WorkFlowDetailReport result = new()
            {
                id = Id
            };
            try
            {
                using (IDbConnection dbConn = CreateConnection())
                {
                    // Single quotes are doubled so a company name containing one stays inside the
                    // SQL string literal.
                    var company = pCompany?.Replace("'", "''");
                    // A non-numeric Id yields DOCUMENT_ID=NULL, which matches no row, so
                    // reportData stays unset.
                    var documentId = long.TryParse(Id, out var docId) ? docId.ToString() : "NULL";
                    var query = $"SELECT PDF_FILENAME FROM {DBTableName("DORLEVEL", "TBLMOBILNOTIFICATION")} " +
                        $"WHERE SSOUSERID={pSSOUserId.ToString()} AND COMPANY='{company}' " +
                        $"	AND NOTIF_TYPE = {((int)NotificationType.Workflow).ToString()} AND DOCUMENT_ID={documentId}";
                    var _readData = ExecuteCustomSQL(query);
                    if (_readData.isAssigned() && _readData.Count() > 0)
                    {
                        // Only the first matching row is used; its PDF_FILENAME gets a .pdf suffix
                        // under the notification folder.
                        string pdfFileName = Path.Combine(UtilityExtentions.GetMobilNotificationFileFolderPath(), _readData.ElementAt(0).PDF_FILENAME + ".pdf");
                        if (File.Exists(pdfFileName))
                        {
                            result.reportData = PDFHelper.ConvertPdfToBase64(pdfFileName);
                        }
                    }

                    return result;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
