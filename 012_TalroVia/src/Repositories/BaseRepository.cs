/*
 * Builds a provider-specific connection string from ConnectionHelper.Self (SQL Server, Oracle or
 * PostgreSQL), hands out connections, and, when a session info is assigned, registers a NETSESSION
 * process ID for each new connection so database-side code can see the current user, branch and
 * flags. InitializeRepo sets the schema and then the connection string. CreateConnection calls
 * NetSessionAyarla, which records each connection and its process ID in a shared map, and
 * NetSessionSil later deletes those rows and empties the map. The remaining helpers return SQL
 * text fragments per provider, such as null-coalescing, row limits, table names, dates and casts.
 * Others run ad hoc queries, forward SQL to a REST helper and look up language strings.
 */
using Dapper;
using Microsoft.Data.SqlClient;
using TalroVia.Helpers;
using TalroVia.Interfaces;
using TalroVia.Models;
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Data.Common;
using System.Security.Cryptography;
using System.Text.Json.Nodes;




using Oracle.ManagedDataAccess.Client;

namespace TalroVia.Repositories
{
    /// <summary>
    /// Subclasses build SQL from the fragment helpers below; each helper reads
    /// ConnectionHelper.Self.DbProvider on every call instead of caching it.
    /// </summary>
    public class BaseRepository : IDisposable, IBaseRepository
    {
        /// <summary>
        /// Set only by ChangeConnectionString; stays null when no initialization ran, which makes
        /// CreateConnection throw.
        /// </summary>
        String _connectionString;
        /// <summary>
        /// Used as the database name on SQL Server (Initial Catalog, table prefix) and as the
        /// schema name on Oracle (ALTER SESSION, NETSESSION owner).
        /// </summary>
        String _schema;

        /// <summary>
        /// When assigned, every connection from CreateConnection is registered in NETSESSION and
        /// ExecuteCustomSQL sets SQL Server session context from it.
        /// </summary>
        protected NetContextInfo _DorlevelSessionInfo;
        /// <summary>
        /// Used only by ExecuteSqlOn64BitService; the parameterless constructor leaves it null.
        /// </summary>
        protected Dorlevel64BitServiceHelper _RestServiceManager;
        /// <summary>
        /// Maps each connection to the process ID registered for it. Filled by NetSessionAyarla,
        /// and read and emptied by NetSessionSil.
        /// </summary>
        Dictionary<IDbConnection, string> _DbConnectionSessiondDic;
        SqlConnectionStringBuilder Builder;

        /// <summary>
        /// Loaded by SetLangPack, or lazily with "ENUS" the first time GetLang finds it empty.
        /// </summary>
        protected JsonNode _LangDic { get; set; }


        /// <summary>
        /// Without a session the repository works on the DORLEVEL database.
        /// </summary>
        public BaseRepository()
        {
            // Cleared before InitializeRepo, because ChangeConnectionString reads it while
            // building the connection string.
            _DorlevelSessionInfo = null;
            InitializeRepo("DORLEVEL");
        }
        public BaseRepository(NetContextInfo PDorlevelSessionInfo, Dorlevel64BitServiceHelper RestServiceManager)
        {
            _RestServiceManager = RestServiceManager;
            _DorlevelSessionInfo = PDorlevelSessionInfo;
            // Without an assigned session InitializeRepo is skipped, so the connection string and
            // the session map stay null until SetNetSession, and CreateConnection throws until
            // then.
            if (_DorlevelSessionInfo.isAssigned())
            {
                InitializeRepo(_DorlevelSessionInfo.DbName);
            }

        }


        ~BaseRepository()
        {


        }
        void InitializeRepo(String schema)
        {

            _schema = schema;
            // A new map on every initialization, so a later SetNetSession drops earlier entries
            // without deleting their NETSESSION rows; call NetSessionSil first if those rows must
            // go.
            _DbConnectionSessiondDic= new Dictionary<IDbConnection, string>();
            ChangeConnectionString();


        }
        void ChangeConnectionString()
        {


            if ((ConnectionHelper.Self.DbProvider == DbProviderType.Oracle))
            {
                // Must be set before AlterOracleSession, which calls CreateConnection and would
                // otherwise throw on an empty connection string. On Oracle the string is used
                // unchanged and the schema is applied per session instead.
                _connectionString = ConnectionHelper.Self.ConnectionString;
                AlterOracleSession();
                return;
            }

            // Parsing into a builder lets single keys be overridden while the rest of the
            // configured string is kept; other providers get the same string back, only
            // reformatted.
            var db = new DbConnectionStringBuilder();


            db.ConnectionString = ConnectionHelper.Self.ConnectionString;

            if ((ConnectionHelper.Self.DbProvider == DbProviderType.MsSql))
            {
                // On SQL Server the schema is the database itself, so connections land in it
                // directly.
                db["Initial Catalog"] = _schema;


                db["application name"] = "Dorlevel.MobileERP.WinService";


                db["Encrypt"] = false;

                if (_DorlevelSessionInfo.isAssigned())
                {

                    // Appending the handle gives each session its own application name, e.g.
                    // "Dorlevel.MobileERP.WinService 42" for handle 42. SqlClient pools by
                    // connection string, so each distinct name also gets its own pool.
                    db["application name"] = $"{db["application name"]} {_DorlevelSessionInfo.BasisClassHandle}";

                }

            }

            // Read by CreateConnection for every connection made afterwards.
            _connectionString = db.ConnectionString;

        }

