/*
 * Runs stored procedures and text queries against SQL Server, using a connection string read once
 * when the object is built. Each call opens its own SqlConnection and closes it through using, so
 * no connection stays open between calls. ExecuteProcedure maps each dictionary entry to a typed
 * parameter and fills a DataSet. ExecuteQuery passes each entry through AddWithValue and loads a
 * DataTable. Both methods treat a null Params as empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using AlvoDex.Business.Abstract;
using AlvoDex.Services;

namespace AlvoDex.Business.Concrete
{
    public class SqlOperationManager : ISqlOperationService
    {
        string ConnectionString = "";
        public SqlOperationManager()
        {
            // If reading the connection string fails, the error is logged remotely and rethrown,
            // so construction fails instead of leaving an empty string.
            try
            {
                ConnectionString = AppOperationServices.getConnectionString();
            }
            catch (Exception ex) { LoggerManager.ErrorLog(ex.ToString()); throw; }

        }

        public DataSet ExecuteProcedure(string ProcedureName, Dictionary<string, object> Params)
        {
            DataSet data = new DataSet();
            try
            {
                // Each procedure call first sends its name to the remote error-log endpoint, which
                // is a blocking HTTP post made before the query runs.
                LoggerManager.ErrorLog(" Db Query " + ProcedureName);

                using (SqlConnection conn = new SqlConnection(ConnectionString))
                {
                    using (SqlCommand cmd = new SqlCommand(ProcedureName, conn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        if (Params == null)
                        {
                            Params = new Dictionary<string, object>();
                        }
                        foreach (var parameter in Params)
                        {
                            // The SQL type follows the value's exact runtime type: 5 becomes Int,
                            // 2.5 as a double becomes Decimal and true becomes Bit, while long,
                            // string and any other type fall back to NVarChar.
                            var type = SqlDbType.NVarChar;
                            var val = parameter.Value;
                            if (parameter.Value == null)
                            {
                                type = SqlDbType.NVarChar;
                                // A null value is sent as an empty NVarChar string, so the
                                // procedure receives '' rather than SQL NULL.
                                val = "";

                            }
                            else if (parameter.Value.GetType() == typeof(int))
                            {
                                type = SqlDbType.Int;
                            }
                            else if (parameter.Value.GetType() == typeof(decimal) || parameter.Value.GetType() == typeof(double))
                            {
                                type = SqlDbType.Decimal;
                            }
                            else if (parameter.Value.GetType() == typeof(DateTime))
                            {
                                type = SqlDbType.DateTime;
                            }
                            else if (parameter.Value.GetType() == typeof(bool))
                            {
                                type = SqlDbType.Bit;
                            }
                            // Callers give keys without the @ prefix and it is added here, so the
                            // key "Id" binds to @Id.
                            cmd.Parameters.Add("@" + parameter.Key, type).Value = val;
                        }

                        conn.Open();
                        using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                        {
                            // Fill adds one DataTable for each result set the procedure returns.
                            da.Fill(data);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged remotely and then rethrown with its original stack
                // trace.
                LoggerManager.ErrorLog(ex.ToString());
                throw;

            }

            return data;

        }

        public DataTable ExecuteQuery(string QueryString, Dictionary<string, object> Params)
        {
            var errorMessage = "";
            DataTable dataTable = new DataTable();
            try
            {
                using (SqlConnection conn = new SqlConnection(ConnectionString))
                {
                    conn.Open();

                    SqlCommand cmd = new SqlCommand(QueryString, conn);
                    
                    if (Params == null)
                    {
                        Params = new Dictionary<string, object>();
                    }
                    foreach (var parameter in Params)
                    {
                        // Keys are used unchanged here, unlike ExecuteProcedure, which adds the @
                        // prefix.
                        cmd.Parameters.AddWithValue(parameter.Key, parameter.Value);
                    }
                   
                    

                    // Load reads the first result set from the reader into the table.
                    dataTable.Load(cmd.ExecuteReader());
                }
            }
            catch (Exception)
            {
                // Errors are rethrown here without the remote logging that ExecuteProcedure does.
                throw;
            }
            
            return dataTable;

        }
    }
}
