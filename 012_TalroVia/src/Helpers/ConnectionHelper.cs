/*
 * Keeps one process-wide set of database connection settings and builds connections from them.
 * Callers reach the instance through Self and call Init before CreateConnection, because Init
 * stores the connection string and derives the provider that CreateConnection switches on. The SQL
 * Server major version is probed on the first SQL Server connection and kept for the instance's
 * lifetime. The user-id and password getters combine the connection string with a Windows registry
 * value.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Data.SqlClient;
using TalroVia.Models;
using System.Data;
using System.Data.Common;
using Microsoft.Win32;
using Oracle.ManagedDataAccess.Client;

namespace TalroVia.Helpers
{
    public class ConnectionHelper
    {
        private static object lockMe = new object();

        private static ConnectionHelper _connectionHelper;

        private string _connectionString;

        private DbProviderType _dbProviderType;

        public int MSSQLServerVersion { get; set; }
        public bool IsMSSQLOldVersion
        {
            get
            {
                // True below major version 11, and also while the version is still 0 before any
                // SQL Server connection exists; e.g. 10 gives true, 15 gives false.
                return MSSQLServerVersion < 11;
            }
        }

        /// <summary>
        /// Double-checked locking: the inner test stops two threads that both passed the outer one
        /// from each creating an instance.
        /// </summary>
        public static ConnectionHelper Self
        {
            get
            {
                if (UtilityExtentions.isNotAssigned(_connectionHelper))
                {
                    lock (lockMe)
                    {
                        if (UtilityExtentions.isNotAssigned(_connectionHelper))
                        {
                            _connectionHelper = new ConnectionHelper();
                        }
                    }
                }
                return _connectionHelper;
            }
        }

        public void Init(IConfiguration configuration)
        {
            var connectionString = configuration.GetConnectionString("SqlConnection");
            this.SetConnectionString(connectionString);
        }

        private void SetConnectionString(string pConnectionString)
        {
            _connectionString = pConnectionString;

            var ssoSettings = UtilityExtentions.GetSSOSettings();
            // A configured string that is not assigned falls back to the SSO settings; the
            // provider is derived afterwards, from the string actually stored.
            if (UtilityExtentions.isNotAssigned(this._connectionString))
            {
                _connectionString = ssoSettings.ConnectionString;
            }
                
            this.FindDbProviderType();
        }

        private void FindDbProviderType()
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = this._connectionString };

            string[] keys = new string[builder.Keys.Count];
            builder.Keys.CopyTo(keys, 0);

            // Only a key named Initial Catalog, in any case, selects SQL Server; any other string,
            // e.g. one using Database= instead, is treated as Oracle.
            bool isMsSql = keys
                .Any(t => t.Equals("Initial Catalog", StringComparison.InvariantCultureIgnoreCase));

            var providerName = isMsSql ? "System.Data.SqlClient" : "System.Data.OracleClient";
            _dbProviderType = isMsSql ? DbProviderType.MsSql : DbProviderType.Oracle;
        }

        public string ConnectionString
        {
            get
            {
                return this._connectionString;
            }
        }

        public DbProviderType DbProvider
        {
            get
            {
                return _dbProviderType;
            }
        }

        public IDbConnection CreateConnection( string pConnectionString )
        {
            string connectionString = UtilityExtentions.isAssigned(pConnectionString) ? pConnectionString : this._connectionString;
            switch (_dbProviderType)
            {
                case DbProviderType.MsSql:
                    {

                        var conn = new SqlConnection(connectionString);
                        // Probed only while 0, so the first SQL Server call's connection string
                        // sets the version for all later calls; e.g. 15.00.2000 stores 15.
                        if( MSSQLServerVersion == 0 )
                        {
                            conn.Open();
                            var ver = conn.ServerVersion;
                            var arrayVer = ver.Split(new string[] { "." }, StringSplitOptions.None);
                            MSSQLServerVersion = int.Parse(arrayVer[0]);
                            conn.Close();
                        }
                        // Returned closed either way, so the caller opens it; Oracle connections
                        // below are likewise returned unopened.
                        return conn;


                    }
                case DbProviderType.Oracle:
                    return new OracleConnection(connectionString);
                case DbProviderType.Postgre:
                    throw new NotImplementedException("Desteklenmeyen veritabanı tipi: Postgre.");
                default:
                    throw new NotImplementedException("Desteklenmeyen veritabanı tipi.");
            }
        }


        /// <summary>
        /// For Oracle the connection string's User ID is used; for SQL Server the registry value
        /// under the fixed key wins when that key exists.
        /// </summary>
        public string GetDBUserId()
        {
            var builder = new SqlConnectionStringBuilder(this._connectionString);
            
            if( _dbProviderType == DbProviderType.Oracle )
                return builder.UserID;

            var key = RegistryHelper.OpenSubKey(@"Software\WOW6432Node\Dorlevel\9.0\Ticari");
            if ( key.isAssigned() )
                return key.GetValue("VeriTabaniKullanicisi", null).ToString();
            
            return builder.UserID;
        }

        /// <summary>
        /// True only when that registry key exists and its user value equals one fixed string.
        /// </summary>
        private bool VTGuvenlikEnabled()
        {
            var key = RegistryHelper.OpenSubKey(@"Software\WOW6432Node\Dorlevel\9.0\Ticari");
            if (key.isAssigned())
                return key.GetValue("VeriTabaniKullanicisi", null).ToString() == "TEMELSET";

            return false;
        }

        public string GetDBUserPassword()
        {
            var builder = new SqlConnectionStringBuilder(this._connectionString);
            // When the registry check holds, an empty password is returned instead of the
            // connection string's.
            if ( VTGuvenlikEnabled() )
                return "";

            return builder.Password;
        }
    }
}