        /// <summary>
        /// Asks SQL Server for the collation of the database named by _schema and reports whether
        /// its name contains "TURKISH", ignoring case; Oracle is reported as supporting it without
        /// a query.
        /// </summary>
        bool HasTurkishCollationSupport()
        {


            if (ConnectionHelper.Self.DbProvider == DbProviderType.Oracle)
            {
                return true;
            }


            String collationName = "";
            using (IDbConnection connection = CreateConnection())
            {
                connection.Open();

                // DefaultIfEmpty turns a missing database into "" instead of an exception from
                // First, and "" then fails the TURKISH check below.
                collationName = connection.Query<String>("SELECT collation_name FROM sys.databases WHERE name = @name", new { name = _schema }).DefaultIfEmpty("").First();
                connection.Close();
            }

            // A NULL collation_name column comes back as null and also counts as no support.
            if (collationName == null)
            {
                return false;
            }

            // For example "Turkish_CI_AS" contains the word and returns true, while
            // "Latin1_General_CI_AS" returns false.
            if (collationName.IndexOf("TURKISH", StringComparison.InvariantCultureIgnoreCase) == -1)
            {
                return false;
            }

            return true;

        }
        protected IDbConnection CreateConnection()
        {
            // Guards repositories whose constructor got an unassigned session and never ran
            // InitializeRepo.
            if (string.IsNullOrEmpty(_connectionString))
                throw new Exception("ConnectionString is not configured");


            IDbConnection Result = ConnectionHelper.Self.CreateConnection(_connectionString);


            // A null connection is passed on without a NETSESSION registration.
            if (Result == null)
                return null;



            // NetSessionAyarla closes the connection before returning, so callers receive it
            // closed and must open it themselves or let Dapper do it.
            if (_DorlevelSessionInfo.isAssigned())
            {
                NetSessionAyarla(Result);
            }


            return Result;

        }


        /// <summary>
        /// Static, so session registration is serialized across every repository instance in the
        /// process, not just within this one.
        /// </summary>
        private static object lockMeNetsessionAl = new object();

        internal string DBNullValue(string fieldName, int Value)
        {
            return DBNullValue(fieldName, Value.ToString());
        }


