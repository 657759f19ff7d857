/*
 * Runs ADO.NET queries against either SQL Server or Oracle, picking the provider from the
 * connection string and opening a new connection for every query. The constructor sets things up
 * in a fixed order. It chooses the provider factory, points the session at the session info's
 * database, decides whether text needs Turkish character conversion, and finally registers a
 * NETSESSION row when session info is present. The query methods catch exceptions and return them
 * in a DBResult. When the database collation is not Turkish, they pass text results through
 * ConvertToTurkish. Dispose deletes the NETSESSION rows recorded during setup.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OracleClient;
using System.Linq;
using System.Text;

namespace BriraRia
{
    public class NetDB : IDisposable
    {
        /// <summary>
        /// Chosen once in the constructor and used by CreateConnection for every connection.
        /// </summary>
        private DbProviderFactory _providerFactory;
        /// <summary>
        /// Every new connection uses this string. For SQL Server the constructor replaces it with
        /// the edited builder text, so queries run against the session's database.
        /// </summary>
        private string _connectionString;
        private DbConnectionStringBuilder _builder;
        /// <summary>
        /// Process ids of the NETSESSION rows this instance registered, stored as both key and
        /// value. NetSessionAyarla adds to it, and NetSessionSil deletes the matching rows and
        /// empties it.
        /// </summary>
        private Dictionary<string, string> _DbConnectionSessiondDic = new Dictionary<string, string>();

        public NetContextInfo DorlevelSessionInfo;
        public DorlevelDBProvider DbProvider;
        /// <summary>
        /// Set to true for Oracle. For SQL Server it is true only when the database collation name
        /// contains TURKISH. When false, QueryScalar and QueryDataTable run their results through
        /// ConvertToTurkish.
        /// </summary>
        public bool TurkishCollationSupported;

        public NetDB(NetContextInfo pDorlevelSessionInfo, string pConnectionString)
        {
            DorlevelSessionInfo = pDorlevelSessionInfo;
            _connectionString = pConnectionString;

            _builder = new DbConnectionStringBuilder { ConnectionString = _connectionString };
            string[] oKeys = new string[_builder.Keys.Count];
            _builder.Keys.CopyTo(oKeys, 0);
            // A key equal to "Initial Catalog", ignoring case, marks SQL Server, and every other
            // string is treated as Oracle. For example, "Data Source=srv;Initial Catalog=db"
            // selects System.Data.SqlClient, while "Data Source=orcl;User Id=u" selects
            // System.Data.OracleClient.
            bool isSqlProvider = oKeys.Any((t) => { return t.Equals("Initial Catalog", StringComparison.InvariantCultureIgnoreCase); });
            string factoryName = isSqlProvider ? "System.Data.SqlClient" : "System.Data.OracleClient";
            DbProvider = isSqlProvider ? DorlevelDBProvider.MsSql : DorlevelDBProvider.Oracle;
            _providerFactory = DbProviderFactories.GetFactory(factoryName);

            if (DbProvider == DorlevelDBProvider.Oracle)
            {

                string queryString = "ALTER SESSION SET CURRENT_SCHEMA=" + DorlevelSessionInfo.DbName;
                // QueryExecute opens through CreateConnection, whose StateChange handler already
                // sets the schema on open. Later queries get the schema again through that same
                // handler, not from this call.
                QueryExecute(queryString);
                TurkishCollationSupported = true;
            }
            else
            {
                // Initial Catalog must be rewritten and copied back into _connectionString before
                // the collation query, because QueryScalar connects with _connectionString.
                _builder["Initial Catalog"] = DorlevelSessionInfo.DbName;
                _builder["application name"] = "SSOTester";
                // Appends the handle to the application name. For example, a BasisClassHandle of
                // 42 gives the name "SSOTester 42".
                if (DorlevelSessionInfo.isAssigned()) { _builder["application name"] = $"{_builder["application name"]} {DorlevelSessionInfo.BasisClassHandle}"; }
                _connectionString = _builder.ConnectionString;
                // The database name has its single quotes doubled. TurkishCollationSupported is
                // still false at this point, so the returned collation name passes through
                // ConvertToTurkish before the TURKISH check. A null ScalarValue leaves the flag
                // false.
                DBResult retVal = QueryScalar("SELECT collation_name FROM sys.databases WHERE name ='" + (DorlevelSessionInfo.DbName ?? "").Replace("'", "''") + "'");
                TurkishCollationSupported = retVal.ScalarValue != null && retVal.ScalarValue.IndexOf("TURKISH", StringComparison.InvariantCultureIgnoreCase) != -1;
            }
            // Registration comes last because it needs the provider, the database in the
            // connection string and the collation flag to be set first.
            if (DorlevelSessionInfo.isAssigned()) { NetSessionAyarla(); }

        }

        ~NetDB()
        {

        }

        public void Dispose()
        {
            // Rows registered by the constructor are removed before the garbage collection calls.
            // NetSessionSil empties its list, so a second Dispose deletes nothing.
            if (DorlevelSessionInfo.isAssigned()) { NetSessionSil(); }
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        public string GetPythonConnectionString(string pConnectionString)
        {
            // Reads the server, database, user and password keys and builds a SQLAlchemy
            // mssql+pyodbc URL wrapped in single quotes. The builder indexer throws
            // ArgumentException when a key is missing. For example, "Data Source=srv;Initial
            // Catalog=db;User ID=u;Password=p" gives SERVER=srv;DATABASE=db;UID=u;PWD=p after the
            // driver part.
            DbConnectionStringBuilder oConnStringBuilder = new DbConnectionStringBuilder { ConnectionString = pConnectionString };

            var mssqlServerIp = oConnStringBuilder["data source"];
            var mssqlDbName = oConnStringBuilder["initial catalog"];
            var mssqlUsername = oConnStringBuilder["user id"];
            var mssqlUserpwd = oConnStringBuilder["password"];

            return "'mssql+pyodbc:///?odbc_connect=DRIVER={SQL Server Native Client 11.0};SERVER=" + mssqlServerIp + ";DATABASE=" + mssqlDbName + ";UID=" + mssqlUsername + ";PWD=" + mssqlUserpwd + "'";
        }

        /// <summary>
        /// Runs a non-query on its own connection and returns the rows affected. Any exception,
        /// including one from CreateConnection or Open, is caught and its message stored. IsSuccess
        /// is set only after ExecuteNonQuery returns.
        /// </summary>
        public DBResult QueryExecute(string queryString, CommandType cmdType = CommandType.Text, List<NetDBParam> parameters = null)
        {
            DBResult R = new DBResult();
            try
            {
                using (DbConnection conn = CreateConnection())
                {
                    using (DbCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = queryString;
                        cmd.CommandType = cmdType;
                        // A null or empty list adds no parameters.
                        if (parameters.isAssigned() && parameters.Count() > 0)
                        {
                            foreach (NetDBParam param in parameters)
                            {
                                DbParameter dbParam = cmd.CreateParameter();
                                dbParam.DbType = param.ParamType;
                                // For example, a parameter named "PNETUSERID" becomes
                                // "@PNETUSERID" on SQL Server and "XPNETUSERID" on Oracle.
                                if (DbProvider == DorlevelDBProvider.MsSql) { dbParam.ParameterName = "@" + param.Name; } else { dbParam.ParameterName = "X" + param.Name; }
                                dbParam.Value = param.Value;
                                cmd.Parameters.Add(dbParam);
                            }
                        }
                        // Opening fires StateChange, so Oracle connections set the current schema
                        // before the command runs.
                        if (conn.State != ConnectionState.Open) { conn.Open(); }
                        R.RowsAffected = cmd.ExecuteNonQuery();
                        R.IsSuccess = true;
                    }
                }
            }
            catch (Exception ex)
            {
                R.ErrorMessage = ex.Message;
            }
            return R;
        }

        /// <summary>
        /// Reads only the first column of the first row. RowsAffected is 1 when a row comes back,
        /// not a row count. An empty result never sets IsSuccess to true, so callers should check
        /// IsSuccess rather than ScalarValue alone.
        /// </summary>
        public DBResult QueryScalar(string queryString)
        {
            DBResult R = new DBResult();
            try
            {
                using (DbConnection conn = CreateConnection())
                {
                    using (DbCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = queryString;
                        cmd.CommandType = CommandType.Text;
                        if (conn.State != ConnectionState.Open) { conn.Open(); }
                        DbDataReader oDr = cmd.ExecuteReader();
                        while (oDr.Read())
                        {
                            R.IsSuccess = true;
                            R.RowsAffected = 1;
                            if (TurkishCollationSupported)
                            {
                                // A DBNull value becomes an empty string through ToString.
                                R.ScalarValue = oDr[0].ToString();
                                break;
                            }
                            else
                            {
                                R.ScalarValue = ConvertToTurkish(oDr[0].ToString());
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                R.ErrorMessage = ex.Message;
            }
            return R;
        }

        /// <summary>
        /// Loads the whole result into a DataTable, and RowsAffected is the number of rows loaded.
        /// When the collation flag is false, string columns are converted to Turkish letters.
        /// </summary>
        public DBResult QueryDataTable(string queryString)
        {
            DBResult R = new DBResult();
            try
            {
                using (DbConnection conn = CreateConnection())
                {
                    using (DbCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = queryString;
                        cmd.CommandType = CommandType.Text;
                        if (conn.State != ConnectionState.Open) { conn.Open(); }
                        using (DbDataAdapter ad = CreateDataAdapter(cmd))
                        {
                            using (DataTable dt = new DataTable())
                            {
                                ad.Fill(dt);
                                R.IsSuccess = true;
                                R.RowsAffected = dt.Rows.Count;
                                if (TurkishCollationSupported)
                                {
                                    R.TableValue = dt;
                                }
                                else
                                {
                                    R.TableValue = ConvertToTurkish(dt);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                R.ErrorMessage = ex.Message;
            }
            return R;
        }

        DbDataAdapter CreateDataAdapter(DbCommand cmd)
        {
            // Finds the provider factory from the connection's namespace and builds an adapter
            // whose SelectCommand is the given command. For example, a SqlConnection resolves to
            // System.Data.SqlClient.
            DbDataAdapter DA = DbProviderFactories.GetFactory(cmd.Connection.GetType().Namespace).CreateDataAdapter();
            DA.SelectCommand = cmd;
            return DA;
        }

        /// <summary>
        /// Does the reverse of ConvertToTurkish, turning Turkish letters into their Western
        /// European counterparts, for example 'Ş' to 'Þ' and 'ı' to 'ý'. Null or empty input is
        /// returned unchanged.
        /// </summary>
        public string ConvertFromTurkish(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return s;
            }
            StringBuilder sb = new StringBuilder(s);
            return sb
                .Replace('Ğ', 'Ð')
                .Replace('Ü', 'Ü')
                .Replace('Ş', 'Þ')
                .Replace('İ', 'Ý')
                .Replace('Ö', 'Ö')
                .Replace('Ç', 'Ç')
                .Replace('I', 'I')
                .Replace('ğ', 'ð')
                .Replace('ü', 'ü')
                .Replace('ş', 'þ')
                .Replace('i', 'i')
                .Replace('ö', 'ö')
                .Replace('ç', 'ç')
                .Replace('ı', 'ý')
                .ToString();
        }

        /// <summary>
        /// Maps Western European letters to the Turkish letters that share their code positions in
        /// the single-byte Turkish and Western code pages. For example, 'Ð' becomes 'Ğ', 'Þ'
        /// becomes 'Ş', 'Ý' becomes 'İ' and 'ý' becomes 'ı', so "DÝÞ" turns into "DİŞ". Null or
        /// empty input is returned unchanged.
        /// </summary>
        public string ConvertToTurkish(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return s;
            }
            StringBuilder sb = new StringBuilder(s);
            return sb
                .Replace('Ð', 'Ğ')
                .Replace('Ü', 'Ü')
                .Replace('Þ', 'Ş')
                .Replace('Ý', 'İ')
                .Replace('Ö', 'Ö')
                .Replace('Ç', 'Ç')
                .Replace('I', 'I')
                .Replace('ð', 'ğ')
                .Replace('ü', 'ü')
                .Replace('þ', 'ş')
                .Replace('i', 'i')
                .Replace('ö', 'ö')
                .Replace('ç', 'ç')
                .Replace('ý', 'ı')
                .ToString();
        }

        /// <summary>
        /// Converts the table in place and returns the same instance. Only string-typed columns are
        /// touched. A DBNull cell is written back as an empty string, because its ToString is ""
        /// and ConvertToTurkish returns that unchanged.
        /// </summary>
        public DataTable ConvertToTurkish(DataTable dt)
        {
            foreach (DataRow dr in dt.Rows)
            {
                foreach (DataColumn dc in dt.Columns)
                {
                    if (dc.DataType == typeof(string))
                    {
                        dr.SetField(dc, ConvertToTurkish(dr[dc].ToString()));
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// Each call builds a new, unopened connection that the caller owns and must dispose. An
        /// empty connection string throws, and a null from the factory is returned as null.
        /// </summary>
        public DbConnection CreateConnection()
        {
            if (string.IsNullOrEmpty(_connectionString))
            {
                throw new Exception("ConnectionString is not configured");
            }
            DbConnection result = _providerFactory.CreateConnection();
            if (result == null)
            {
                return null;
            }
            result.ConnectionString = _connectionString;
            // With this handler attached, every Oracle connection made here sets CURRENT_SCHEMA
            // each time it opens.
            if (DbProvider == DorlevelDBProvider.Oracle) { result.StateChange += SetOracleSchema; }
            return result;
        }

        /// <summary>
        /// Fires on every state change but acts only when the connection has just opened, and it
        /// issues the schema change on that same connection.
        /// </summary>
        private void SetOracleSchema(object sender, StateChangeEventArgs e)
        {
            if (e.CurrentState != ConnectionState.Open) { return; }
            using (DbCommand cmd = ((DbConnection)sender).CreateCommand())
            {
                cmd.CommandText = "ALTER SESSION SET CURRENT_SCHEMA=" + DorlevelSessionInfo.DbName;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns the name of the SQL null-replacement function: "ISNULL" on SQL Server and "NVL"
        /// on Oracle, with ISNULL for any other provider value. For example, DbNullKey() + "(NAME,
        /// " + DbNullValueStr() + ")" gives "NVL(NAME, CHR(0))" on Oracle.
        /// </summary>
        public string DbNullKey()
        {
            var DbNull = "ISNULL";
            switch (DbProvider)
            {
                case DorlevelDBProvider.MsSql:
                    DbNull = "ISNULL";
                    break;
                case DorlevelDBProvider.Oracle:
                    DbNull = "NVL";
                    break;
            }
            return DbNull;
        }

        /// <summary>
        /// Returns the fallback literal used with DbNullKey: "''" on SQL Server and "CHR(0)" on
        /// Oracle, with "''" for any other provider value.
        /// </summary>
        public string DbNullValueStr()
        {
            var val = "''";
            switch (DbProvider)
            {
                case DorlevelDBProvider.MsSql:
                    val = "''";
                    break;
                case DorlevelDBProvider.Oracle:
                    val = "CHR(0)";
                    break;
            }
            return val;
        }

        #region Dorlevel Session Operations

        /// <summary>
        /// Turns a bool into the one-letter flag written to NETSESSION: true gives "E" and false
        /// gives "H".
        /// </summary>
        string EH(bool Value)
        {
            if (Value) { return "E"; }
            return "H";
        }


        private void NetSessionSil()
        {
            // SQL Server uses the DORLEVEL database with the V$PROCESSID column; Oracle uses the
            // current schema and PROCESSID.
            var Schema = "DORLEVEL..";
            var ColumnName = "V$PROCESSID";
            if (DbProvider == DorlevelDBProvider.Oracle) { Schema = ""; ColumnName = "PROCESSID"; }
            foreach (var _sessiondic in _DbConnectionSessiondDic.Keys)
            {
                // Doubles any single quotes in the id. For example, id RC20_x on Oracle gives
                // DELETE FROM NETSESSION WHERE PROCESSID='RC20_x'. A failed delete shows up only
                // in the DBResult, which is not read here.
                var SQL = "DELETE FROM " + Schema + "NETSESSION WHERE " + ColumnName + "='" + _sessiondic.Replace("'", "''") + "'";
                QueryExecute(SQL);
            }
            // Emptying the list means a repeated call finds nothing to delete.
            _DbConnectionSessiondDic.Clear();
        }

        /// <summary>
        /// Registers this instance's session in NETSESSION and records its process id so that
        /// NetSessionSil can remove the row later.
        /// </summary>
        private void NetSessionAyarla()
        {
            if (DbProvider == DorlevelDBProvider.Oracle)
            {
                // Oracle ids are made on the client as "RC20_" plus a new GUID, so each instance
                // registers its own id.
                var ID = "RC20_" + Guid.NewGuid().ToString();
                using (var conn = CreateConnection())
                {
                    // The cast holds because the Oracle factory is System.Data.OracleClient. Every
                    // step below reuses this one command and connection. As a result, the
                    // identifier set by the package procedure, the NETSESSION insert and
                    // SET_NETCONTEXT all run in the same database session.
                    OracleCommand Command = (OracleCommand)conn.CreateCommand();
                    Command.CommandText = "DORLEVEL.NETSISPACKAGE.SET_NETCLIENT_IDENTIFIER";
                    Command.CommandType = System.Data.CommandType.StoredProcedure;
                    Command.Parameters.Clear();
                    Command.Parameters.Add(new OracleParameter("SESSIONIDENTIFIER", OracleType.VarChar)).Value = ID;
                    if (conn.State != ConnectionState.Open) { conn.Open(); }
                    Command.ExecuteNonQuery();
                    _DbConnectionSessiondDic.Add(ID, ID);

                    string SQL = "INSERT INTO NETSESSION(PROCESSID, ISLETME_KODU, SUBE_KODU, NETUSERID, NETUSERNAME, MERKEZMI, LOGTUTULACAK, ILERIGUVENLIKSISTEMI, NETUSERGRPID, WORKPLACEVARMI, CARIKULTIPI, MUHKULTIPI," +
                        "ESNEKYAPVARMI, NETKEY) " +
                        "VALUES(:PID, :PISLETME_KODU,:PSUBE_KODU,:PNETUSERID,:PNETUSERNAME,:PMERKEZMI, :PLOGTUTULACAK, :PILERIGUVENLIKSISTEMI, :PNETUSERGRPID, :PWORKPLACEVARMI, :PCARIKULTIPI, :PMUHKULTIPI, :PESNEKYAPVARMI, :PNETKEY)";
                    Command.CommandType = System.Data.CommandType.Text;
                    Command.CommandText = SQL;
                    Command.Parameters.Clear();
                    Command.Parameters.Add(new OracleParameter("PID", OracleType.VarChar)).Value = ID;
                    Command.Parameters.Add(new OracleParameter("PNETUSERID", OracleType.Number)).Value = DorlevelSessionInfo.DorlevelUserId;
                    Command.Parameters.Add(new OracleParameter("PNETUSERNAME", OracleType.VarChar)).Value = DorlevelSessionInfo.UserName;
                    Command.Parameters.Add(new OracleParameter("PISLETME_KODU", OracleType.Number)).Value = DorlevelSessionInfo.IsletmeKodu;
                    Command.Parameters.Add(new OracleParameter("PSUBE_KODU", OracleType.Number)).Value = DorlevelSessionInfo.BranchId;
                    // The boolean fields go through EH, while Log_Tutulacak and
                    // IleriGuvenlikSistemi are passed as they are.
                    Command.Parameters.Add(new OracleParameter("PMERKEZMI", OracleType.Char)).Value = EH(DorlevelSessionInfo.Merkezmi);
                    Command.Parameters.Add(new OracleParameter("PLOGTUTULACAK", OracleType.Char)).Value = DorlevelSessionInfo.Log_Tutulacak;
                    Command.Parameters.Add(new OracleParameter("PILERIGUVENLIKSISTEMI", OracleType.Char)).Value = DorlevelSessionInfo.IleriGuvenlikSistemi;
                    Command.Parameters.Add(new OracleParameter("PNETUSERGRPID", OracleType.Number)).Value = DorlevelSessionInfo.Dorlevel_UserGrp;
                    Command.Parameters.Add(new OracleParameter("PWORKPLACEVARMI", OracleType.Char)).Value = EH(DorlevelSessionInfo.WorkPlaceVarMi);
                    Command.Parameters.Add(new OracleParameter("PCARIKULTIPI", OracleType.Number)).Value = DorlevelSessionInfo.CariKulTipi;
                    Command.Parameters.Add(new OracleParameter("PMUHKULTIPI", OracleType.Number)).Value = DorlevelSessionInfo.MuhKulTip;
                    Command.Parameters.Add(new OracleParameter("PESNEKYAPVARMI", OracleType.Char)).Value = EH(DorlevelSessionInfo.EsnekYapVarMi);
                    Command.Parameters.Add(new OracleParameter("PNETKEY", OracleType.VarChar)).Value = DorlevelSessionInfo.NetKey;
                    Command.ExecuteNonQuery();

                    // SET_NETCONTEXT takes no parameters, so the insert's parameters are cleared
                    // before it runs.
                    Command.CommandText = "SET_NETCONTEXT";
                    Command.CommandType = System.Data.CommandType.StoredProcedure;
                    Command.Parameters.Clear();
                    Command.ExecuteNonQuery();
                    conn.Close();
                }
            }
            else
            {
                // SQL Server registers through this stored procedure, called via QueryExecute,
                // which names each parameter "@" plus its Name.
                string SQLCommand = "NSP_FRNETSESGUNCELLE";
                var Parameters = new List<NetDBParam>()
                        {
                            new NetDBParam {ParamType = DbType.Int32,  Name = "PNETUSERID", Value= DorlevelSessionInfo.DorlevelUserId },
                            new NetDBParam {ParamType = DbType.String,  Name = "PNETUSERNAME", Value= DorlevelSessionInfo.UserName },
                            new NetDBParam {ParamType = DbType.Int32,  Name = "PISLETME_KODU", Value= DorlevelSessionInfo.IsletmeKodu },
                            new NetDBParam {ParamType = DbType.Int32,  Name = "PSUBE_KODU", Value= DorlevelSessionInfo.BranchId },
                            new NetDBParam {ParamType = DbType.String,  Name = "PMERKEZMI", Value= EH(DorlevelSessionInfo.Merkezmi) },
                            new NetDBParam {ParamType = DbType.String,  Name = "PLOGTUTULACAK", Value= DorlevelSessionInfo.Log_Tutulacak },
                            new NetDBParam {ParamType = DbType.String,  Name = "PILERIGUVENLIKSISTEMI", Value= DorlevelSessionInfo.IleriGuvenlikSistemi },
                            new NetDBParam {ParamType = DbType.Int32,  Name = "PNETUSERGRPID", Value= DorlevelSessionInfo.Dorlevel_UserGrp },
                            new NetDBParam {ParamType = DbType.String,  Name = "PWORKPLACEVARMI", Value= EH(DorlevelSessionInfo.WorkPlaceVarMi) },
                            new NetDBParam {ParamType = DbType.Int32,  Name = "PCARIKULTIPI", Value= DorlevelSessionInfo.CariKulTipi},
                            new NetDBParam {ParamType = DbType.Int32,  Name = "PMUHKULTIPI", Value= DorlevelSessionInfo.MuhKulTip},
                            new NetDBParam {ParamType = DbType.String,  Name = "PESNEKYAPVARMI", Value= EH(DorlevelSessionInfo.EsnekYapVarMi) },
                            new NetDBParam {ParamType = DbType.String,  Name = "PNETKEY", Value= DorlevelSessionInfo.NetKey }
                        };
                // A failed call stops registration instead of going on to read the process id.
                DBResult spResult = QueryExecute(SQLCommand, CommandType.StoredProcedure, Parameters);
                if (!spResult.IsSuccess) { throw new Exception(spResult.ErrorMessage); }
                // The process id comes from the server function only after the procedure succeeds.
                // Dictionary.Add throws on a null key or a repeated key, so a null ScalarValue or
                // a duplicate id raises an exception here.
                var Id = QueryScalar("SELECT DBO.NETPROCESSID()");
                _DbConnectionSessiondDic.Add(Id.ScalarValue, Id.ScalarValue);

            }
        }

        #endregion




    }
}
