/*
 * Holds one process-wide database configuration in static fields and builds connections, commands
 * and adapters from the ADO.NET provider factory it picks. Configure must run first. On SQL Server
 * it also queries the collation and server version once per process and caches them in flags read
 * through IsTurkishCollation and IsSql2005. FixCommand is the shared step each command passes
 * through after its parameters are added and before it executes. The remaining static methods each
 * open their own connection for one envelope query or update, and report failures through
 * InsertLog instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Dorlevel.EFatura.DataObjects.Entity;

namespace Dorlevel.EFatura.DataObjects.Repository
{
    /// <summary> 
    /// Base repository
    /// </summary> 
    [ComVisible(false)]
    public class ServiceRepository
    {
        /// <summary>
        /// Set by Configure from the provider type. CreateCommand, CreateDataAdapter and
        /// CreateCommandBuilder dereference it without a check, so they fail if Configure has not
        /// run.
        /// </summary>
        private static DbProviderFactory _providerFactory;
        private static string _connectionString;
        /// <summary>
        /// Stored as an empty string when Configure gets null or empty. FixCommand prefixes Oracle
        /// table names with it, and ExecuteExternalSqls switches the Oracle session to it.
        /// </summary>
        private static string _schema;
        private static ProviderType _providerType;
        /// <summary>
        /// Per-instance queue of extra statements, unlike the static configuration. AddExternalSql
        /// fills it and ExecuteExternalSqls empties it after all of them have run.
        /// </summary>
        private List<EfExternalSql> _sqlList;

        private static bool _isTurkishCollation;
        private static bool _isSql2005;
        /// <summary>
        /// Becomes true only after the collation query succeeds, which stops Configure from
        /// querying again; a failed query leaves it false, so the next Configure call retries.
        /// </summary>
        private static bool _isCoallationSet;
        public static bool Test
        {
            get;
            set;
        }
        /// <summary>
        /// Conenction stringini getirir
        /// </summary>
        public static string ConnectionString { get { return _connectionString; } }

        /// <summary>
        /// Dbs inin adini getirir...
        /// </summary>
        public static string Schema { get { return _schema; } }

        /// <summary>
        /// Returns the type of the db provider
        /// </summary>
        /// <returns></returns>
        public static ProviderType GetProviderType()
        {
            return _providerType;
        }

        /// <summary>
        /// Returns whether the database collation is Turkish
        /// </summary>
        /// <returns></returns>
        public static bool IsTurkishCollation()
        {
            return _isTurkishCollation;
        }

        /// <summary>
        /// Returns whether the database server is SQL Server 2005
        /// </summary>
        /// <returns></returns>
        public static bool IsSql2005()
        {
            return _isSql2005;
        }

        /// <summary> 
        /// Creates a command. 
        /// </summary> 
        /// <returns></returns> 
        private static DbCommand CreateCommand()
        {
            return _providerFactory.CreateCommand();
        }

        /// <summary>
        /// Reads the collation name and server version for the given database and derives the two
        /// cached flags from them. Both strings start empty, so if the query fails or returns no
        /// rows, both flags end up false. When several rows come back, the last row wins. Example:
        /// a collation named Turkish_CI_AS contains TURKISH and gives true.
        /// </summary>
        private static void SetCollation(string databasename)
        {
            DbConnection connection = null;
            var collation = string.Empty;
            string dbVersion = string.Empty;
            try
            {

                connection = CreateConnection();
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = SqlStrings.GetCollation;
                    var param = command.CreateParameter();
                    param.ParameterName = "DATABASENAME";
                    param.DbType = DbType.String;
                    param.Value = databasename;
                    command.Parameters.Add(param);
                    FixCommand(command);

                    // CloseConnection ties the connection's lifetime to the reader, so closing the
                    // reader below also closes the connection.
                    var dr = command.ExecuteReader(CommandBehavior.CloseConnection);
                    while (dr.Read())
                    {
                        collation = (dr["collation_name"] != DBNull.Value) ? dr["collation_name"].ToString().ConvertToTurkish() : string.Empty;
                        dbVersion = (dr["Version"] != DBNull.Value) ? dr["Version"].ToString().ConvertToTurkish() : string.Empty;
                    }
                    dr.Close();
                    _isCoallationSet = true;
                }
            }
            catch (Exception ex)
            {
                if (connection != null && connection.State == ConnectionState.Open)
                    InsertLog(string.Format("Error on GetEnvelopeXml:{0}", ex));
            }
            finally
            {
                if (connection != null && connection.State == ConnectionState.Open)
                    connection.Close();

            }
            // Computed after the try, so a failed query still assigns false from the empty strings
            // and overwrites any earlier values.
            _isTurkishCollation = (collation.IndexOf("TURKISH", StringComparison.InvariantCultureIgnoreCase) != -1);
            _isSql2005 = (dbVersion.IndexOf("2005", StringComparison.InvariantCultureIgnoreCase) != -1);
        }

        /// <summary>
        /// Configures the repository.
        /// </summary>
        /// <param name="connectionString"></param>
        [ComVisible(false)]
        public static void Configure(string connectionString, string schema, ProviderType providerType)
        {
            // An empty connection string is refused before any static field changes, so a failed
            // call leaves the earlier configuration in place.
            if (string.IsNullOrEmpty(connectionString))
                throw new Exception("ConnectionString is not configured");

            _providerType = providerType;

            // Maps the enum to the invariant name under which the provider factory is registered;
            // for any other enum value the key stays empty.
            string factoryKey = string.Empty;
            switch (providerType)
            {
                case ProviderType.SystemDataSqlClient:
                    factoryKey = "System.Data.SqlClient";
                    break;
                case ProviderType.SystemDataOracleClient:
                    factoryKey = "System.Data.OracleClient";
                    break;
                case ProviderType.OracleDataAccessClient:
                    factoryKey = "Oracle.DataAccess.Client";
                    break;
                default:
                    break;
            }


            _providerFactory = DbProviderFactories.GetFactory(factoryKey);
            _schema = string.IsNullOrEmpty(schema) ? string.Empty : schema;
            _connectionString = connectionString;
            // Collation flags are only gathered for SQL Server; Oracle configurations keep
            // whatever flags were set before, false by default.
            if (_providerType != ProviderType.SystemDataSqlClient)
                return;
            if (_isCoallationSet)
                return;
            // The initial catalog key names the database the connection opens, so that database's
            // collation is the one read; without the key, the schema value is used as the database
            // name.
            var csBuilder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            SetCollation(csBuilder.ContainsKey("initial catalog") ? csBuilder["initial catalog"].ToString() : Schema);
            //Connection struigindeki set edilecek databse adi,schema olarak yollanan
            //dorlevel db adidir.bu administratorde ayarlanacak.
        }

        [ComVisible(false)]
        public static void FixCommand(IDbCommand command, bool dorlevelDb = false)
        {
            command.CommandTimeout = 600;
            var outParams = command.Parameters.Cast<DbParameter>().Where(t => t.Direction == ParameterDirection.Output);
            DbParameter returnParam = null;
            StringBuilder sbCmd = new StringBuilder();
            // Only the first output parameter is treated as the identity target; any further
            // output parameters get no clause.
            if (outParams.Any())
                returnParam = outParams.First();
            //Ms Sql fix 
            if (command is System.Data.SqlClient.SqlCommand)
            {
                //Bu eklenen @ table isimleri duzelten method taraindan ingilizce olmayan kolon isimleri icin kullanilmaktadir.
                // Bu yuzden bu kolon isimlerinde ing olmayan karakter varsa burasi patlar.
                command.CommandText = string.Format(command.CommandText, dorlevelDb ? "DORLEVEL.." : string.Empty);

                if (returnParam != null)
                {
                    sbCmd.Append(command.CommandText);
                    // SCOPE_IDENTITY returns the identity generated by the insert in the same
                    // batch, and SQL Server writes it into the output parameter. Example: an
                    // output parameter INCKEYNO appends SET @INCKEYNO=SCOPE_IDENTITY().
                    sbCmd.Append(string.Format(" SET @{0}=SCOPE_IDENTITY()", returnParam.ParameterName));
                    command.CommandText = sbCmd.ToString();
                }
                foreach (var param in command.Parameters.OfType<IDbDataParameter>())
                {
                    // Only non-null input strings are converted; DBNull values and output
                    // parameters keep their values.
                    if (param.DbType == DbType.String && (param.Value != DBNull.Value) && (param.Direction == ParameterDirection.Input))
                    {
                        param.Value = param.Value.ToString().ConvertFromTurkish();
                        GC.Collect();
                    }
                }
            }

            //Oracle fix 
            else
            {
                #region Oracle Fix
                // Looked up by reflection because only some Oracle providers have this property.
                // Binding by name lets parameters be added in an order different from their place
                // in the text.
                var prop = command.GetType().GetProperty("BindByName");
                if (prop != null)
                    prop.SetValue(command, true, null);
                // Oracle uses a single dot between schema and table, unlike the SQL Server
                // DORLEVEL.. form; a dorlevelDb command targets the DORLEVEL schema instead of the
                // configured one.
                command.CommandText = string.Format(command.CommandText, dorlevelDb ? "DORLEVEL." : Schema + ".");
                if (command.CommandText.Contains("@"))
                    command.CommandText = command.CommandText.Replace("@", ":");


                foreach (var param in command.Parameters.OfType<IDbDataParameter>())
                {
                    param.ParameterName = param.ParameterName.Replace("@", ":");
                    // This branch runs only when the command has no BindByName property. The
                    // reflection call sets the parameter's OracleType only when the parameter type
                    // exposes one.
                    if (param.ParameterName.Equals("XMLVERI", StringComparison.InvariantCultureIgnoreCase) && prop == null)
                    {
                        var prop2 = param.GetType().GetProperty("OracleType");
                        if (prop2 != null)
                            prop2.SetValue(param, 4, null);
                    }
                }

                if (returnParam != null)
                {
                    sbCmd.Append(command.CommandText);
                    // The output parameter's name is used both as the column to return and as the
                    // bind variable that receives it, so it has to match the key column's name.
                    sbCmd.Append(string.Format(" RETURNING {0} INTO :{0}", returnParam.ParameterName));
                    command.CommandText = sbCmd.ToString();
                }
                #endregion
            }
        }

        /// <summary>
        /// Queues a statement for the next ExecuteExternalSqls call on this same instance; the list
        /// is created on first use.
        /// </summary>
        public void AddExternalSql(EfExternalSql sql)
        {
            if (_sqlList == null)
                _sqlList = new List<EfExternalSql>();
            _sqlList.Add(sql);
        }
        /// <summary>
        /// Runs each queued statement on the caller's command, so they share its connection and any
        /// transaction already set on it. Each placeholder is swapped by text search for a fresh
        /// bind name. Its value is read by reflection from the tableObj property named in the
        /// parameter entry, and null becomes DBNull. The queue is cleared only after every
        /// statement succeeds, so an exception leaves it intact.
        /// </summary>
        [ComVisible(false)]
        public void ExecuteExternalSqls(DbCommand cmd, object tableObj)
        {
            if (_sqlList != null && _sqlList.Count > 0)
            {
                cmd.Parameters.Clear();
                if (!(cmd is System.Data.SqlClient.SqlCommand))
                {
                    // Oracle statements run unqualified here, so the session schema is switched to
                    // the configured one before any of them run.
                    cmd.CommandText = string.Format("ALTER SESSION SET CURRENT_SCHEMA={0}", Schema);
                    cmd.ExecuteNonQuery();
                }
                var paramPrefix = cmd is System.Data.SqlClient.SqlCommand ? "@" : ":";
                var bindByName = cmd.GetType().GetProperty("BindByName");
                if (bindByName != null)
                    bindByName.SetValue(cmd, true, null);
                foreach (var sql in _sqlList)
                {
                    // Parameters from the previous statement are removed before each one, so bind
                    // names can restart at EXTPRM0.
                    cmd.Parameters.Clear();
                    cmd.CommandText = sql.SqlText;
                    if (sql.ParameterList != null && sql.ParameterList.Count > 0)
                    {
                        var paramIndex = 0;
                        foreach (var sp in sql.ParameterList)
                        {
                            // A ParameterPropertyName that names no public property on tableObj
                            // makes GetProperty return null, and this line throws.
                            var value = tableObj.GetType().GetProperty(sp.ParameterPropertyName).GetValue(tableObj, null);
                            var boundName = "EXTPRM" + paramIndex++;
                            // Plain string replacement: a ParameterName that also appears
                            // elsewhere in the text, or inside another name, is replaced there
                            // too. Example: on SQL Server, the second parameter of a statement
                            // turns its placeholder into @EXTPRM1.
                            cmd.CommandText = cmd.CommandText.Replace(sp.ParameterName, paramPrefix + boundName);
                            var dbParam = cmd.CreateParameter();
                            dbParam.ParameterName = boundName;
                            dbParam.Value = value ?? DBNull.Value;
                            cmd.Parameters.Add(dbParam);
                        }
                    }

                    cmd.ExecuteNonQuery();
                }
                _sqlList.Clear();
            }
        }

        /// <summary> 
        /// Creates a connection based on the configuration. 
        /// </summary> 
        /// <returns></returns> 
        [ComVisible(false)]
        public static DbConnection CreateConnection()
        {
            // Checks the cached connection string rather than the factory, so before Configure
            // this throws the configuration message.
            if (string.IsNullOrEmpty(ConnectionString))
                throw new Exception("ConnectionString is not configured");
            var connection = _providerFactory.CreateConnection();
            if (connection == null)
                return null;
            connection.ConnectionString = ConnectionString;
            return connection;
        }

        /// <summary> 
        /// Creates a DataAdapter based on the configuration. 
        /// </summary> 
        /// <returns></returns> 
        [ComVisible(false)]
        public static DbDataAdapter CreateDataAdapter()
        {
            return _providerFactory.CreateDataAdapter();
        }

        /// <summary> 
        /// Creates a CommandBuilder based on the configuration. 
        /// </summary> 
        /// <returns></returns> 
        [ComVisible(false)]
        public static DbCommandBuilder CreateCommandBuilder()
        {
            return _providerFactory.CreateCommandBuilder();
        }

        /// <summary>
        /// Writes one log row on its own connection and transaction, independent of the failing
        /// operation's connection. Errors during the insert are rolled back and swallowed. Opening
        /// the connection is outside the try, so an unreachable database still throws to the
        /// caller.
        /// </summary>
        public static void InsertLog(string logMessage)
        {
            using (var connection = CreateConnection())
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    var command = connection.CreateCommand();
                    command.Transaction = transaction;
                    try
                    {
                        command.CommandText = SqlStrings.InsertEFaturaLog;
                        var param = command.CreateParameter();
                        param.ParameterName = "INFOLOG";
                        param.DbType = DbType.String;
                        param.Value = logMessage;
                        command.Parameters.Add(param);
                        param = command.CreateParameter();
                        param.ParameterName = "TARIH";
                        param.DbType = DbType.DateTime;
                        param.Value = DateTime.Now;
                        command.Parameters.Add(param);
                        FixCommand(command);
                        command.ExecuteNonQuery();
                        transaction.Commit();
                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                    }
                    finally
                    {
                        if (connection.State == ConnectionState.Open)
                            connection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the key and envelope identifier of each row the query selects, with QDATE set to
        /// nine days before now. On failure, the error is logged and the rows read so far are
        /// returned, so callers may get a partial list but never null.
        /// </summary>
        public static List<TBLEFATZARF> GetToBeQueriedEnvelopes()
        {
            DbConnection connection = null;
            var envelopes = new List<TBLEFATZARF>();
            try
            {
                connection = CreateConnection();
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = SqlStrings.GetToBeQueriedEnvelopes;
                    var param = command.CreateParameter();
                    param.ParameterName = "QDATE";
                    param.DbType = DbType.DateTime;
                    param.Value = DateTime.Now.AddDays(-9);
                    command.Parameters.Add(param);
                    FixCommand(command);
                    var dr = command.ExecuteReader(CommandBehavior.CloseConnection);
                    while (dr.Read())
                    {
                        var tblEnvelope = new TBLEFATZARF
                        {
                            INCKEYNO = Convert.ToInt32(dr["INCKEYNO"]),
                            ZARFID = dr["ZARFID"].ToString()
                        };
                        envelopes.Add(tblEnvelope);
                    }
                    dr.Close();
                }
                return envelopes;
            }
            catch (Exception ex)
            {
                if (connection != null && connection.State == ConnectionState.Open)
                    InsertLog(string.Format("Error on GetToBeQueriedEnvelopes:{0}", ex));
            }
            finally
            {
                if (connection != null && connection.State == ConnectionState.Open)
                    connection.Close();

            }
            return envelopes;
        }

        /// <summary>
        /// Writes a status code, description and update time for one envelope key. responseCode is
        /// sent with DbType.Int16, so it has to fit in -32768 to 32767. DateTime.MinValue means no
        /// date and is stored as NULL. Exceptions are logged and not rethrown, so callers cannot
        /// tell whether the update happened.
        /// </summary>
        public static void UpdateZarfDurum(int inckeyno, int responseCode, string desc, DateTime date)
        {
            DbConnection connection = null;
            try
            {
                connection = CreateConnection();
                {
                    connection.Open();
                    var cmd = connection.CreateCommand();
                    cmd.CommandText = SqlStrings.UpdateZarfForInternalService;
                    var param1 = cmd.CreateParameter();
                    param1.ParameterName = "INCKEYNO";
                    param1.DbType = DbType.Int32;
                    param1.Value = inckeyno;
                    cmd.Parameters.Add(param1);
                    var param2 = cmd.CreateParameter();
                    param2.ParameterName = "DURUM";
                    param2.DbType = DbType.Int16;
                    param2.Value = responseCode;
                    cmd.Parameters.Add(param2);

                    var param3 = cmd.CreateParameter();
                    param3.ParameterName = "ACIKLAMA";
                    param3.DbType = DbType.String;
                    param3.Value = desc;
                    cmd.Parameters.Add(param3);

                    var param4 = cmd.CreateParameter();
                    param4.ParameterName = "GUNCELLEMETARIHI";
                    param4.DbType = DbType.DateTime;
                    if (date == DateTime.MinValue)
                        param4.Value = DBNull.Value;
                    else
                        param4.Value = date;
                    cmd.Parameters.Add(param4);
                    FixCommand(cmd);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                if (connection != null && connection.State == ConnectionState.Open)
                    InsertLog(string.Format("Error on UpdateZarfDurum:{0}", ex));
            }
            finally
            {
                if (connection != null && connection.State == ConnectionState.Open)
                    connection.Close();

            }
        }

        /// <summary>
        /// Returns the keys the query selects with DATE set to six hours before now; like the other
        /// readers, it logs failures and returns whatever was read, never null.
        /// </summary>
        public static List<int> GetEnvelopesNotHaveSystemResponse()
        {
            var envelopeList = new List<int>();
            DbConnection connection = null;
            try
            {
                connection = CreateConnection();
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = SqlStrings.GetEnvelopesNotHaveSystemResponse;
                    var param = command.CreateParameter();
                    param.DbType = DbType.DateTime;
                    param.ParameterName = "DATE";
                    param.Value = DateTime.Now.AddHours(-6);
                    command.Parameters.Add(param);
                    FixCommand(command);
                    var dr = command.ExecuteReader(CommandBehavior.CloseConnection);
                    while (dr.Read())
                    {
                        envelopeList.Add(Convert.ToInt32(dr["INCKEYNO"]));
                    }
                    dr.Close();
                }
                return envelopeList;
            }
            catch (Exception ex)
            {
                if (connection != null && connection.State == ConnectionState.Open)
                    InsertLog(string.Format("Error on GetEnvelopesNotHaveSystemResponse:{0}", ex));
            }
            finally
            {
                if (connection != null && connection.State == ConnectionState.Open)
                    connection.Close();

            }
            return envelopeList;

        }
    }
}