        /// <summary>
        /// Value is pasted into the SQL text as it is, so callers pass a ready literal. For example
        /// DBNullValue("QTY", 0) gives " IsNull(QTY,0)" on SQL Server, " NVL(QTY,0)" on Oracle and
        /// " COALESCE (QTY,0)" on PostgreSQL; other providers get the bare field name.
        /// </summary>
        internal string DBNullValue(string fieldName, string Value)
        {

            String Result;
            switch (ConnectionHelper.Self.DbProvider)
            {
                case DbProviderType.MsSql:
                    {
                        Result = " IsNull(" + fieldName + "," + Value + ")";
                        break;
                    }

                case DbProviderType.Oracle:
                    {
                        Result = " NVL(" + fieldName + "," + Value + ")";
                        break;
                    }

                case DbProviderType.Postgre:
                    {
                        Result = " COALESCE (" + fieldName + "," + Value + ")";
                        break;
                    }

                default:
                    {
                        Result = fieldName;
                        break;
                    }

            }

            return Result;
        }
        /// <summary>
        /// Each provider limits rows at a different place in the statement, so callers ask for all
        /// three positions and paste each result where it belongs; only one position returns text
        /// per provider. With count 10: SQL Server gives " TOP 10" after SELECT, Oracle " AND
        /// ROWNUM&lt;11" in the WHERE clause, PostgreSQL " LIMIT 10" after ORDER BY.
        /// </summary>
        internal string DBTopRows(int count, TopRowPos pTrp)
        {

            String Result;


            switch (ConnectionHelper.Self.DbProvider)
            {
                case DbProviderType.MsSql:
                    {
                        Result = "";
                        switch (pTrp)
                        {
                            case TopRowPos.trpSelect:
                                {
                                    Result = " TOP " + count.ToString();
                                    break;
                                }
                            case TopRowPos.trpWhere:
                                {
                                    Result = "";
                                    break;
                                }
                            case TopRowPos.trpOrder:
                                {
                                    Result = "";
                                    break;
                                }
                            default:
                                {
                                    Result = "";
                                    break;
                                }
                        }
                        break;

                    }

                case DbProviderType.Oracle:
                    {
                        Result = "";

                        switch (pTrp)
                        {
                            case TopRowPos.trpSelect:
                                {
                                    Result = "";

                                    break;
                                }
                            case TopRowPos.trpWhere:
                                {
                                    // ROWNUM is compared with a strict less-than, hence count + 1.
                                    // The fragment starts with AND, so the query needs an existing
                                    // WHERE condition before it.
                                    Result = " AND ROWNUM<" + (count + 1).ToString();

                                    break;
                                }
                            case TopRowPos.trpOrder:
                                {
                                    Result = "";

                                    break;
                                }
                            default:
                                {
                                    Result = "";

                                    break;
                                }
                        }
                        break;
                    }

                case DbProviderType.Postgre:
                    {
                        Result = "";

                        switch (pTrp)
                        {
                            case TopRowPos.trpSelect:
                                {
                                    Result = "";

                                    break;
                                }
                            case TopRowPos.trpWhere:
                                {
                                    Result = "";
                                    break;
                                }
                            case TopRowPos.trpOrder:
                                {
                                    Result = " LIMIT " + count.ToString();
                                    break;
                                }
                            default:
                                {
                                    Result = "";
                                    break;
                                }
                        }
                        break;
                    }

                default:
                    {
                        Result = "";
                        break;
                    }

            }

            return Result;
        }

        /// <summary>
        /// Table hint for SQL Server reads; the other providers get an empty string so the same
        /// query text works everywhere.
        /// </summary>
        protected string TableNoLock()
        {

            String Result;

            switch (ConnectionHelper.Self.DbProvider)
            {
                case DbProviderType.MsSql:
                    {
                        Result = " WITH(NOLOCK)";
                        break;
                    }
                case DbProviderType.Oracle:
                    {
                        Result = "";
                        break;
                    }
                case DbProviderType.Postgre:
                    {
                        Result = "";
                        break;
                    }
                default:
                    {
                        Result = "";
                        break;
                    }
            }


            return Result;
        }

        /// <summary>
        /// "DBO." is the SQL Server default owner; the other providers get no prefix.
        /// </summary>
        protected string DBTableSchemaPrefix()
        {
            String Result;
            switch (ConnectionHelper.Self.DbProvider)
            {
                case DbProviderType.MsSql:
                    {
                        Result = "DBO.";
                        break;
                    }
                case DbProviderType.Oracle:
                    {
                        Result = "";
                        break;
                    }
                case DbProviderType.Postgre:
                    {
                        Result = "";
                        break;
                    }
                default:
                    {
                        Result = "";
                        break;
                    }
            }

            return Result;
        }
        protected string DBTableName(string pTableName)
        {
            return DBTableName(_schema, pTableName);
        }
        /// <summary>
        /// With schema DORLEVEL and table TBLKULLANP this gives "DORLEVEL..TBLKULLANP" on SQL
        /// Server (database, default schema, table) and "DORLEVEL.TBLKULLANP" on Oracle; every
        /// other provider falls into the SQL Server form.
        /// </summary>
        protected string DBTableName(string pSchema, string pTableName)
        {
            String Result;
            switch (ConnectionHelper.Self.DbProvider)
            {
                case DbProviderType.MsSql:
                    {
                        Result = pSchema + ".." + pTableName;
                        break;
                    }
                case DbProviderType.Oracle:
                    {
                        Result = pSchema + "." + pTableName;
                        break;
                    }

                default:
                    {
                        Result = pSchema + ".." + pTableName;
                        break;
                    }
            }
            return Result;
        }

        /// <summary>
        /// Formats the value as year-month-day text, adding hours, minutes, seconds and
        /// milliseconds when pWithTime is set, and passes the text to the string overload for
        /// provider wrapping.
        /// </summary>
        protected string DBToDate(DateTime pDatetime, bool pWithTime = false)
        {

            String Format = "yyyy-MM-dd";

            if (pWithTime)
            {
                Format = "yyyy-MM-dd HH:mm:ss.fff";
            }

            return DBToDate(pDatetime.ToString(Format), pWithTime);
        }


