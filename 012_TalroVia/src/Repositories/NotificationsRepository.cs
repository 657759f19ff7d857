/*
 * Points the generic repository at a notification table and adds queries that map joined
 * notification and document rows. The Get...Table methods return a parenthesised subquery aliased
 * T, filtered by id or by the current session's user and company, which can be embedded in other
 * SQL text. The query-taking methods run SQL built by the caller through Dapper multi-mapping.
 * InsertCustom writes one notification, optionally with document columns, and returns the new row
 * id using the syntax of the configured database provider. GetNotificationsDetailReport looks up
 * one detail row and loads its PDF file as Base64.
 */
using Dapper;
using TalroVia.Helpers;
using TalroVia.Interfaces;
using TalroVia.Models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Globalization;
using static Dapper.SqlMapper;

namespace TalroVia.Repositories
{
    public class NotificationsRepository : GenericRepository<Notification>, INotificationsRepository
	{
        public NotificationsRepository() : base()
		{
        }
        /// <summary>
        /// Builds the same id filter as GetDetailTable, e.g. "M.ID = 42".
        /// </summary>
        public string GetDetailReportTable(string Id)
        {
			return GetTableNameBase("M.ID = " + FormatId(Id));
        }
        /// <summary>
        /// Accepts only text that parses as a 64-bit integer after trimming, then writes it back
        /// with invariant culture. So " 42 " becomes "42", while null or "42 OR 1=1" throws
        /// ArgumentException before anything is concatenated into SQL.
        /// </summary>
        private static string FormatId(string Id)
        {
            if (!long.TryParse(Id?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var id))
            {
                throw new ArgumentException("Invalid id.", nameof(Id));
            }
            return id.ToString(CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Wraps the table in a subquery aliased T so it can be selected from like a table; e.g. id
        /// 42 yields (SELECT * FROM &lt;table&gt; M WHERE M.ID = 42) T.
        /// </summary>
        private string GetTableNameBase(string pWhereStr)
        {
            var result = $@"(
				SELECT * FROM {GetTableName()} M				
				WHERE {pWhereStr}
			) T";
            return result;
        }
        public string GetDetailTable(string Id)
        {
            return GetTableNameBase("M.ID = " + FormatId(Id));
        }

        public string GetGetRequestTableName()
        {
            // Keeps rows whose SSOUSERID equals the session's UserId and whose COMPANY equals the
            // session's DbName; these values are written into the SQL text, not bound as
            // parameters.
            return GetTableNameBase($"M.SSOUSERID = {_DorlevelSessionInfo.UserId} AND M.COMPANY = '{_DorlevelSessionInfo.DbName}'");
        }

        /// <summary>
        /// Overriding this makes the inherited Add, Delete, Update, GetAll and GetById methods
        /// target the table that DBTableName builds from these two names.
        /// </summary>
        public override string GetTableName()
        {
            return DBTableName("DORLEVEL", "TBLMOBILNOTIFICATION");
        }
        public IEnumerable<Notification> GetNotifications(string query)
        {
            IEnumerable<Notification> result = null;
            try
            {
                using (var connection = CreateConnection())
                {
                    // The splitOn list tells Dapper where each mapped type's columns begin, so the
                    // document columns starting at DOCUMENT_ID fill a NotificationDocument that is
                    // attached as Document. Passing buffered true reads all rows before the
                    // connection is disposed.
                    result = connection.Query<Notification, NotificationDocument, Notification>(query, (wf, doc) =>
                    {
                        wf.Document = doc;
                        return wf;
                    }, null, null, true, "ID,DOCUMENT_ID");
                    
                }
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }
        public IEnumerable<NotificationDetail> GetNotificationsDetail(string query)
        {
            IEnumerable<NotificationDetail> result = null;
            try
            {
                using (var connection = CreateConnection())
                {
                    // Opened explicitly so that the session context set by the batch below stays
                    // on the same session that runs the detail query.
                    connection.Open();
                    GridReader session = connection.QueryMultiple(@"EXEC sp_set_session_context 'DORLEVEL_USER_ID', @DorlevelUserId; 
                    EXEC sp_set_session_context 'DORLEVEL_GROUP_ID', @DorlevelGroupId;
                    EXEC sp_set_session_context 'DORLEVEL_BRANCH_ID', @DorlevelBranchId;", new
                    {
                        DorlevelUserId = $"{_DorlevelSessionInfo.DorlevelUserId}",
                        DorlevelGroupId = $"{_DorlevelSessionInfo.Dorlevel_UserGrp}",
                        DorlevelBranchId = $"{_DorlevelSessionInfo.BranchId}"
                    });

					var x = session.Read<string>().SingleOrDefault();
                    result = connection.Query<NotificationDetail, NotificationDocument, NotificationDetail>(query, (wfd, doc) =>
                    {
                        wfd.Document = doc;
                        return wfd;
                    }, null, null, true, "ID,DOCUMENT_ID");
                }
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }

        public NotificationDetailReport GetNotificationsDetailReport(string query)
        {
			NotificationDetailReport result = new NotificationDetailReport();
            try
            {
                using (var connection = CreateConnection())
                {
                    // Only the first row is read. Its PDF_FILENAME plus ".pdf" is resolved under
                    // the notification file folder, and reportData stays unset when the row or the
                    // file is missing.
                    NotificationDetail detail = connection.QueryFirstOrDefault<NotificationDetail>(query);
                    if (detail.isAssigned())
                    {
                        string fPath = Path.Combine(UtilityExtentions.GetMobilNotificationFileFolderPath(), detail.PDF_FILENAME + ".pdf");
                        if (File.Exists(fPath))
                        {
                            result.reportData = PDFHelper.ConvertPdfToBase64(fPath);
                        }
                    }
                    return result;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the new row id, or 0 when the configured provider matches none of the three
        /// branches, because then nothing is executed.
        /// </summary>
        public int InsertCustom(NotificationsSendRequest request)
        {
            int result = 0;
            try
            {
                // The column list and the VALUES list get the optional document columns under the
                // same condition, so both lists include them or neither does.
                var query = "INSERT INTO " + GetTableName() + @" 
                    (SSOUSERID, COMPANY, DATE, DESCRIPTION, PRIORITY, STATUS, NOTIF_TYPE, PDF_FILENAME";
                if (request.Document.isAssigned())
                {
                    query += ",DOCUMENT_ID, DOCUMENT_NO, DOCUMENT_TYPE";
                }
                query += @") 
                  VALUES (@SSOUSERID, @COMPANY, @DATE, @DESCRIPTION, @PRIORITY, @STATUS, @NOTIF_TYPE, @PDF_FILENAME";
				if (request.Document.isAssigned())
				{
					query += @",@DOCUMENT_ID, @DOCUMENT_NO, @DOCUMENT_TYPE";
				}

				// Each provider closes the statement with its own way of returning the new ID:
				// Oracle through an output bind, Postgre through RETURNING, and MsSql through
				// SCOPE_IDENTITY().
				if (ConnectionHelper.Self.DbProvider == DbProviderType.Oracle)
                {
                    query += ") RETURNING ID INTO :InsertedId";
				}
                else
                if (ConnectionHelper.Self.DbProvider == DbProviderType.Postgre)
                {
                    query += ") RETURNING ID";
                }
                else
                if (ConnectionHelper.Self.DbProvider == DbProviderType.MsSql)
                {
                    query += "); SELECT SCOPE_IDENTITY()";
                }

                using (var connection = CreateConnection())
                {
                    var parameters = new DynamicParameters();

					parameters.Add("@SSOUSERID", request.SSOUSERID);
					parameters.Add("@COMPANY", request.COMPANY);
					parameters.Add("@DATE", request.DATE);
					parameters.Add("@DESCRIPTION", request.DESCRIPTION);
					// Enum values are bound as their integer values.
					parameters.Add("@PRIORITY", (int)request.PRIORITY);
					parameters.Add("@STATUS", (int)request.STATUS);
					parameters.Add("@NOTIF_TYPE", (int)request.NOTIF_TYPE);
					parameters.Add("@PDF_FILENAME", request.PDF_FILENAME);

					//Document Informations
					if (request.Document.isAssigned())
					{
						parameters.Add("@DOCUMENT_ID", request.Document.DOCUMENT_ID);
						parameters.Add("@DOCUMENT_NO", request.Document.DOCUMENT_NO);
						parameters.Add("@DOCUMENT_TYPE", request.Document.DOCUMENT_TYPE);
					}

					if (ConnectionHelper.Self.DbProvider == DbProviderType.Oracle)
					{
						// Oracle fills InsertedId through the RETURNING ... INTO clause, and its
						// value is read from parameters after Execute.
						parameters.Add("InsertedId", dbType: DbType.Int32, direction: ParameterDirection.Output);
                        var sonuc = connection.Execute(query, parameters);

						result = parameters.Get<int>("InsertedId");
					}
					else
					if (ConnectionHelper.Self.DbProvider == DbProviderType.Postgre)
					{
						// The RETURNING clause yields a single row with a single column, which
						// QuerySingle reads as the id.
						result = connection.QuerySingle<int>(query,parameters);
					}
					else
					if (ConnectionHelper.Self.DbProvider == DbProviderType.MsSql)
					{
						// SCOPE_IDENTITY() yields the identity value generated by the insert in
						// this batch as one row, which QuerySingle reads.
						result = connection.QuerySingle<int>(query, parameters);
					}
				}
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }

    }

}
