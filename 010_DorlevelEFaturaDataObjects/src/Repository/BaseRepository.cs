/*
 * Holds process-wide database settings and hands the rest of the data layer connections, commands
 * and adapters from an ADO.NET provider factory chosen at configuration time. Configure must run
 * first. It stores the connection string, schema and provider in static fields, checks for the XML
 * bytes column and adds it if missing, and on SQL Server reads the database collation and version
 * once. Commands built here pass through FixCommand, which rewrites their text and parameters for
 * SQL Server or for Oracle-style providers before they run. Instances add only a per-object queue
 * of extra statements, which ExecuteExternalSqls runs against a caller's command and then empties.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Text;
using System.Reflection;

namespace Dorlevel.EFatura.DataObjects.Repository
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class BaseRepository
    {
        /// <summary>
        /// These static fields are shared by every caller in the process, so a second Configure
        /// call replaces the factory, connection string and schema for all of them.
        /// </summary>
        private static DbProviderFactory _providerFactory;
        private static string _connectionString;
        private static string _schema;
        private static ProviderType _providerType;
        /// <summary>
        /// Per-instance queue that AddExternalSql fills and ExecuteExternalSqls empties; it stays
        /// null until the first add.
        /// </summary>
        private List<EfExternalSql> _sqlList;

        /// <summary>
        /// Only SetCollation sets these flags, so both stay false for non-SQL Server providers and
        /// when the collation query fails.
        /// </summary>
        private static bool _isTurkishCollation;
        private static bool _isSql2005;
        /// <summary>
        /// Once this is true, later Configure calls skip the collation query.
        /// </summary>
        private static bool _isCoallationSet;

        /// <summary>
        /// Cached result of CheckXmlBytesColumns; while it is false, every Configure call runs the
        /// check again.
        /// </summary>
        private static bool _xmlBytesColumnExists;

        #region Public Methods

        public static Boolean Test { get; set; }

        public static string ConnectionString
        {
            get { return _connectionString; }
        }

        public static string Schema
        {
            get { return _schema; }
        }

        public static ProviderType GetProviderType()
        {
            return _providerType;
        }

        /// <summary>
        /// Meaningful only after Configure has run with the SqlClient provider; otherwise it
        /// returns false.
        /// </summary>
        public static bool IsTurkishCollation()
        {
            return _isTurkishCollation;
        }

        public static bool IsSql2005()
        {
            return _isSql2005;
        }

        private static DbCommand CreateCommand()
        {
            return _providerFactory.CreateCommand();
        }

        /// <summary>
        /// Reads the collation name and server version of the named database and turns them into
        /// the two flags. The reader is opened with CloseConnection, so closing the reader also
        /// closes the connection; the finally block covers the case where an exception left the
        /// connection open. If several rows come back, the last row wins; if none do, both strings
        /// stay empty and both flags become false.
        /// </summary>
        private static void SetCollation(string databasename)
        {
            DbConnection conn = null;
            string collationName = string.Empty;
            string version = string.Empty;

            try
            {
                conn = CreateConnection();
                {
                    conn.Open();

                    DbCommand cmd = conn.CreateCommand();
                    cmd.CommandText = SqlStrings.GetCollation;

                    DbParameter prmDbName = cmd.CreateParameter();
                    prmDbName.ParameterName = "DATABASENAME";
                    prmDbName.DbType = DbType.String;
                    prmDbName.Value = databasename;
                    cmd.Parameters.Add(prmDbName);

                    FixCommand(cmd);

                    DbDataReader rdr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                    while (rdr.Read())
                    {
                        collationName = rdr["collation_name"] != System.DBNull.Value ? rdr["collation_name"].ToString().ConvertToTurkish() : string.Empty;
                        version = rdr["Version"] != System.DBNull.Value ? rdr["Version"].ToString().ConvertToTurkish() : string.Empty;
                    }

                    rdr.Close();

                    _isCoallationSet = true;
                }
            }
            catch (Exception ex)
            {
                // An exception is logged only while the connection is still open; otherwise it is
                // dropped. Either way the collation flag stays false, so the next Configure call
                // retries, and the flags below are still computed from whatever was read.
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    EFaturaRepository.InsertLog(string.Format("Error on GetEnvelopeXml:{0}", ex));
                }
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }
            }

            // These are case-insensitive substring tests. A collation such as Turkish_CI_AS sets
            // the Turkish flag, and a version text containing 2005 sets the SQL 2005 flag.
            _isTurkishCollation = collationName.IndexOf("TURKISH", StringComparison.InvariantCultureIgnoreCase) != -1;
            _isSql2005 = version.IndexOf("2005", StringComparison.InvariantCultureIgnoreCase) != -1;
        }

        /// <summary>
        /// Returns one ColumnDefinition per row of the column-definition query for the named table.
        /// After an exception it returns the rows read so far, possibly none, so an empty list can
        /// mean either an unknown table or a failed query.
        /// </summary>
        public static List<ColumnDefinition> GetTableDefinition(string tableName)
        {
            DbConnection conn = null;
            List<ColumnDefinition> retList = new List<ColumnDefinition>();

            try
            {
                conn = CreateConnection();
                {
                    conn.Open();

                    DbCommand cmd = conn.CreateCommand();
                    cmd.CommandText = SqlStrings.GetColumnDefinition;

                    DbParameter prmTableName = cmd.CreateParameter();
                    prmTableName.ParameterName = "TABLENAME";
                    prmTableName.DbType = DbType.String;
                    prmTableName.Value = tableName;
                    cmd.Parameters.Add(prmTableName);

                    FixCommand(cmd);

                    DbDataReader rdr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                    while (rdr.Read())
                    {
                        // A null name or type becomes an empty string, and a row with no maximum
                        // length gets Length 0.
                        ColumnDefinition def = new ColumnDefinition
                        {
                            ColumnName = rdr["COLUMN_NAME"] != System.DBNull.Value ? rdr["COLUMN_NAME"].ToString() : string.Empty,
                            DataType = rdr["DATA_TYPE"] != System.DBNull.Value ? rdr["DATA_TYPE"].ToString() : string.Empty,
                            Length = rdr["CHARACTER_MAXIMUM_LENGTH"] != System.DBNull.Value ? Convert.ToInt32(rdr["CHARACTER_MAXIMUM_LENGTH"]) : 0
                        };

                        retList.Add(def);
                    }

                    rdr.Close();
                }

                return retList;
            }
            catch (Exception ex)
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    EFaturaRepository.InsertLog(string.Format("Error on GetEnvelopeXml:{0}", ex));
                }
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }
            }

            return retList;
        }

        public static Boolean XmlBytesColumnsExists()
        {
            return _xmlBytesColumnExists;
        }

        #endregion

        /// <summary>
        /// Must be called before any member that opens a connection, and throws on an empty
        /// connection string. The factory and fields are set first because CheckXmlBytesColumns and
        /// SetCollation both go through CreateConnection. The XML bytes check then runs for every
        /// provider, while the collation read runs only for SqlClient and only until it has once
        /// succeeded.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
		public static void Configure(string connectionString, string schema, ProviderType providerType)
		{
            if (String.IsNullOrEmpty(connectionString))
            {
                throw new Exception("ConnectionString is not configured");
            }

            _providerType = providerType;

		    string invariantName = string.Empty;

            // A provider type not listed here leaves the invariant name empty, and
            // DbProviderFactories.GetFactory then throws. At that point only the provider type
            // field has changed.
            switch (providerType)
            {
                case ProviderType.SystemDataSqlClient:
                    invariantName = "System.Data.SqlClient";
                    break;
                case ProviderType.SystemDataOracleClient:
                    invariantName = "System.Data.OracleClient";
                    break;
                case ProviderType.OracleDataAccessClient:
                    invariantName = "Oracle.DataAccess.Client";
                    break;
            }

            _providerFactory = DbProviderFactories.GetFactory(invariantName);
            // A null schema is stored as an empty string, so Schema never returns null.
            _schema = String.IsNullOrEmpty(schema) ? string.Empty : schema;
            _connectionString = connectionString;

            if (!_xmlBytesColumnExists)
            {
                CheckXmlBytesColumns();
            }

            if (_providerType != ProviderType.SystemDataSqlClient)
            {
                return;
            }

            if (_isCoallationSet)
            {
                return;
            }

            DbConnectionStringBuilder csBuilder = new DbConnectionStringBuilder();
            csBuilder.ConnectionString = connectionString;

            // The database name comes from the connection string's Initial Catalog, and this key
            // lookup ignores case; without that key the schema is used instead. For example,
            // Initial Catalog=ABC gives ABC.
            string databasename = csBuilder.ContainsKey("initial catalog") ? csBuilder["initial catalog"].ToString() : Schema;

            SetCollation(databasename);
        }

        /// <summary>
        /// Rewrites a command in place for the configured database. Call it once per command text,
        /// after all parameters are added, because a second call would append the identity clause
        /// again. The text uses a {0} placeholder for the table prefix, so any literal braces must
        /// be doubled for string.Format. Only the first output parameter is used to return a
        /// generated key.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public static void FixCommand(IDbCommand command, bool dorlevelDb = false)
        {
            // Every command passed through here gets a ten-minute timeout.
            command.CommandTimeout = 600;

            IEnumerable<DbParameter> parameters = from DbParameter t in command.Parameters
                                                  where t.Direction == ParameterDirection.Output
                                                  select t;
            DbParameter dbOutputParameter = null;

            StringBuilder sbText = new StringBuilder();
            if (parameters.Any())
            {
                dbOutputParameter = parameters.First();
            }

            // SQL Server branch: {0} becomes DORLEVEL.. when dorlevelDb is set and nothing
            // otherwise. For example, SELECT * FROM {0}T becomes SELECT * FROM T, and an output
            // parameter named ID appends SET @ID=SCOPE_IDENTITY().
            if (command is System.Data.SqlClient.SqlCommand)
            {
                command.CommandText = string.Format(command.CommandText,
                    dorlevelDb ? "DORLEVEL.." : string.Empty);

                if (dbOutputParameter != null)
                {
                    sbText.Append(command.CommandText);
                    sbText.Append(string.Format(" SET @{0}=SCOPE_IDENTITY()", dbOutputParameter.ParameterName));
                    command.CommandText = sbText.ToString();
                }

                foreach (IDataParameter param in command.Parameters)
                {
                    // Only non-null input strings are converted; output parameters and DBNull
                    // values are left as they are.
                    if (param.DbType == DbType.String && param.Value != DBNull.Value && param.Direction == ParameterDirection.Input)
                    {
                        param.Value = param.Value.ToString().ConvertFromTurkish();
                        GC.Collect();
                    }
                }

                return;
            }

            // Other providers: BindByName is set through reflection when the command type has such
            // a property, so parameters are matched by name rather than by position.
            PropertyInfo bindByNamePropInfo = command.GetType().GetProperty("BindByName");
            if (bindByNamePropInfo != null)
                bindByNamePropInfo.SetValue(command, true, null);

            // {0} becomes DORLEVEL. or the schema plus a dot, so schema S turns SELECT * FROM {0}T
            // into SELECT * FROM S.T. Every @ in the text then becomes a colon, including any @
            // inside string literals.
            command.CommandText = string.Format(command.CommandText, dorlevelDb ? "DORLEVEL." : Schema + ".");
            command.CommandText = command.CommandText.Replace("@", ":");

            foreach (IDataParameter param in command.Parameters)
            {
                param.ParameterName = param.ParameterName.Replace("@", ":");
                // Only for a command type without BindByName is the XMLVERI parameter's OracleType
                // property set through reflection, and only if the parameter has that property.
                if (param.ParameterName.Equals("XMLVERI", StringComparison.InvariantCultureIgnoreCase)
                    && bindByNamePropInfo == null)
                {
                    PropertyInfo ndpropinfo = param.GetType().GetProperty("OracleType");
                    if (ndpropinfo != null)
                    {
                        ndpropinfo.SetValue(param, 4, null); //=OracleType Clob
                    }
                }
            }

            // Oracle counterpart of the identity clause: an output parameter named ID appends
            // RETURNING ID INTO :ID.
            if (dbOutputParameter != null)
            {
                sbText.Append(command.CommandText);
                sbText.Append(string.Format(" RETURNING {0} INTO :{0}", dbOutputParameter.ParameterName));
                command.CommandText = sbText.ToString();
            }
        }

        /// <summary>
        /// Queues a statement for the next ExecuteExternalSqls call on this instance; a statement
        /// queued twice runs twice.
        /// </summary>
        public void AddExternalSql(EfExternalSql sql)
        {
            if (_sqlList == null)
            {
                _sqlList = new List<EfExternalSql>();
            }
            _sqlList.Add(sql);
        }

        /// <summary>
        /// Runs the queued statements in order on the caller's command, which must already have an
        /// open connection; it does nothing when the queue is empty. Parameter values come from
        /// properties of tableObj read by reflection. Afterwards the queue and the command's
        /// parameters are cleared, so each statement runs once. If a statement throws, the
        /// remaining statements and the clear-out are skipped and the queue keeps all its entries.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public void ExecuteExternalSqls(DbCommand cmd, object tableObj)
        {
            if (_sqlList != null && _sqlList.Count > 0)
            {
                cmd.Parameters.Clear();
                bool isSqlServer = cmd is System.Data.SqlClient.SqlCommand;
                // For other providers, the session's current schema is switched to the configured
                // schema so that unqualified names in the queued text resolve there. The queued
                // text is not passed through FixCommand.
                if (!isSqlServer)
                {
                    cmd.CommandText = string.Format("ALTER SESSION SET CURRENT_SCHEMA={0}", Schema);
                    cmd.ExecuteNonQuery();

                    PropertyInfo bindByNamePropInfo = cmd.GetType().GetProperty("BindByName");
                    if (bindByNamePropInfo != null)
                        bindByNamePropInfo.SetValue(cmd, true, null);
                }

                string prefix = isSqlServer ? "@" : ":";

                foreach (EfExternalSql extSql in _sqlList)
                {
                    cmd.Parameters.Clear();
                    cmd.CommandText = extSql.SqlText;
                    if (extSql.ParameterList != null && extSql.ParameterList.Count > 0)
                    {
                        // The index restarts at 0 for each statement. For example, with prefix @
                        // and a parameter X mapped to property ID, each X in the text becomes
                        // @EXTPRM0, and EXTPRM0 gets tableObj.ID, or DBNull when that value is
                        // null. The replace works on plain substrings, so X is also replaced where
                        // it appears inside other text.
                        int index = 0;
                        foreach (EfSqlParameter sqlParam in extSql.ParameterList)
                        {
                            var value = tableObj.GetType().GetProperty(sqlParam.ParameterPropertyName).GetValue(tableObj, null);
                            string prmName = "EXTPRM" + index++;
                            cmd.CommandText = cmd.CommandText.Replace(sqlParam.ParameterName, prefix + prmName);

                            DbParameter prm = cmd.CreateParameter();
                            prm.ParameterName = prmName;
                            prm.Value = value ?? DBNull.Value;
                            cmd.Parameters.Add(prm);
                        }
                    }
                    cmd.ExecuteNonQuery();
                }
                cmd.Parameters.Clear();
                _sqlList.Clear();
            }
        }

        /// <summary>
        /// Returns a new, unopened connection from the configured factory, which the caller owns
        /// and must dispose. It throws if no connection string has been configured and returns null
        /// if the factory yields no connection.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public static DbConnection CreateConnection()
        {
            if (String.IsNullOrEmpty(ConnectionString))
            {
                throw new Exception("ConnectionString is not configured");
            }

            DbConnection connection = _providerFactory.CreateConnection();
            if (connection == null)
                return null;
            connection.ConnectionString = ConnectionString;
            return connection;
        }

        /// <summary>
        /// Precondition: Configure has set the provider factory; this method does not check the
        /// connection string.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public static DbDataAdapter CreateDataAdapter()
        {
            return _providerFactory.CreateDataAdapter();
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public static DbCommandBuilder CreateCommandBuilder()
        {
            return _providerFactory.CreateCommandBuilder();
        }

        /// <summary>
        /// Runs the given text unchanged, without FixCommand, and returns true when the scalar
        /// result is greater than zero, so the text should return a count. A null scalar converts
        /// to 0 and gives false.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public static bool IfTableExists(string sqlText)
        {
            using (DbConnection workingConnection = CreateConnection())
            {
                workingConnection.Open();
                DbCommand cmdPattern = workingConnection.CreateCommand();

                try
                {
                    cmdPattern.CommandText = sqlText;
                    return (Convert.ToInt32(cmdPattern.ExecuteScalar()) > 0);
                }
                finally
                {
                    if (workingConnection.State == ConnectionState.Open)
                    {
                        workingConnection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern with the function-existence query and a FUNCTIONNAME parameter. The command
        /// is not passed through FixCommand, so its text and parameter name reach the provider
        /// exactly as written.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public static bool CheckFunctionExists(string functionName)
        {
            using (DbConnection workingConnection = CreateConnection())
            {
                workingConnection.Open();

                DbCommand cmdPattern = workingConnection.CreateCommand();
                try
                {
                    cmdPattern.CommandText = SqlStrings.CheckFunctionExistsSql;

                    DbParameter prmFunctionName = cmdPattern.CreateParameter();
                    prmFunctionName.ParameterName = "FUNCTIONNAME";
                    prmFunctionName.Value = functionName;
                    prmFunctionName.DbType = DbType.String;
                    cmdPattern.Parameters.Add(prmFunctionName);

                    return Convert.ToInt32(cmdPattern.ExecuteScalar()) > 0;
                }
                finally
                {
                    if (workingConnection.State == ConnectionState.Open)
                    {
                        workingConnection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Runs the function-creation script with dorlevelDb set, so its {0} placeholder becomes
        /// the DORLEVEL prefix. Exceptions reach the caller after the connection is closed.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public static void CreateEfEngFunction()
        {
            using (DbConnection workingConnection = CreateConnection())
            {
                workingConnection.Open();

                DbCommand cmdPattern = workingConnection.CreateCommand();
                try
                {
                    cmdPattern.CommandText = SqlStrings.CreateEFENGFunction;
                    FixCommand(cmdPattern, dorlevelDb: true);
                    cmdPattern.ExecuteNonQuery();
                }
                finally
                {
                    if (workingConnection.State == ConnectionState.Open)
                    {
                        workingConnection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Sets the cached flag from a count query and, when the column is missing, alters the
        /// envelope table to add it. The SQL Server query needs no schema, while other providers
        /// get the schema formatted into theirs. Any failure, including one in the alter, leaves
        /// the flag false so the next Configure tries again.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        static void CheckXmlBytesColumns()
        {
            DbConnection conn = null;
            try
            {
                conn = CreateConnection();
                {
                    conn.Open();
                    DbCommand cmd = conn.CreateCommand();
                    cmd.CommandText = _providerType == ProviderType.SystemDataSqlClient
                                          ? SqlStrings.CheckXmlBytesColumn
                                          : string.Format(SqlStrings.CheckXmlBytesColumnOra, _schema);

                    FixCommand(cmd);
                    _xmlBytesColumnExists = Convert.ToInt32(cmd.ExecuteScalar()) > 0;

                    // The column exists, so nothing else is needed; the finally block closes the
                    // connection.
                    if (_xmlBytesColumnExists)
                    {
                        return;
                    }

                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }

                    // After a successful alter the flag is still false, so the next Configure call
                    // repeats the count query.
                    cmd.CommandText = _providerType == ProviderType.SystemDataSqlClient
                                  ? SqlStrings.AlterZarfForXmlBytes
                                  : SqlStrings.AlterZarfForXmlBytesOra;

                    FixCommand(cmd);
                    cmd.ExecuteNonQuery();

                    if (_providerType != ProviderType.SystemDataSqlClient)
                    {
                        return;
                    }

                    // sp_refreshview updates the stored metadata of the EFATZARF view so that it
                    // sees the table's new column; other providers have already returned before
                    // this step.
                    cmd.CommandText = "sp_refreshview 'EFATZARF'";
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    EFaturaRepository.InsertLog(string.Format("Error on CheckXmlBytesColumns:{0}", ex));
                }
                _xmlBytesColumnExists = false;
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }
    }
}