        /// <summary>
        /// SQL Server receives the text as a quoted literal. Oracle reads it as a timestamp cast
        /// to DATE, PostgreSQL wraps it in TO_DATE, both with a fixed mask.
        /// </summary>
        protected string DBToDate(string pDatetime, bool pWithTime = false)
        {
            String Result;
            switch (ConnectionHelper.Self.DbProvider)
            {
                case DbProviderType.MsSql:
                    {
                        Result = "'" + pDatetime + "'";
                        break;
                    }

                case DbProviderType.Oracle:
                    {
                        Result = " CAST(TO_TIMESTAMP('" + pDatetime + "','YYYY-MM-DD HH24:MI:SS.FF3') AS DATE) ";
                        break;
                    }

                case DbProviderType.Postgre:
                    {
                        Result = " TO_DATE('" + pDatetime + "','YYYY-MM-DD HH24:MI:SS.FF3') ";
                        break;
                    }
                default:
                    {
                        Result = "'" + pDatetime + "'";
                        break;
                    }
            }
            return Result;
        }


        /// <summary>
        /// For example DBCASTVARCHAR("CODE", 20) gives "CAST(CODE AS VARCHAR(20))" on SQL Server
        /// and PostgreSQL and "CAST(CODE AS VARCHAR2(20))" on Oracle; unknown providers get the
        /// field unchanged.
        /// </summary>
        protected string DBCASTVARCHAR(string pFieldName, int pLength)
        {
            String Result;
            switch (ConnectionHelper.Self.DbProvider)
            {
                case DbProviderType.MsSql:
                    {
                        Result = $"CAST({pFieldName} AS VARCHAR({pLength.ToString()}))";
                        break;
                    }
                case DbProviderType.Oracle:
                    {
                        Result = $"CAST({pFieldName} AS VARCHAR2({pLength.ToString()}))";
                        break;
                    }
                case DbProviderType.Postgre:
                    {
                        Result = $"CAST({pFieldName} AS VARCHAR({pLength.ToString()}))";
                        break;
                    }
                default:
                    {
                        Result = pFieldName;
                        break;
                    }
            }

            return Result;
        }


        /// <summary>
        /// For example DBCASTDECIMAL("AMT", 18, 2) gives "CAST(AMT AS DECIMAL(18,2))", or
        /// NUMBER(18,2) on Oracle; pNum1 is the precision and pNum2 the scale of the target type.
        /// </summary>
        protected string DBCASTDECIMAL(string pFieldName, int pNum1, int pNum2)
        {
            String Result;
            switch (ConnectionHelper.Self.DbProvider)
            {
                case DbProviderType.MsSql:
                    {
                        Result = $"CAST({pFieldName} AS DECIMAL({pNum1.ToString()},{pNum2.ToString()}))";
                        break;
                    }
                case DbProviderType.Oracle:
                    {
                        Result = $"CAST({pFieldName} AS NUMBER({pNum1.ToString()},{pNum2.ToString()}))";
                        break;
                    }
                case DbProviderType.Postgre:
                    {

                        Result = $"CAST({pFieldName} AS DECIMAL({pNum1.ToString()},{pNum2.ToString()}))";
                        break;
                    }
                default:
                    {

                        Result = pFieldName;
                        break;
                    }
            }
            return Result;
        }


        /// <summary>
        /// Turns a flag into the one-letter "E" or "H" text that the NETSESSION char columns and
        /// the SQL Server procedure receive.
        /// </summary>
        string EH(bool Value)
        {
            if (Value)
            {
                return "E";

            }
            else
            {
                return "H";
            }

        }


