/*
 * Holds a database configuration in instance fields, so several can exist side by side without
 * touching the static one used by ServiceRepository. It uses that configuration only to check
 * whether a connection can be opened. Configure selects the provider factory the same way the
 * static version does, but runs no collation lookup. TestConnection opens and closes one
 * connection and lets any failure to open propagate. A caller therefore learns of a bad connection
 * string or an unreachable server from the exception.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;

namespace Dorlevel.EFatura.DataObjects.Repository
{
    /// <summary> 
    /// Base repository
    /// </summary> 
    [ComVisible(false)]
    public class TestRepository
    {
        private DbProviderFactory _providerFactory;
        private string _connectionString;
        private string _schema;
        private ProviderType _providerType;

        public ProviderType GetProviderType()
        {
            return _providerType;
        }

        /// <summary> 
        /// Creates a command. 
        /// </summary> 
        /// <returns></returns> 
        private DbCommand CreateCommand()
        {
            return _providerFactory.CreateCommand();
        }

        /// <summary>
        /// Configures the repository.
        /// </summary>
        /// <param name="connectionString"></param>
        [ComVisible(false)]
        public void Configure(string connectionString, string schema, ProviderType providerType)
        {
            // Refused before any field changes, so an earlier configuration stays in place.
            if (string.IsNullOrEmpty(connectionString))
                throw new Exception("ConnectionString is not configured");

            _providerType = providerType;

            // Same mapping from enum to registered provider name as in ServiceRepository; other
            // enum values leave the key empty.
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
        }

        /// <summary> 
        /// Creates a connection based on the configuration. 
        /// </summary> 
        /// <returns></returns> 
        public  DbConnection CreateConnection()
        {
            // Calling this before Configure throws with the configuration message rather than
            // failing on the unset factory.
            if (string.IsNullOrEmpty(_connectionString))
                throw new Exception("ConnectionString is not configured");
            var connection = _providerFactory.CreateConnection();
            if (connection == null)
                return null;
            connection.ConnectionString = _connectionString;
            return connection;
        }

        /// <summary> 
        /// Creates a DataAdapter based on the configuration. 
        /// </summary> 
        /// <returns></returns> 
        public  DbDataAdapter CreateDataAdapter()
        {
            return _providerFactory.CreateDataAdapter();
        }

        /// <summary> 
        /// Creates a CommandBuilder based on the configuration. 
        /// </summary> 
        /// <returns></returns> 
        public  DbCommandBuilder CreateCommandBuilder()
        {
            return _providerFactory.CreateCommandBuilder();
        }
        public void TestConnection()
        {
            DbConnection connection = CreateConnection();
            // No catch: the exception from Open reaches the caller, while finally still closes a
            // connection that did open.
            try
            {
                connection.Open();
            }
            finally
            {
                if (connection.State == ConnectionState.Open)
                    connection.Close();
            }
        }
    }

}
