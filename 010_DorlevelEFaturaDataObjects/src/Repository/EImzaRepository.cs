/*
 * Stores and reads e-signature and integrator settings rows in table TBLEIMZAREG, keyed by
 * computer name, SIRKET and ISLETME_KODU, on SQL Server or Oracle depending on whether the
 * connection's command is a SqlCommand. Every read path first calls TableExists, which also widens
 * older column types, and creates the table when it is missing, so callers need no setup step.
 * Save chooses between a plain insert and Update, which deletes and re-inserts the row in one
 * transaction. Per-branch credentials live as JSON in S_YEDEK1: Get can overlay them onto the main
 * integrator fields, and UpdateAllPasswords rewrites them alongside the main password column.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.InteropServices;
using Dorlevel.EFatura.DataObjects.Entity;
using Newtonsoft.Json;

namespace Dorlevel.EFatura.DataObjects.Repository
{
    /// <summary>
    /// Exposed to COM callers. Each public method opens its own connection through CreateConnection
    /// from BaseRepository and closes it before returning, so no connection or transaction is kept
    /// between calls.
    /// </summary>
    [ComVisible(true)]
    public class EImzaRepository : BaseRepository
    {
        /// <summary>
        /// Inserts the row or, when a row with the same key already exists, replaces it through
        /// Update. Existence is checked with Get and branch -1, so the per-branch JSON overlay
        /// never affects the check; because Get runs TableExists first, the first Save against a
        /// database without the table also creates it.
        /// </summary>
        public void Save(TBLEIMZAREG eImzareg)
        {
            // An empty computer name is replaced with this machine's name on the caller's own
            // object, so the lookup, the insert and the caller's later use of the entity all carry
            // the same key.
            if (string.IsNullOrEmpty(eImzareg.COMPUTERNAME))
            {
                eImzareg.COMPUTERNAME = Environment.MachineName;
            }

            // A non-null result means a row with this key exists; Update then deletes and
            // re-inserts it rather than issuing an insert that would add a second row for the key.
            if (Get(eImzareg.COMPUTERNAME, eImzareg.SIRKET, eImzareg.ISLETME_KODU, -1) != null)
            {
                Update(eImzareg);
            }
            else
            {
                using (var connection = CreateConnection())
                {
                    connection.Open();
                    // The insert runs in a ReadCommitted transaction so that a failure is rolled
                    // back before the exception is rethrown unchanged to the caller.
                    using (var transaction = connection.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
                    {
                        try
                        {
                            var command = connection.CreateCommand();
                            command.Transaction = transaction;
                            command.CommandText = SqlStrings.InsertEImzaReg;
                            // CreateParameters on the entity adds the parameters the insert
                            // statement expects; FixCommand from BaseRepository is applied after
                            // text and parameters are set, the order every data statement in this
                            // class follows.
                            eImzareg.CreateParameters(command);
                            FixCommand(command);
                            command.ExecuteNonQuery();
                            transaction.Commit();
                        }
                        catch (Exception)
                        {
                            transaction.Rollback();
                            throw;
                        }
                        finally
                        {
                            if (connection.State == System.Data.ConnectionState.Open)
                            {
                                connection.Close();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the settings row for a computer, company and ISLETME_KODU, or null when none
        /// exists. A branch other than -1 asks for the per-branch credentials stored as JSON in
        /// S_YEDEK1 to replace the main integrator user, password and branch on the returned
        /// object; -1 returns the row exactly as stored.
        /// </summary>
        public TBLEIMZAREG Get(string computerName, string company, int entity, int branch)
        {
            // Every call checks for the table and creates it when absent, so a read on a database
            // without the table returns null instead of failing; TableExists also runs the column
            // checks, which opens extra connections on each call.
            if (!TableExists())
            {
                Create();
            }
            TBLEIMZAREG obj = null;
            // Typed nulls used as the DBNull branch of the conditional expressions below, so both
            // branches of each conditional share one nullable type.
            int? intDefVal = null;
            short? shortDefVal = null;
            DateTime? dateDefVal = null;
            decimal? decimalDefVal = null;

            using (var connection = CreateConnection())
            {
                connection.Open();
                var command = connection.CreateCommand();
                try
                {
                    command.CommandText = SqlStrings.GetEImzaReg;

                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "COMPUTERNAME";
                    parameter.DbType = System.Data.DbType.String;
                    // A null or empty computer name falls back to Environment.MachineName, the
                    // same default Save and Update apply, so rows written by this machine are
                    // found without naming it.
                    parameter.Value = string.IsNullOrEmpty(computerName) ? Environment.MachineName : computerName;
                    command.Parameters.Add(parameter);

                    parameter = command.CreateParameter();
                    parameter.ParameterName = "SIRKET";
                    parameter.DbType = System.Data.DbType.String;
                    parameter.Value = company;
                    command.Parameters.Add(parameter);

                    parameter = command.CreateParameter();
                    parameter.ParameterName = "ISLETME_KODU";
                    // Bound as Int32 from the int argument, while the stored value is read back
                    // below through Convert.ToInt16, so a value must fit in -32768..32767 to be
                    // read without an OverflowException.
                    parameter.DbType = System.Data.DbType.Int32;
                    parameter.Value = entity;
                    command.Parameters.Add(parameter);

                    FixCommand(command);
                    // CloseConnection makes reader.Close also close the connection, so the finally
                    // block usually finds it already closed; the JSON overlay step below needs no
                    // database access.
                    var reader = command.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                    // If the query returns several rows, each one replaces obj and the last row
                    // read is the one returned.
                    while (reader.Read())
                    {
                        // Nullable columns map DBNull to null. The direct casts on the D_, F_ and
                        // I_ columns unbox, so the provider must return exactly DateTime, decimal
                        // and int; the Convert calls accept any convertible value instead.
                        obj = new TBLEIMZAREG
                        {
                            COMPUTERNAME = reader["COMPUTERNAME"].ToString(),
                            SIRKET = reader["SIRKET"].ToString(),
                            ISLETME_KODU = Convert.ToInt16(reader["ISLETME_KODU"]),
                            TEST = Convert.ToBoolean(reader["TEST"]),
                            SEAL_USAGE = Convert.ToBoolean(reader["SEAL_USAGE"]),
                            SEAL_LIBRARY = reader["SEAL_LIBRARY"] == DBNull.Value ? null : reader["SEAL_LIBRARY"].ToString(),
                            SEAL_PASSWORD = reader["SEAL_PASSWORD"] == DBNull.Value ? null : reader["SEAL_PASSWORD"].ToString(),
                            SLOTID = reader["SLOTID"] == DBNull.Value ? intDefVal : Convert.ToInt32(reader["SLOTID"]),
                            CERTIFICATE_HANDLE = reader["CERTIFICATE_HANDLE"] == DBNull.Value ? intDefVal : Convert.ToInt32(reader["CERTIFICATE_HANDLE"]),
                            PUBLICKEY_HANDLE = reader["PUBLICKEY_HANDLE"] == DBNull.Value ? intDefVal : Convert.ToInt32(reader["PUBLICKEY_HANDLE"]),
                            PRIVATEKEY_HANDLE = reader["PRIVATEKEY_HANDLE"] == DBNull.Value ? intDefVal : Convert.ToInt32(reader["PRIVATEKEY_HANDLE"]),
                            INTEGRATOR_USER = reader["INTEGRATOR_USER"] == DBNull.Value ? null : reader["INTEGRATOR_USER"].ToString(),
                            INTEGRATOR_OLDDATA = reader["INTEGRATOR_OLDDATA"] == DBNull.Value ? null : reader["INTEGRATOR_OLDDATA"].ToString(),
                            INTEGRATOR_PASSWORD = reader["INTEGRATOR_PASSWORD"] == DBNull.Value ? null : reader["INTEGRATOR_PASSWORD"].ToString(),
                            INTEGRATOR_VERSION = reader["INTEGRATOR_VERSION"] == DBNull.Value ? null : reader["INTEGRATOR_VERSION"].ToString(),
                            INTEGRATOR_BRANCH = reader["INTEGRATOR_BRANCH"] == DBNull.Value ? shortDefVal : Convert.ToInt16(reader["INTEGRATOR_BRANCH"]),
                            C_YEDEK1 = reader["C_YEDEK1"] == DBNull.Value ? null : reader["C_YEDEK1"].ToString(),
                            C_YEDEK2 = reader["C_YEDEK2"] == DBNull.Value ? null : reader["C_YEDEK2"].ToString(),
                            D_YEDEK1 = reader["D_YEDEK1"] == DBNull.Value ? dateDefVal : (DateTime?)reader["D_YEDEK1"],
                            D_YEDEK2 = reader["D_YEDEK2"] == DBNull.Value ? dateDefVal : (DateTime?)reader["D_YEDEK2"],
                            F_YEDEK1 = reader["F_YEDEK1"] == DBNull.Value ? decimalDefVal : (decimal?)reader["F_YEDEK1"],
                            F_YEDEK2 = reader["F_YEDEK2"] == DBNull.Value ? decimalDefVal : (decimal?)reader["F_YEDEK2"],
                            I_YEDEK1 = reader["I_YEDEK1"] == DBNull.Value ? intDefVal : (int?)reader["I_YEDEK1"],
                            I_YEDEK2 = reader["I_YEDEK2"] == DBNull.Value ? intDefVal : (int?)reader["I_YEDEK2"],
                            S_YEDEK1 = reader["S_YEDEK1"] == DBNull.Value ? null : reader["S_YEDEK1"].ToString(), //DetailBranches
                            S_YEDEK2 = reader["S_YEDEK2"] == DBNull.Value ? null : reader["S_YEDEK2"].ToString()
                        };
                    }
                    // Closing the reader here also closes the connection because of
                    // CloseConnection.
                    reader.Close();

                    // The overlay applies only when a row was found, a real branch was requested
                    // and S_YEDEK1 holds text; otherwise the stored main credentials are returned
                    // unchanged.
                    if (obj != null && branch != -1 && !string.IsNullOrEmpty(obj.S_YEDEK1))
                    {
                        DetailBranches detailBranches = JsonConvert.DeserializeObject<DetailBranches>(obj.S_YEDEK1);
                        // A JSON object without a DetailSettings list leaves the row as stored.
                        if (detailBranches.DetailSettings != null)
                        {
                            // The comparison is lifted to nullable, so an entry whose SendBranch
                            // is null never matches. Example: branch 3 against entries with
                            // SendBranch 1 and 3 picks the second entry and copies its User,
                            // Password and DownloadBranch into INTEGRATOR_USER,
                            // INTEGRATOR_PASSWORD and INTEGRATOR_BRANCH.
                            Func<DetailBranchDisplay, bool> predicate = (a) => branch == (int?)a.SendBranch;
                            foreach (DetailBranchDisplay detailBranch in detailBranches.DetailSettings)
                            {
                                if (predicate(detailBranch))
                                {
                                    obj.INTEGRATOR_USER = detailBranch.User;
                                    obj.INTEGRATOR_PASSWORD = detailBranch.Password;
                                    obj.INTEGRATOR_BRANCH = detailBranch.DownloadBranch;
                                    // Only the first matching entry is used; later entries with
                                    // the same SendBranch are ignored.
                                    break;
                                }
                            }
                        }
                    }
                }
                finally
                {
                    if (connection.State == System.Data.ConnectionState.Open)
                    {
                        connection.Close();
                    }
                }
                return obj;
            }
        }

        /// <summary>
        /// Returns every row for one computer, defaulting to this machine when the name is null or
        /// empty; no rows gives an empty list, never null. Unlike Get it applies no branch overlay,
        /// and it passes COMPUTERNAME, SIRKET, SEAL_LIBRARY and INTEGRATOR_OLDDATA through
        /// ConvertToTurkish, which Get and GetAll do not.
        /// </summary>
        public List<TBLEIMZAREG> GetAllByComputer(string computerName = "")
        {
            // Same table check and lazy creation as Get, so a missing table yields an empty list.
            if (!TableExists())
            {
                Create();
            }
            List<TBLEIMZAREG> items = new List<TBLEIMZAREG>();
            int? intDefVal = null;
            short? shortDefVal = null;
            DateTime? dateDefVal = null;
            decimal? decimalDefVal = null;

            using (var connection = CreateConnection())
            {
                connection.Open();
                var command = connection.CreateCommand();
                try
                {
                    command.CommandText = SqlStrings.GetAllEImzaRegByComputer;

                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "COMPUTERNAME";
                    parameter.DbType = System.Data.DbType.String;
                    parameter.Value = string.IsNullOrEmpty(computerName) ? Environment.MachineName : computerName;
                    command.Parameters.Add(parameter);

                    FixCommand(command);
                    // As in Get, closing the reader also closes the connection through
                    // CloseConnection.
                    var reader = command.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                    while (reader.Read())
                    {
                        // Mapping matches Get apart from the ConvertToTurkish calls, so DBNull and
                        // cast rules are the same for each column.
                        TBLEIMZAREG obj = new TBLEIMZAREG
                        {
                            COMPUTERNAME = reader["COMPUTERNAME"].ToString().ConvertToTurkish(),
                            SIRKET = reader["SIRKET"].ToString().ConvertToTurkish(),
                            ISLETME_KODU = Convert.ToInt16(reader["ISLETME_KODU"]),
                            TEST = Convert.ToBoolean(reader["TEST"]),
                            SEAL_USAGE = Convert.ToBoolean(reader["SEAL_USAGE"]),
                            SEAL_LIBRARY = reader["SEAL_LIBRARY"] == DBNull.Value ? null : reader["SEAL_LIBRARY"].ToString().ConvertToTurkish(),
                            SEAL_PASSWORD = reader["SEAL_PASSWORD"] == DBNull.Value ? null : reader["SEAL_PASSWORD"].ToString(),
                            SLOTID = reader["SLOTID"] == DBNull.Value ? intDefVal : Convert.ToInt32(reader["SLOTID"]),
                            CERTIFICATE_HANDLE = reader["CERTIFICATE_HANDLE"] == DBNull.Value ? intDefVal : Convert.ToInt32(reader["CERTIFICATE_HANDLE"]),
                            PUBLICKEY_HANDLE = reader["PUBLICKEY_HANDLE"] == DBNull.Value ? intDefVal : Convert.ToInt32(reader["PUBLICKEY_HANDLE"]),
                            PRIVATEKEY_HANDLE = reader["PRIVATEKEY_HANDLE"] == DBNull.Value ? intDefVal : Convert.ToInt32(reader["PRIVATEKEY_HANDLE"]),
                            INTEGRATOR_USER = reader["INTEGRATOR_USER"] == DBNull.Value ? null : reader["INTEGRATOR_USER"].ToString(),
                            INTEGRATOR_OLDDATA = reader["INTEGRATOR_OLDDATA"] == DBNull.Value ? null : reader["INTEGRATOR_OLDDATA"].ToString().ConvertToTurkish(),
                            INTEGRATOR_PASSWORD = reader["INTEGRATOR_PASSWORD"] == DBNull.Value ? null : reader["INTEGRATOR_PASSWORD"].ToString(),
                            INTEGRATOR_VERSION = reader["INTEGRATOR_VERSION"] == DBNull.Value ? null : reader["INTEGRATOR_VERSION"].ToString(),
                            INTEGRATOR_BRANCH = reader["INTEGRATOR_BRANCH"] == DBNull.Value ? shortDefVal : Convert.ToInt16(reader["INTEGRATOR_BRANCH"]),
                            C_YEDEK1 = reader["C_YEDEK1"] == DBNull.Value ? null : reader["C_YEDEK1"].ToString(),
                            C_YEDEK2 = reader["C_YEDEK2"] == DBNull.Value ? null : reader["C_YEDEK2"].ToString(),
                            D_YEDEK1 = reader["D_YEDEK1"] == DBNull.Value ? dateDefVal : (DateTime?)reader["D_YEDEK1"],
                            D_YEDEK2 = reader["D_YEDEK2"] == DBNull.Value ? dateDefVal : (DateTime?)reader["D_YEDEK2"],
                            F_YEDEK1 = reader["F_YEDEK1"] == DBNull.Value ? decimalDefVal : (decimal?)reader["F_YEDEK1"],
                            F_YEDEK2 = reader["F_YEDEK2"] == DBNull.Value ? decimalDefVal : (decimal?)reader["F_YEDEK2"],
                            I_YEDEK1 = reader["I_YEDEK1"] == DBNull.Value ? intDefVal : (int?)reader["I_YEDEK1"],
                            I_YEDEK2 = reader["I_YEDEK2"] == DBNull.Value ? intDefVal : (int?)reader["I_YEDEK2"],
                            S_YEDEK1 = reader["S_YEDEK1"] == DBNull.Value ? null : reader["S_YEDEK1"].ToString(), //DetailBranches
                            S_YEDEK2 = reader["S_YEDEK2"] == DBNull.Value ? null : reader["S_YEDEK2"].ToString()
                        };
                        items.Add(obj);
                    }
                    reader.Close();
                }
                finally
                {
                    if (connection.State == System.Data.ConnectionState.Open)
                    {
                        connection.Close();
                    }
                }
                return items;
            }
        }

        /// <summary>
        /// Returns the rows of every computer, with no parameter, no ConvertToTurkish call and no
        /// branch overlay; values are mapped exactly as in Get and a missing or empty table yields
        /// an empty list.
        /// </summary>
        public List<TBLEIMZAREG> GetAll()
        {
            if (!TableExists())
            {
                Create();
            }
            List<TBLEIMZAREG> items = new List<TBLEIMZAREG>();
            int? intDefVal = null;
            short? shortDefVal = null;
            DateTime? dateDefVal = null;
            decimal? decimalDefVal = null;

            using (var connection = CreateConnection())
            {
                connection.Open();
                var command = connection.CreateCommand();
                try
                {
                    command.CommandText = SqlStrings.GetAllEImzaReg;

                    FixCommand(command);
                    // The result follows the row order of the GetAllEImzaReg statement; nothing is
                    // sorted here.
                    var reader = command.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                    while (reader.Read())
                    {
                        TBLEIMZAREG obj = new TBLEIMZAREG
                        {
                            COMPUTERNAME = reader["COMPUTERNAME"].ToString(),
                            SIRKET = reader["SIRKET"].ToString(),
                            ISLETME_KODU = Convert.ToInt16(reader["ISLETME_KODU"]),
                            TEST = Convert.ToBoolean(reader["TEST"]),
                            SEAL_USAGE = Convert.ToBoolean(reader["SEAL_USAGE"]),
                            SEAL_LIBRARY = reader["SEAL_LIBRARY"] == DBNull.Value ? null : reader["SEAL_LIBRARY"].ToString(),
                            SEAL_PASSWORD = reader["SEAL_PASSWORD"] == DBNull.Value ? null : reader["SEAL_PASSWORD"].ToString(),
                            SLOTID = reader["SLOTID"] == DBNull.Value ? intDefVal : Convert.ToInt32(reader["SLOTID"]),
                            CERTIFICATE_HANDLE = reader["CERTIFICATE_HANDLE"] == DBNull.Value ? intDefVal : Convert.ToInt32(reader["CERTIFICATE_HANDLE"]),
                            PUBLICKEY_HANDLE = reader["PUBLICKEY_HANDLE"] == DBNull.Value ? intDefVal : Convert.ToInt32(reader["PUBLICKEY_HANDLE"]),
                            PRIVATEKEY_HANDLE = reader["PRIVATEKEY_HANDLE"] == DBNull.Value ? intDefVal : Convert.ToInt32(reader["PRIVATEKEY_HANDLE"]),
                            INTEGRATOR_USER = reader["INTEGRATOR_USER"] == DBNull.Value ? null : reader["INTEGRATOR_USER"].ToString(),
                            INTEGRATOR_OLDDATA = reader["INTEGRATOR_OLDDATA"] == DBNull.Value ? null : reader["INTEGRATOR_OLDDATA"].ToString(),
                            INTEGRATOR_PASSWORD = reader["INTEGRATOR_PASSWORD"] == DBNull.Value ? null : reader["INTEGRATOR_PASSWORD"].ToString(),
                            INTEGRATOR_VERSION = reader["INTEGRATOR_VERSION"] == DBNull.Value ? null : reader["INTEGRATOR_VERSION"].ToString(),
                            INTEGRATOR_BRANCH = reader["INTEGRATOR_BRANCH"] == DBNull.Value ? shortDefVal : Convert.ToInt16(reader["INTEGRATOR_BRANCH"]),
                            C_YEDEK1 = reader["C_YEDEK1"] == DBNull.Value ? null : reader["C_YEDEK1"].ToString(),
                            C_YEDEK2 = reader["C_YEDEK2"] == DBNull.Value ? null : reader["C_YEDEK2"].ToString(),
                            D_YEDEK1 = reader["D_YEDEK1"] == DBNull.Value ? dateDefVal : (DateTime?)reader["D_YEDEK1"],
                            D_YEDEK2 = reader["D_YEDEK2"] == DBNull.Value ? dateDefVal : (DateTime?)reader["D_YEDEK2"],
                            F_YEDEK1 = reader["F_YEDEK1"] == DBNull.Value ? decimalDefVal : (decimal?)reader["F_YEDEK1"],
                            F_YEDEK2 = reader["F_YEDEK2"] == DBNull.Value ? decimalDefVal : (decimal?)reader["F_YEDEK2"],
                            I_YEDEK1 = reader["I_YEDEK1"] == DBNull.Value ? intDefVal : (int?)reader["I_YEDEK1"],
                            I_YEDEK2 = reader["I_YEDEK2"] == DBNull.Value ? intDefVal : (int?)reader["I_YEDEK2"],
                            S_YEDEK1 = reader["S_YEDEK1"] == DBNull.Value ? null : reader["S_YEDEK1"].ToString(), //DetailBranches
                            S_YEDEK2 = reader["S_YEDEK2"] == DBNull.Value ? null : reader["S_YEDEK2"].ToString()
                        };
                        items.Add(obj);
                    }
                    reader.Close();
                }
                finally
                {
                    if (connection.State == System.Data.ConnectionState.Open)
                    {
                        connection.Close();
                    }
                }
                return items;
            }
        }

        /// <summary>
        /// Replaces the row for the entity's key by deleting it and inserting the entity again,
        /// both on one command inside one ReadCommitted transaction. If the insert fails, the
        /// rollback restores the deleted row, so a failed update leaves the stored row as it was.
        /// When no row exists the delete removes nothing and the call behaves as a plain insert.
        /// </summary>
        public void Update(TBLEIMZAREG eImzareg)
        {
            using (var connection = CreateConnection())
            {
                connection.Open();
                var command = connection.CreateCommand();
                using (var transaction = connection.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
                {
                    command.Transaction = transaction;
                    try
                    {
                        command.CommandText = SqlStrings.DeleteEImzaReg;

                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = "COMPUTERNAME";
                        parameter.DbType = System.Data.DbType.String;
                        // Same machine-name default as Save and Get; Save has already filled
                        // COMPUTERNAME, but a direct caller of Update may not have.
                        parameter.Value = string.IsNullOrEmpty(eImzareg.COMPUTERNAME) ? Environment.MachineName : eImzareg.COMPUTERNAME;
                        command.Parameters.Add(parameter);

                        parameter = command.CreateParameter();
                        parameter.ParameterName = "SIRKET";
                        parameter.DbType = System.Data.DbType.String;
                        parameter.Value = eImzareg.SIRKET;
                        command.Parameters.Add(parameter);

                        parameter = command.CreateParameter();
                        parameter.ParameterName = "ISLETME_KODU";
                        parameter.DbType = System.Data.DbType.Int32;
                        // The short ISLETME_KODU is bound as Int32, matching how Get and Delete
                        // bind the same key.
                        parameter.Value = eImzareg.ISLETME_KODU;
                        command.Parameters.Add(parameter);

                        FixCommand(command);
                        command.ExecuteNonQuery();
                        // The same command object is reused for the insert, so the delete's three
                        // parameters must be removed first; otherwise they would still be attached
                        // when CreateParameters adds the insert's set.
                        command.Parameters.Clear();

                        command.CommandText = SqlStrings.InsertEImzaReg;
                        eImzareg.CreateParameters(command);
                        FixCommand(command);
                        command.ExecuteNonQuery();

                        // Commit only after both statements succeed, so the row is never left
                        // deleted without its replacement.
                        transaction.Commit();
                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                        throw;
                    }
                    finally
                    {
                        if (connection.State == System.Data.ConnectionState.Open)
                        {
                            connection.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the row for a computer, company and ISLETME_KODU in its own transaction. A key
        /// with no row deletes nothing and raises no error; unlike the read methods it does not
        /// check for or create the table first.
        /// </summary>
        public void Delete(string computerName, string company, int entity)
        {
            using (var connection = CreateConnection())
            {
                connection.Open();
                var command = connection.CreateCommand();
                using (var transaction = connection.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
                {
                    command.Transaction = transaction;
                    try
                    {
                        command.CommandText = SqlStrings.DeleteEImzaReg;

                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = "COMPUTERNAME";
                        parameter.DbType = System.Data.DbType.String;
                        // Same machine-name default as the other keyed methods, so Delete with an
                        // empty name targets this machine's rows.
                        parameter.Value = string.IsNullOrEmpty(computerName) ? Environment.MachineName : computerName;
                        command.Parameters.Add(parameter);

                        parameter = command.CreateParameter();
                        parameter.ParameterName = "SIRKET";
                        parameter.DbType = System.Data.DbType.String;
                        parameter.Value = company;
                        command.Parameters.Add(parameter);

                        parameter = command.CreateParameter();
                        parameter.ParameterName = "ISLETME_KODU";
                        parameter.DbType = System.Data.DbType.Int32;
                        parameter.Value = entity;
                        command.Parameters.Add(parameter);

                        FixCommand(command);
                        command.ExecuteNonQuery();

                        transaction.Commit();
                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                        throw;
                    }
                    finally
                    {
                        if (connection.State == System.Data.ConnectionState.Open)
                        {
                            connection.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the table with the SQL Server script when the provider's command is a SqlCommand
        /// and with the Oracle script otherwise. Errors are not caught here, so a failed creation
        /// surfaces through whichever read method called it.
        /// </summary>
        public void Create()
        {
            using (var connection = CreateConnection())
            {
                connection.Open();
                var command = connection.CreateCommand();
                try
                {
                    command.CommandText = command is System.Data.SqlClient.SqlCommand ? SqlStrings.CreateEImzaRegSql : SqlStrings.CreateEImzaRegOra;
                    FixCommand(command);
                    command.ExecuteNonQuery();
                }
                finally
                {
                    if (connection.State == System.Data.ConnectionState.Open)
                    {
                        connection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Widens S_YEDEK1, the column that holds the per-branch JSON, when the check query reports
        /// its length as 50: to VARCHAR2(4000) on Oracle or VARCHAR(MAX) on SQL Server. Any other
        /// reported length, or no row, leaves the column untouched. Runs on every TableExists call
        /// that finds the table.
        /// </summary>
        public void SubeliColCheck()
        {
            string clength = string.Empty;
            using (var connection = CreateConnection())
            {
                connection.Open();
                var command = connection.CreateCommand();
                try
                {
                    // Chooses the check query by provider in the same way Create chooses its
                    // script; this command runs without FixCommand.
                    command.CommandText = command is System.Data.SqlClient.SqlCommand ? SqlStrings.CheckTblEImzaSubeliSql : SqlStrings.CheckTblEImzaSubeliOra;
                    System.Data.Common.DbDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                    // If several rows come back, the last CLENGTH read is the one compared.
                    while (reader.Read())
                    {
                        clength = reader["CLENGTH"].ToString();
                    }
                    reader.Close();
                    // Compared as text, so only the exact string 50 triggers the change; the
                    // column is left alone once it has been widened.
                    if (clength.Equals("50", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // A second connection is needed because closing the reader above has
                        // already closed the first one through CommandBehavior.CloseConnection.
                        using (var connection2 = CreateConnection())
                        {
                            connection2.Open();
                            var command2 = connection2.CreateCommand();
                            try
                            {
                                // The provider test picks the dialect: Oracle uses MODIFY on the
                                // schema-qualified name, SQL Server uses ALTER COLUMN with the
                                // database..table form. An error from either ALTER is caught and
                                // discarded, so this check never stops the caller.
                                if (!(command2 is System.Data.SqlClient.SqlCommand))
                                {
                                    command2.CommandText = "ALTER TABLE DORLEVEL.TBLEIMZAREG MODIFY S_YEDEK1 VARCHAR2(4000)";
                                    command2.ExecuteNonQuery();
                                }
                                if (command2 is System.Data.SqlClient.SqlCommand)
                                {
                                    command2.CommandText = "ALTER TABLE DORLEVEL..TBLEIMZAREG ALTER COLUMN S_YEDEK1 VARCHAR(MAX)";
                                    command2.ExecuteNonQuery();
                                }
                            }
                            catch { }
                            finally
                            {
                                if (connection2.State == System.Data.ConnectionState.Open)
                                {
                                    connection2.Close();
                                }
                            }
                        }
                    }
                }
                finally
                {
                    if (connection.State == System.Data.ConnectionState.Open)
                    {
                        connection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the existence query yields at least one row, keeping the CTYPE value
        /// read. When the table exists it also runs SubeliColCheck and, if CTYPE reports NUMBER5 or
        /// smallint, widens SLOTID and the three handle columns to NUMBER on Oracle or INT NULL on
        /// SQL Server. Since every read method calls this first, these changes run on first use
        /// against an older table.
        /// </summary>
        public bool TableExists()
        {
            bool result = false;
            string ctype = string.Empty;
            using (var connection = CreateConnection())
            {
                connection.Open();
                var command = connection.CreateCommand();
                try
                {
                    // Same provider test as Create, so the existence query and the creation script
                    // always target the same dialect.
                    command.CommandText = command is System.Data.SqlClient.SqlCommand ? SqlStrings.CheckTblEImzaRegSql : SqlStrings.CheckTblEImzaRegOra;
                    System.Data.Common.DbDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                    while (reader.Read())
                    {
                        result = true;
                        ctype = reader["CTYPE"].ToString();
                    }
                    reader.Close();

                    // A missing table returns false at once, before any column check or ALTER is
                    // tried, and the calling read method then runs Create.
                    if (!result)
                    {
                        return result;
                    }

                    // SubeliColCheck opens its own connections; the first connection is already
                    // closed by the reader at this point.
                    SubeliColCheck();

                    // Case is ignored, so for example SMALLINT or number5 also trigger the
                    // widening.
                    if (ctype.Equals("NUMBER5", StringComparison.InvariantCultureIgnoreCase) ||
                        ctype.Equals("smallint", StringComparison.InvariantCultureIgnoreCase))
                    {
                        using (var connection2 = CreateConnection())
                        {
                            connection2.Open();
                            var command2 = connection2.CreateCommand();
                            try
                            {
                                // Each block also tests the provider, so an Oracle type name on a
                                // SQL Server connection, or the reverse, runs nothing. Errors from
                                // any ALTER are caught and discarded: a failure part-way leaves
                                // earlier columns widened and later ones not, and the method still
                                // returns true.
                                if (ctype.Equals("NUMBER5", StringComparison.InvariantCultureIgnoreCase) && !(command2 is System.Data.SqlClient.SqlCommand))
                                {
                                    command2.CommandText = "ALTER TABLE DORLEVEL.TBLEIMZAREG MODIFY SLOTID NUMBER";
                                    command2.ExecuteNonQuery();
                                    command2.CommandText = "ALTER TABLE DORLEVEL.TBLEIMZAREG MODIFY CERTIFICATE_HANDLE NUMBER";
                                    command2.ExecuteNonQuery();
                                    command2.CommandText = "ALTER TABLE DORLEVEL.TBLEIMZAREG MODIFY PRIVATEKEY_HANDLE NUMBER";
                                    command2.ExecuteNonQuery();
                                    command2.CommandText = "ALTER TABLE DORLEVEL.TBLEIMZAREG MODIFY PUBLICKEY_HANDLE NUMBER";
                                    command2.ExecuteNonQuery();
                                }
                                if (ctype.Equals("smallint", StringComparison.InvariantCultureIgnoreCase) && command2 is System.Data.SqlClient.SqlCommand)
                                {
                                    // INT NULL keeps the columns nullable, matching the reads,
                                    // which map DBNull in these columns to null.
                                    command2.CommandText = "ALTER TABLE DORLEVEL..TBLEIMZAREG ALTER COLUMN SLOTID INT NULL";
                                    command2.ExecuteNonQuery();
                                    command2.CommandText = "ALTER TABLE DORLEVEL..TBLEIMZAREG ALTER COLUMN CERTIFICATE_HANDLE INT NULL";
                                    command2.ExecuteNonQuery();
                                    command2.CommandText = "ALTER TABLE DORLEVEL..TBLEIMZAREG ALTER COLUMN PRIVATEKEY_HANDLE INT NULL";
                                    command2.ExecuteNonQuery();
                                    command2.CommandText = "ALTER TABLE DORLEVEL..TBLEIMZAREG ALTER COLUMN PUBLICKEY_HANDLE INT NULL";
                                    command2.ExecuteNonQuery();
                                }
                            }
                            catch { }
                            finally
                            {
                                if (connection2.State == System.Data.ConnectionState.Open)
                                {
                                    connection2.Close();
                                }
                            }
                        }
                    }
                }
                finally
                {
                    if (connection.State == System.Data.ConnectionState.Open)
                    {
                        connection.Close();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Sets a new integrator password for one user in both places it can be stored: the main
        /// INTEGRATOR_PASSWORD column and the per-branch JSON entries. The two steps commit
        /// separately in this order, so if the JSON step throws, the main-column change stays
        /// committed.
        /// </summary>
        public void UpdateAllPasswords(string integratorUser, string newPassword)
        {
            UpdateMainPasswordsByUser(integratorUser, newPassword);
            UpdateDetailPasswordsByUser(integratorUser, newPassword);
        }

        /// <summary>
        /// Runs the UpdateAllEImzaRegPasswords statement once, bound with NEWPASSWORD and
        /// INTEGRATORUSER; which rows change is decided by that statement, and zero matching rows
        /// is not an error.
        /// </summary>
        private void UpdateMainPasswordsByUser(string integratorUser, string newPassword)
        {
            using (var connection = CreateConnection())
            {
                connection.Open();
                var command = connection.CreateCommand();
                using (var transaction = connection.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
                {
                    command.Transaction = transaction;
                    try
                    {
                        command.CommandText = SqlStrings.UpdateAllEImzaRegPasswords;

                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = "NEWPASSWORD";
                        parameter.DbType = System.Data.DbType.String;
                        parameter.Value = newPassword;
                        command.Parameters.Add(parameter);

                        parameter = command.CreateParameter();
                        parameter.ParameterName = "INTEGRATORUSER";
                        parameter.DbType = System.Data.DbType.String;
                        parameter.Value = integratorUser;
                        command.Parameters.Add(parameter);

                        FixCommand(command);
                        command.ExecuteNonQuery();

                        transaction.Commit();
                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                        throw;
                    }
                    finally
                    {
                        if (connection.State == System.Data.ConnectionState.Open)
                        {
                            connection.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites the password of every JSON detail entry whose User equals integratorUser
        /// exactly (ordinal, case-sensitive) in each candidate row, then writes the row back
        /// through Save, which replaces it via Update's delete and insert.
        /// </summary>
        private void UpdateDetailPasswordsByUser(string integratorUser, string newPassword)
        {
            // The search value is wrapped in % wildcards, so rows where the name appears only
            // inside a longer text can come back. Example: user ab with an entry whose User is abc
            // is fetched, but abc does not equal ab, so that entry keeps its password and the row
            // is saved with the same content.
            List<TBLEIMZAREG> items = GetUsersByDetailedInfo(integratorUser);
            // This empty starting value is replaced by the deserialized object for every row that
            // is processed.
            DetailBranches detailBranches = new DetailBranches { DetailSettings = new List<DetailBranchDisplay>() };
            foreach (TBLEIMZAREG item in items)
            {
                // Rows with an empty S_YEDEK1 are skipped and not saved again.
                if (!string.IsNullOrEmpty(item.S_YEDEK1))
                {
                    detailBranches = JsonConvert.DeserializeObject<DetailBranches>(item.S_YEDEK1);
                    // The loop condition tolerates a null deserialization result or a null
                    // DetailSettings list; the row is then serialized and saved without any entry
                    // changed.
                    for (int i = 0; detailBranches != null && detailBranches.DetailSettings != null && i < detailBranches.DetailSettings.Count; i++)
                    {
                        if (string.Equals(detailBranches.DetailSettings[i].User, integratorUser))
                        {
                            detailBranches.DetailSettings[i].Password = newPassword;
                        }
                    }
                    item.S_YEDEK1 = JsonConvert.SerializeObject(detailBranches);
                    // Each row is saved in its own transaction, so an error on a later row leaves
                    // the rows before it already updated.
                    Save(item);
                }
            }
        }

        /// <summary>
        /// Returns the rows found by the S_YEDEK1 search for a user name, mapped like
        /// GetAllByComputer including its ConvertToTurkish calls; those converted values are what
        /// UpdateDetailPasswordsByUser writes back through Save.
        /// </summary>
        private List<TBLEIMZAREG> GetUsersByDetailedInfo(string integratorUser)
        {
            // Same table check and lazy creation as the public read methods, so a missing table
            // yields an empty list and no detail password changes.
            if (!TableExists())
            {
                Create();
            }
            List<TBLEIMZAREG> items = new List<TBLEIMZAREG>();
            int? intDefVal = null;
            short? shortDefVal = null;
            DateTime? dateDefVal = null;
            decimal? decimalDefVal = null;

            using (var connection = CreateConnection())
            {
                connection.Open();
                var command = connection.CreateCommand();
                try
                {
                    command.CommandText = SqlStrings.GetAllEImzaRegSYEDEK1;

                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "INTEGRATORUSER";
                    parameter.DbType = System.Data.DbType.String;
                    // The wildcards are added here, not in the query text, so callers pass the
                    // plain user name.
                    parameter.Value = "%" + integratorUser + "%";
                    command.Parameters.Add(parameter);

                    FixCommand(command);
                    var reader = command.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                    while (reader.Read())
                    {
                        TBLEIMZAREG obj = new TBLEIMZAREG
                        {
                            COMPUTERNAME = reader["COMPUTERNAME"].ToString().ConvertToTurkish(),
                            SIRKET = reader["SIRKET"].ToString().ConvertToTurkish(),
                            ISLETME_KODU = Convert.ToInt16(reader["ISLETME_KODU"]),
                            TEST = Convert.ToBoolean(reader["TEST"]),
                            SEAL_USAGE = Convert.ToBoolean(reader["SEAL_USAGE"]),
                            SEAL_LIBRARY = reader["SEAL_LIBRARY"] == DBNull.Value ? null : reader["SEAL_LIBRARY"].ToString().ConvertToTurkish(),
                            SEAL_PASSWORD = reader["SEAL_PASSWORD"] == DBNull.Value ? null : reader["SEAL_PASSWORD"].ToString(),
                            SLOTID = reader["SLOTID"] == DBNull.Value ? intDefVal : Convert.ToInt32(reader["SLOTID"]),
                            CERTIFICATE_HANDLE = reader["CERTIFICATE_HANDLE"] == DBNull.Value ? intDefVal : Convert.ToInt32(reader["CERTIFICATE_HANDLE"]),
                            PUBLICKEY_HANDLE = reader["PUBLICKEY_HANDLE"] == DBNull.Value ? intDefVal : Convert.ToInt32(reader["PUBLICKEY_HANDLE"]),
                            PRIVATEKEY_HANDLE = reader["PRIVATEKEY_HANDLE"] == DBNull.Value ? intDefVal : Convert.ToInt32(reader["PRIVATEKEY_HANDLE"]),
                            INTEGRATOR_USER = reader["INTEGRATOR_USER"] == DBNull.Value ? null : reader["INTEGRATOR_USER"].ToString(),
                            INTEGRATOR_OLDDATA = reader["INTEGRATOR_OLDDATA"] == DBNull.Value ? null : reader["INTEGRATOR_OLDDATA"].ToString().ConvertToTurkish(),
                            INTEGRATOR_PASSWORD = reader["INTEGRATOR_PASSWORD"] == DBNull.Value ? null : reader["INTEGRATOR_PASSWORD"].ToString(),
                            INTEGRATOR_VERSION = reader["INTEGRATOR_VERSION"] == DBNull.Value ? null : reader["INTEGRATOR_VERSION"].ToString(),
                            INTEGRATOR_BRANCH = reader["INTEGRATOR_BRANCH"] == DBNull.Value ? shortDefVal : Convert.ToInt16(reader["INTEGRATOR_BRANCH"]),
                            C_YEDEK1 = reader["C_YEDEK1"] == DBNull.Value ? null : reader["C_YEDEK1"].ToString(),
                            C_YEDEK2 = reader["C_YEDEK2"] == DBNull.Value ? null : reader["C_YEDEK2"].ToString(),
                            D_YEDEK1 = reader["D_YEDEK1"] == DBNull.Value ? dateDefVal : (DateTime?)reader["D_YEDEK1"],
                            D_YEDEK2 = reader["D_YEDEK2"] == DBNull.Value ? dateDefVal : (DateTime?)reader["D_YEDEK2"],
                            F_YEDEK1 = reader["F_YEDEK1"] == DBNull.Value ? decimalDefVal : (decimal?)reader["F_YEDEK1"],
                            F_YEDEK2 = reader["F_YEDEK2"] == DBNull.Value ? decimalDefVal : (decimal?)reader["F_YEDEK2"],
                            I_YEDEK1 = reader["I_YEDEK1"] == DBNull.Value ? intDefVal : (int?)reader["I_YEDEK1"],
                            I_YEDEK2 = reader["I_YEDEK2"] == DBNull.Value ? intDefVal : (int?)reader["I_YEDEK2"],
                            S_YEDEK1 = reader["S_YEDEK1"] == DBNull.Value ? null : reader["S_YEDEK1"].ToString(), //DetailBranches
                            S_YEDEK2 = reader["S_YEDEK2"] == DBNull.Value ? null : reader["S_YEDEK2"].ToString()
                        };
                        // No rows leaves the list empty, never null, so the caller's loop simply
                        // does nothing.
                        items.Add(obj);
                    }
                    reader.Close();
                }
                finally
                {
                    if (connection.State == System.Data.ConnectionState.Open)
                    {
                        connection.Close();
                    }
                }
                return items;
            }
        }
    }
}