        /// <summary>
        /// Deletes the NETSESSION rows for every process ID in the map, then empties the map. Does
        /// nothing without a session. CreateConnection registers the cleanup connection first, so
        /// its own row is among those deleted.
        /// </summary>
        public void NetSessionSil()
        {

            if (_DorlevelSessionInfo.isNotAssigned())
            {
                return;
            }

            if ((ConnectionHelper.Self.DbProvider == DbProviderType.Oracle))
            {

                using (var Connection = CreateConnection())
                {
                    foreach (var item in _DbConnectionSessiondDic.Keys)
                    {
                        // On Oracle the table is qualified with _schema and keyed by PROCESSID,
                        // unlike the SQL Server branch.
                        String SilSQL = "DELETE FROM " + _schema + ".NETSESSION WHERE PROCESSID=:PID";


                        Connection.Execute(SilSQL, new { PID = _DbConnectionSessiondDic[item] });

                        // Dapper reopens a closed connection for each Execute, so closing inside
                        // the loop does not stop the next delete.
                        Connection.Close();
                    }
                    _DbConnectionSessiondDic.Clear();


                }




            }
            else if ((ConnectionHelper.Self.DbProvider == DbProviderType.MsSql))
            {
                using (var Connection = CreateConnection())
                {
                    foreach (var item in _DbConnectionSessiondDic.Keys)
                    {
                        // On SQL Server the table always lives in the DORLEVEL database and is
                        // keyed by V$PROCESSID, whatever _schema is.
                        String SilSQL = "DELETE FROM DORLEVEL..NETSESSION WHERE V$PROCESSID=@PID";


                        Connection.Execute(SilSQL, new { PID = _DbConnectionSessiondDic[item] });

                        Connection.Close();
                    }
                    _DbConnectionSessiondDic.Clear();
                }







            }





        }
        void NetSessionAyarla(IDbConnection dbConnection)
        {

            // The check for an existing context, the insert and the map update run as one step
            // under the static lock.
            lock (lockMeNetsessionAl)
            {


                if ((ConnectionHelper.Self.DbProvider == DbProviderType.Oracle))
                {
                    // The whole Oracle sequence runs on one open session, so the client identifier
                    // and the CURRENT_SCHEMA change below apply to the insert and to
                    // SET_NETCONTEXT.
                    dbConnection.Open();
                    try
                    {
                    var orclcon = (OracleCommand)dbConnection.CreateCommand();
                    int ID_LENGTH = 32767;


                    orclcon.CommandText = "DORLEVEL.NETSISPACKAGE.SET_NETCLIENT_IDENTIFIER";
                    orclcon.CommandType = CommandType.StoredProcedure;
                    orclcon.Parameters.Clear();
                    // A new GUID per call gives each registered connection its own client
                    // identifier.
                    orclcon.Parameters.Add(new OracleParameter("SESSIONIDENTIFIER", OracleDbType.Varchar2)).Value = "RC20_" + Guid.NewGuid();

                    orclcon.ExecuteNonQuery();



                    orclcon.CommandText = _schema + ".NETPROCESSID";
                    orclcon.CommandType = CommandType.StoredProcedure;
                    orclcon.Parameters.Clear();

                    // NETPROCESSID is called as a function; its result comes back through this
                    // ReturnValue parameter, sized for the largest VARCHAR2 text.
                    OracleParameter returnVal = new OracleParameter("returnVal", OracleDbType.Varchar2, ID_LENGTH);


                    returnVal.Direction = ParameterDirection.ReturnValue;
                    orclcon.Parameters.Add(returnVal);

                    orclcon.ExecuteNonQuery();
                    var NewProcessID = orclcon.Parameters["returnVal"].Value.ToString();


                    // Throws before anything is inserted, and the finally block still closes the
                    // connection.
                    if (NewProcessID.isNotAssigned())
                    {

                        throw new Exception("NetporocessID Set Edilemedi");

                    }





                    // Makes the unqualified NETSESSION in the insert resolve to the table in
                    // _schema.
                    String pAltert = "ALTER SESSION SET CURRENT_SCHEMA=" + _schema;

                    dbConnection.Execute(pAltert);




                    String InsertSQL = "INSERT INTO NETSESSION(PROCESSID, ISLETME_KODU, SUBE_KODU, NETUSERID, NETUSERNAME, MERKEZMI, " +
                                                "LOGTUTULACAK, ILERIGUVENLIKSISTEMI, NETUSERGRPID, WORKPLACEVARMI, CARIKULTIPI, MUHKULTIPI," +
                                               "ESNEKYAPVARMI, NETKEY) " +
                                               "VALUES(:PID, :PISLETME_KODU," +
                                               ":PSUBE_KODU," +
                                               ":PNETUSERID," +
                                               ":PNETUSERNAME," +
                                               ":PMERKEZMI, " +
                                               ":PLOGTUTULACAK, " +
                                               ":PILERIGUVENLIKSISTEMI, " +
                                               ":PNETUSERGRPID, " +
                                               ":PWORKPLACEVARMI, " +
                                               ":PCARIKULTIPI, " +
                                               ":PMUHKULTIPI, " +
                                               ":PESNEKYAPVARMI, " +
                                               ":PNETKEY)";



                    orclcon.CommandType = CommandType.Text;
                    orclcon.CommandText = InsertSQL;

                    orclcon.Parameters.Clear();

                    orclcon.Parameters.Add(new OracleParameter("PID", OracleDbType.Varchar2, ID_LENGTH)).Value = NewProcessID;
                    orclcon.Parameters.Add(new OracleParameter("PNETUSERID", OracleDbType.Int32)).Value = _DorlevelSessionInfo.DorlevelUserId;
                    orclcon.Parameters.Add(new OracleParameter("PNETUSERNAME", OracleDbType.Varchar2)).Value = _DorlevelSessionInfo.UserName;
                    orclcon.Parameters.Add(new OracleParameter("PISLETME_KODU", OracleDbType.Int32)).Value = _DorlevelSessionInfo.IsletmeKodu;
                    orclcon.Parameters.Add(new OracleParameter("PSUBE_KODU", OracleDbType.Int32)).Value = _DorlevelSessionInfo.BranchId;
                    orclcon.Parameters.Add(new OracleParameter("PMERKEZMI", OracleDbType.Char)).Value = EH(_DorlevelSessionInfo.Merkezmi);
                    orclcon.Parameters.Add(new OracleParameter("PLOGTUTULACAK", OracleDbType.Char)).Value = _DorlevelSessionInfo.Log_Tutulacak;
                    orclcon.Parameters.Add(new OracleParameter("PILERIGUVENLIKSISTEMI", OracleDbType.Char)).Value = _DorlevelSessionInfo.IleriGuvenlikSistemi;
                    orclcon.Parameters.Add(new OracleParameter("PNETUSERGRPID", OracleDbType.Int32)).Value = _DorlevelSessionInfo.Dorlevel_UserGrp;
                    orclcon.Parameters.Add(new OracleParameter("PWORKPLACEVARMI", OracleDbType.Char)).Value = EH(_DorlevelSessionInfo.WorkPlaceVarMi);
                    orclcon.Parameters.Add(new OracleParameter("PCARIKULTIPI", OracleDbType.Int32)).Value = _DorlevelSessionInfo.CariKulTipi;
                    orclcon.Parameters.Add(new OracleParameter("PMUHKULTIPI", OracleDbType.Int32)).Value = _DorlevelSessionInfo.MuhKulTip;
                    orclcon.Parameters.Add(new OracleParameter("PESNEKYAPVARMI", OracleDbType.Char)).Value = EH(_DorlevelSessionInfo.EsnekYapVarMi);
                    orclcon.Parameters.Add(new OracleParameter("PNETKEY", OracleDbType.Varchar2)).Value = _DorlevelSessionInfo.NetKey;

                    orclcon.ExecuteNonQuery();

                    // Recorded only after the insert succeeded, so NetSessionSil deletes only rows
                    // that were written. Dictionary.Add throws if the same connection object is
                    // registered twice.
                    _DbConnectionSessiondDic.Add(dbConnection, NewProcessID);

                    // Called last, with no parameters, after the row for this process ID exists.
                    orclcon.CommandText = "SET_NETCONTEXT";
                    orclcon.CommandType = CommandType.StoredProcedure;
                    orclcon.Parameters.Clear();

                    orclcon.ExecuteNonQuery();

                    }
                    finally
                    {
                        // Closed even on failure; the exception still propagates to
                        // CreateConnection and its caller.
                        dbConnection.Close();
                    }




                }
                else
                {

                    // The connection is not opened here, so Dapper opens and closes it around each
                    // query and execute in this branch.
                    var SelectContext = dbConnection.Query<dynamic>("SELECT V$PROCESSID PROCESSID FROM NETCONTEXT");

                    // No context row yet: the procedure is run with the same session values that
                    // the Oracle branch inserts, then the context is read again below.
                    if (SelectContext.isNotAssigned() || SelectContext.Count() == 0)
                    {
                        String NsNetSesGuncelle = "EXEC NSP_FRNETSESGUNCELLE @PNETUSERID,@PNETUSERNAME,@PISLETME_KODU,@PSUBE_KODU,@PMERKEZMI,@PLOGTUTULACAK,@PILERIGUVENLIKSISTEMI,@PNETUSERGRPID,@PWORKPLACEVARMI,@PCARIKULTIPI,@PMUHKULTIPI,@PESNEKYAPVARMI,@PNETKEY";

                        DynamicParameters P = new DynamicParameters();

                        P.Add("@PNETUSERID", _DorlevelSessionInfo.DorlevelUserId);
                        P.Add("@PNETUSERNAME", _DorlevelSessionInfo.UserName);
                        P.Add("@PISLETME_KODU", _DorlevelSessionInfo.IsletmeKodu);
                        P.Add("@PSUBE_KODU", _DorlevelSessionInfo.BranchId);
                        P.Add("@PMERKEZMI", EH(_DorlevelSessionInfo.Merkezmi));
                        P.Add("@PLOGTUTULACAK", _DorlevelSessionInfo.Log_Tutulacak);
                        P.Add("@PILERIGUVENLIKSISTEMI", _DorlevelSessionInfo.IleriGuvenlikSistemi);
                        P.Add("@PNETUSERGRPID", _DorlevelSessionInfo.Dorlevel_UserGrp);
                        P.Add("@PWORKPLACEVARMI", EH(_DorlevelSessionInfo.WorkPlaceVarMi));
                        P.Add("@PCARIKULTIPI", _DorlevelSessionInfo.CariKulTipi);
                        P.Add("@PMUHKULTIPI", _DorlevelSessionInfo.MuhKulTip);
                        P.Add("@PESNEKYAPVARMI", EH(_DorlevelSessionInfo.EsnekYapVarMi));
                        P.Add("@PNETKEY", _DorlevelSessionInfo.NetKey);

                        dbConnection.Execute(NsNetSesGuncelle, P);

                    }
                    else
                    {
                        SelectContext = null;
                    }


                    SelectContext = dbConnection.Query<dynamic>("SELECT V$PROCESSID PROCESSID FROM NETCONTEXT");



                    // If NETCONTEXT still returns no row, nothing is recorded and NetSessionSil
                    // will have no row to delete for this connection.
                    if (SelectContext.isAssigned() && SelectContext.Count() > 0)
                    {
                        _DbConnectionSessiondDic.Add(dbConnection, SelectContext.ElementAt(0).PROCESSID);
                    }

                    dbConnection.Close();



                }

            }

        }
        void AlterOracleSession()
        {



            // The schema name is concatenated straight into the statement text.
            String pAltert = "ALTER SESSION SET CURRENT_SCHEMA=" + _schema;

            // With an assigned session, CreateConnection also registers a NETSESSION row for this
            // connection and hands it back closed, hence the state check before opening.
            using (var connection = CreateConnection())
            {

                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }

                connection.Query(pAltert);

                connection.Close();

            }






        }

        /// <summary>
        /// Neither Dispose nor the finalizer deletes NETSESSION rows; NetSessionSil has to be
        /// called explicitly for that.
        /// </summary>
        public void Dispose()
        {

        }

        public IEnumerable<dynamic> ExecuteCustomSQL(String _SQL)
        {
            return ExecuteCustomSQL(_SQL, null);
        }

        /// <summary>
        /// On SQL Server, sets three session-context keys on the connection the query then uses, so SQL reading
        /// SESSION_CONTEXT sees this user, group and branch. The explicit Open matters: Dapper
        /// leaves an already open connection open, whereas a closed one is opened and closed around
        /// each call.
        /// </summary>
        private IEnumerable<dynamic> ExecuteCustomSQL(String _SQL, object pParams)
        {
            // Each call gets a new connection from CreateConnection, so with an assigned session
            // every query also registers a NETSESSION row.
            using (IDbConnection Connection = CreateConnection())
            {

                // User, group and branch IDs are interpolated into the statement text as quoted
                // strings.
                if (_DorlevelSessionInfo.isAssigned() && ConnectionHelper.Self.DbProvider == DbProviderType.MsSql)
                {
                    Connection.Open();

                    var multi = Connection.QueryMultiple(
                     $"EXEC sp_set_session_context 'DORLEVEL_USER_ID', '{_DorlevelSessionInfo.DorlevelUserId}'; " +
                     $"EXEC sp_set_session_context 'DORLEVEL_GROUP_ID', '{_DorlevelSessionInfo.Dorlevel_UserGrp}';" +
                     $"EXEC sp_set_session_context 'DORLEVEL_BRANCH_ID', '{_DorlevelSessionInfo.BranchId}';");
                    var p = multi.Read<String>().SingleOrDefault();
                }


                // Dapper buffers the rows by default, so the result can still be enumerated after
                // the using block disposes the connection.
                IEnumerable<dynamic> Result = Connection.Query<dynamic>(_SQL, pParams);






                return Result;
            }
        }

        public ExecuteSqlResponse ExecuteSqlOn64BitService(String sql)
        {

            // Both checks use GetLang without Turkish conversion and raise an NtMblException with
            // code 500 and the text for 7449 or 7450.
            if (_DorlevelSessionInfo.isNotAssigned())
            {
                throw new NtMblException(500, GetLang(7449, TemelsetModule.nmDorlevel, false));
            }

            if (_RestServiceManager.isNotAssigned())
            {
                throw new NtMblException(500, GetLang(7450, TemelsetModule.nmDorlevel, false));
            }

            // The SQL runs on the remote service, not on a local connection, with the session
            // described by its JSON.
            return _RestServiceManager.ExecuteSql(sql, _DorlevelSessionInfo.NetSessionInfoJson);


        }
        /// <summary>
        /// Switches the repository to another session; InitializeRepo then rebuilds the connection
        /// string for its DbName and starts an empty session map.
        /// </summary>
        public void SetNetSession(NetContextInfo PDorlevelSessionInfo)
        {
            _DorlevelSessionInfo = PDorlevelSessionInfo;
            InitializeRepo(_DorlevelSessionInfo.DbName);


        }

        public void SetLangPack(String pLangCode)
        {
            _LangDic = LanguagesHelper.GetLangDic(pLangCode);
        }

        /// <summary>
        /// Looks the ID up in the loaded dictionary for the given module and, by default, passes
        /// the text through ConvertFromTurkish.
        /// </summary>
        protected String GetLang(int pLangId, TemelsetModule pDorlevelModule = TemelsetModule.nmDorlevel, bool pConvertFromTurkish = true)
        {
            String Result = "";

            if (_LangDic.isAssigned())
            {
                Result = LanguagesHelper.GetLang(_LangDic, pLangId, pDorlevelModule);
            }
            else
            {
                // With no dictionary loaded, falls back to "ENUS" and keeps it for later calls; if
                // even that fails to load, the result stays "".
                SetLangPack("ENUS");
                if (_LangDic.isAssigned())
                {
                    Result = LanguagesHelper.GetLang(_LangDic, pLangId, pDorlevelModule);
                }
            }

            if (pConvertFromTurkish)
            {
                Result = Result.ConvertFromTurkish();
            }

            return Result;

        }

        public int GetUserGroupCode(String pCompany, String pBranchId, int pSSOUserId)
        {

            // Oracle binds with a colon prefix and SQL Server with @; every provider other than
            // Oracle gets the @ form.
            String branchParam = ConnectionHelper.Self.DbProvider == DbProviderType.Oracle ? ":SUBE_KODU" : "@SUBE_KODU";

            // The company is quoted before being used as the database or schema name, the branch
            // goes in as a bound parameter and the SSO user ID is inlined as integer text. For
            // example company "abc" on Oracle gives "\"ABC\".TBLKULLANP", and on SQL Server
            // "[abc]..TBLKULLANP".
            IEnumerable<dynamic> Userlist = ExecuteCustomSQL($"SELECT GRUPKODU FROM {DBTableName(QuoteSchemaName(pCompany), "TBLKULLANP")} WHERE SSOUSERID = {pSSOUserId.ToString()} AND SUBE_KODU = {branchParam}", new { SUBE_KODU = pBranchId });

            // Only the first matching row's GRUPKODU is returned; no match gives 0.
            if (Userlist.Count() > 0)
            {
                return Userlist.ElementAt(0).GRUPKODU;
            }

            return 0;


        }


        /// <summary>
        /// Quotes a schema name for the current provider; PostgreSQL and unknown providers get it
        /// unchanged.
        /// </summary>
        private static string QuoteSchemaName(string pSchema)
        {
            switch (ConnectionHelper.Self.DbProvider)
            {
                case DbProviderType.MsSql:
                    {
                        // QuoteIdentifier wraps the name in square brackets and doubles any
                        // closing bracket inside it.
                        using (var builder = new SqlCommandBuilder())
                        {
                            return builder.QuoteIdentifier(pSchema);
                        }
                    }
                case DbProviderType.Oracle:
                    {
                        // Names that are null or contain a double quote are rejected, since they
                        // cannot be wrapped in double quotes as they are. Quoted Oracle names are
                        // case-sensitive, so the name is upper-cased to match objects created
                        // without quotes.
                        if (pSchema == null || pSchema.Contains('"'))
                            throw new ArgumentException("Invalid schema name", nameof(pSchema));
                        return "\"" + pSchema.ToUpperInvariant() + "\"";
                    }
                default:
                    {
                        return pSchema;
                    }
            }
        }


        /// <summary>
        /// Runs a trivial query that just returns a constant; an exception from opening or querying
        /// is what signals a failed test. The rows are discarded.
        /// </summary>
        public void OpenForTestConnection()
        {
            var SQl = "";

            switch (ConnectionHelper.Self.DbProvider)
            {
                case DbProviderType.MsSql:
                    {
                        SQl = "SELECT 'OPENFORTESTCONNECTION'";
                        break;

                    }
                case DbProviderType.Oracle:
                    {
                        SQl = "SELECT 'OPENFORTESTCONNECTION' FROM DUAL";

                        break;
                    }
                case DbProviderType.Postgre:
                    {
                        // PostgreSQL is rejected before any connection is created.
                        throw new NotSupportedException();

                    }
                default:
                    {
                        SQl = "";
                        break;
                    }
            }

            // Goes through ExecuteCustomSQL, so with an assigned session the test also registers a
            // NETSESSION row and, on SQL Server, sets the session context.
            ExecuteCustomSQL(SQl);

        }




    }
}
