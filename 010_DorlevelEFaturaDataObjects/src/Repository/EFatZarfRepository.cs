/*
 * Reads and writes envelope records and their invoices through ADO.NET commands, each opened on a
 * fresh connection from CreateConnection and passed through FixCommand before it runs. Save checks
 * the compressed size of some envelopes with CheckZarfSize, then inserts the row and runs the
 * extra statements inside one transaction. PrepareResendEnvelope undoes an envelope inside one
 * transaction: it detaches its invoices, resets the related status rows, and deletes the responses
 * and the envelope row. Most read and update methods catch and log exceptions and then return an
 * empty or partial result. Save, GetEnvelopeInvoices and PrepareResendEnvelope let exceptions
 * reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Ionic.Zip;
using Dorlevel.EFatura.DataObjects.Utility;

namespace Dorlevel.EFatura.DataObjects.Repository
{
    /// <summary>
    /// The class is exposed to COM, but members marked ComVisible(false) below are hidden from COM
    /// clients and can only be called from .NET.
    /// </summary>
    [ComVisible(true)]
    public class EFatZarfRepository : BaseRepository
    {
        /// <summary>
        /// Returns the new INCKEYNO and also writes it back into zarf, so callers can use either.
        /// </summary>
        public int Save(TBLEFATZARF zarf)
        {
            // Only envelopes with both TIP and ZARFTIP equal to 1 get the size check. It runs
            // before any connection is opened, so an oversized envelope throws without touching
            // the database.
            if (zarf.TIP == 1 && zarf.ZARFTIP == 1) {
                CheckZarfSize(zarf);
            }
            using (var connection = CreateConnection())
            {
                connection.Open();
                // The insert and the extra statements share this transaction, so a failure in
                // ExecuteExternalSqls also rolls back the envelope row.
                using (var transaction = connection.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
                {
                    try
                    {
                        var command = connection.CreateCommand();
                        command.Transaction = transaction;

                        command.CommandText = SqlStrings.InsertEFatZarf;
                        // CreateParameters returns the parameter named INCKEYNO, and its Value is
                        // read back after execution. This relies on it being an output parameter
                        // that the insert fills with the generated key.
                        var incKeyNoParam = zarf.CreateParameters(command, "INCKEYNO");

                        FixCommand(command);
                        command.ExecuteNonQuery();

                        int result = 0;
                        // If the returned value is not a number, TryParse leaves result at 0, so
                        // the envelope is saved with INCKEYNO 0 instead of throwing. A DBNull
                        // value, whose ToString is empty, also gives 0.
                        int.TryParse(incKeyNoParam.Value.ToString(), out result);
                        zarf.INCKEYNO = result;

                        // This reuses the same command object, which still carries the
                        // transaction. It must run after INCKEYNO is set on zarf, in case the
                        // extra statements depend on it.
                        ExecuteExternalSqls(command, zarf);

                        transaction.Commit();

                        return zarf.INCKEYNO;
                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                        // A bare throw keeps the original stack trace after the rollback.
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
        /// Returns only INCKEYNO, ZARFID and KAYITTARIHI for each envelope of the branch; the other
        /// fields keep their defaults.
        /// </summary>
        public TBLEFATZARF[] GetNotDownloadedEnvelopes(short branchCode) {
            System.Data.Common.DbConnection connection = null;

            var result = new List<TBLEFATZARF>();
            try
            {
                // The braces after this line are a plain block, not a using statement. Closing is
                // handled by the CloseConnection reader behaviour and the finally below.
                connection = CreateConnection();
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = SqlStrings.GetNotDownloadedEnvelopes;

                    var branchParam = command.CreateParameter();
                    branchParam.ParameterName = "SUBE_KODU";
                    branchParam.DbType = System.Data.DbType.Int16;
                    branchParam.Value = branchCode;
                    command.Parameters.Add(branchParam);

                    FixCommand(command);

                    // With CommandBehavior.CloseConnection, closing the reader also closes the
                    // connection. On the normal path the connection is therefore already closed
                    // when the finally runs.
                    var reader = command.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                    while (reader.Read())
                    {
                        var zarf = new TBLEFATZARF
                        {
                            INCKEYNO = Convert.ToInt32(reader["INCKEYNO"]),
                            ZARFID = reader["ZARFID"].ToString(),
                            KAYITTARIHI = reader["KAYITTARIHI"] == DBNull.Value ? DateTime.MinValue : (DateTime)reader["KAYITTARIHI"],
                        };

                        result.Add(zarf);
                    }
                    reader.Close();
                }
                return result.ToArray();
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed. A log entry is written only while the connection is
                // still open, so a failure in CreateConnection or Open returns an empty array with
                // no log.
                if (connection != null && connection.State == System.Data.ConnectionState.Open)
                {
                    EFaturaRepository.InsertLog(string.Format("Error on GetNotDownloadedEnvelopeIds:{0}", ex));
                }
            }
            finally
            {
                if (connection != null && connection.State == System.Data.ConnectionState.Open)
                {
                    connection.Close();
                }
            }

            // Reached only after an exception. The array then holds whatever rows were read before
            // the failure.
            return result.ToArray();
        }

        /// <summary>
        /// Hidden from COM; see the class comment.
        /// </summary>
        [ComVisible(false)]
        public TBLEFATZARF GetEnvelopeXml(int inckeyno)
        {
            System.Data.Common.DbConnection connection = null;

            // If no row matches, this default-constructed object is returned instead of null. If
            // several rows match, the fields of the last row win.
            var result = new TBLEFATZARF();
            try
            {
                connection = CreateConnection();
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = SqlStrings.GetEnvelopeXml;

                    var incKeyNoParam = command.CreateParameter();
                    incKeyNoParam.ParameterName = "INCKEYNO";
                    incKeyNoParam.DbType = System.Data.DbType.Int32;
                    incKeyNoParam.Value = inckeyno;
                    command.Parameters.Add(incKeyNoParam);

                    FixCommand(command);

                    var reader = command.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                    while (reader.Read())
                    {
                        // A null XMLVERI becomes an empty string; otherwise the text goes through
                        // ConvertToTurkish and is trimmed. XMLBYTES stays null when the column is
                        // null, so a caller can tell which of the two storage forms is filled.
                        result.XMLVERI = reader["XMLVERI"] != DBNull.Value ? reader["XMLVERI"].ToString().ConvertToTurkish().Trim() : string.Empty;
                        result.XMLBYTES = reader["XMLBYTES"] == DBNull.Value ? null : (byte[])reader["XMLBYTES"];
                    }
                    reader.Close();
                }
                return result;
            }
            catch (Exception ex)
            {
                if (connection != null && connection.State == System.Data.ConnectionState.Open)
                {
                    EFaturaRepository.InsertLog(string.Format("Error on GetEnvelopeXml:{0}", ex));
                }
            }
            finally
            {
                if (connection != null && connection.State == System.Data.ConnectionState.Open)
                {
                    connection.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Same as GetEnvelopeXml, but the envelope is found by its ZARFID string instead of its
        /// numeric key.
        /// </summary>
        public TBLEFATZARF GetEnvelopeXmlByZarfId(string zarfId)
        {
            System.Data.Common.DbConnection connection = null;

            // As in GetEnvelopeXml, a missing envelope yields an empty object rather than null.
            var result = new TBLEFATZARF();
            try
            {
                connection = CreateConnection();
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = SqlStrings.GetEnvelopeXmlByZarfId;

                    var zarfIdParam = command.CreateParameter();
                    zarfIdParam.ParameterName = "ZARFID";
                    zarfIdParam.DbType = System.Data.DbType.String;
                    zarfIdParam.Value = zarfId;
                    command.Parameters.Add(zarfIdParam);

                    FixCommand(command);

                    var reader = command.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                    while (reader.Read())
                    {
                        result.XMLVERI = reader["XMLVERI"] != DBNull.Value ? reader["XMLVERI"].ToString().ConvertToTurkish().Trim() : string.Empty;
                        result.XMLBYTES = reader["XMLBYTES"] == DBNull.Value ? null : (byte[])reader["XMLBYTES"];
                    }
                    reader.Close();
                }
                return result;
            }
            catch (Exception ex)
            {
                if (connection != null && connection.State == System.Data.ConnectionState.Open)
                {
                    EFaturaRepository.InsertLog(string.Format("Error on GetEnvelopeXml:{0}", ex));
                }
            }
            finally
            {
                if (connection != null && connection.State == System.Data.ConnectionState.Open)
                {
                    connection.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Marks one envelope as downloaded. Errors are logged and swallowed, so the caller gets no
        /// sign that the update failed.
        /// </summary>
        public void UpdateAsDownloaded(int inckeyno)
        {
            System.Data.Common.DbConnection connection = null;

            try
            {
                connection = CreateConnection();
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = SqlStrings.UpdateZarfAsDownloaded;

                    var incKeyNoParam = command.CreateParameter();
                    incKeyNoParam.ParameterName = "INCKEYNO";
                    incKeyNoParam.DbType = System.Data.DbType.String;
                    incKeyNoParam.Value = inckeyno;
                    command.Parameters.Add(incKeyNoParam);

                    FixCommand(command);

                    // The affected row count is ignored, so an unknown inckeyno completes
                    // silently.
                    command.ExecuteNonQuery();
                }
                return;
            }
            catch (Exception ex)
            {
                if (connection != null && connection.State == System.Data.ConnectionState.Open)
                {
                    EFaturaRepository.InsertLog(string.Format("Error on GetEnvelopeXml:{0}", ex));
                }
            }
            finally
            {
                if (connection != null && connection.State == System.Data.ConnectionState.Open)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Returns the storage path set for the branch and, through saveDoc, whether envelope
        /// documents should be kept there.
        /// </summary>
        [ComVisible(false)]
        public string GetEnvelopePath(short branchCode, out bool saveDoc)
        {
            System.Data.Common.DbConnection connection = null;

            var result = string.Empty;
            // saveDoc starts as true, so with no matching row, or after an error, the caller still
            // sees "keep documents" together with an empty path.
            saveDoc = true;
            try
            {
                connection = CreateConnection();
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = SqlStrings.GetEnvelopePath;
                    var branchParam = command.CreateParameter();
                    branchParam.ParameterName = "SUBE_KODU";
                    branchParam.DbType = System.Data.DbType.String;
                    branchParam.Value = branchCode;
                    command.Parameters.Add(branchParam);

                    FixCommand(command);

                    var reader = command.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                    while (reader.Read())
                    {
                        // Keeping is on when ZARFSAKLA is null or exactly "E"; any other value,
                        // such as "H", turns it off. The cast to string requires the column to
                        // come back as a string.
                        saveDoc = reader["ZARFSAKLA"] == DBNull.Value || (string)reader["ZARFSAKLA"] == "E";
                        // When several rows match, the last row's path and flag both win because
                        // each row overwrites them.
                        result = reader["PATH"] != DBNull.Value ? reader["PATH"].ToString().ConvertToTurkish() : string.Empty;
                    }
                    reader.Close();
                }
                return result;
            }
            catch (Exception ex)
            {
                if (connection != null && connection.State == System.Data.ConnectionState.Open)
                {
                    EFaturaRepository.InsertLog(string.Format("Error on GetEnvelopeXml:{0}", ex));
                }
            }
            finally
            {
                if (connection != null && connection.State == System.Data.ConnectionState.Open)
                {
                    connection.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns one entry per row from the GetEnvelopePaths query.
        /// </summary>
        public List<string> GetEnvelopePaths(short branchCode) {
            var result = new List<string>();
            System.Data.Common.DbConnection connection = null;
            string path = string.Empty;
            try
            {
                connection = CreateConnection();
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = SqlStrings.GetEnvelopePaths;

                    FixCommand(command);

                    var reader = command.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                    while (reader.Read())
                    {
                        // A null PATH is added as an empty string rather than skipped, so the list
                        // has exactly one entry per row read.
                        path = reader["PATH"] != DBNull.Value ? reader["PATH"].ToString().ConvertToTurkish() : string.Empty;
                        result.Add(path);
                    }
                    reader.Close();
                }
                return result;
            }
            catch (Exception ex)
            {
                if (connection != null && connection.State == System.Data.ConnectionState.Open)
                {
                    EFaturaRepository.InsertLog(string.Format("Error on GetEnvelopeXml:{0}", ex));
                }
            }
            finally
            {
                if (connection != null && connection.State == System.Data.ConnectionState.Open)
                {
                    connection.Close();
                }
            }

            return result;
        }
        
        /// <summary>
        /// Returns every invoice row of one envelope. profileId comes out as the PROFILEID of the
        /// last row read, or 0 when there are no rows or that column is null.
        /// </summary>
        public TBLEFATURA[] GetEnvelopeInvoices(int inckeyno, out byte profileId)
        {
            System.Data.Common.DbConnection connection = null;

            var result = new List<TBLEFATURA>();
            // These typed nulls give both branches of the conditional expressions below the same
            // nullable type. Without them, C# cannot type "null : int" and the assignments would
            // not compile.
            int? nullInt = null;
            float? nullFloat = null;
            DateTime? nullDate = null;
            profileId = 0;
            // Unlike the sibling readers, this try has no catch, so database and conversion errors
            // reach the caller instead of being logged here.
            try
            {
                // The using disposes the connection, and the finally below also closes it if it is
                // still open. Both tolerate a connection the reader has already closed.
                using (connection = CreateConnection())
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = SqlStrings.GetEnvelopeInvoices;
                    var incKeyNoParam = command.CreateParameter();
                    incKeyNoParam.ParameterName = "INCKEYNO";
                    incKeyNoParam.DbType = System.Data.DbType.Int32;
                    incKeyNoParam.Value = inckeyno;
                    command.Parameters.Add(incKeyNoParam);

                    FixCommand(command);

                    var reader = command.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                    while (reader.Read())
                    {
                        // Overwritten on each row, so with invoices of mixed profiles only the
                        // last row's value survives.
                        profileId = reader["PROFILEID"] == DBNull.Value ? (byte)0 : Convert.ToByte(reader["PROFILEID"]);

                        // INCKEYNO, SUBE_KODU, TARIH and DURUM have no DBNull check, so a null in
                        // any of them throws and aborts the whole call. ZARFID, FTIRSIP, XMLVERI
                        // and GIB_FATIRS_NO use ToString, which turns DBNull into an empty string
                        // rather than null.
                        var invoice = new TBLEFATURA
                        {
                            INCKEYNO = Convert.ToInt32(reader["INCKEYNO"]),
                            SUBE_KODU = Convert.ToInt16(reader["SUBE_KODU"]),
                            ZARFID = reader["ZARFID"].ToString(),
                            CARI_KODU = reader["CARI_KODU"] == DBNull.Value ? null : reader["CARI_KODU"].ToString().ConvertToTurkish(),
                            TARIH = (DateTime)reader["TARIH"],
                            GUNCELLEMETARIHI = reader["GUNCELLEMETARIHI"] == DBNull.Value ? nullDate : (DateTime)reader["GUNCELLEMETARIHI"],
                            FTIRSIP = reader["FTIRSIP"].ToString(),
                            XMLVERI = reader["XMLVERI"].ToString().ConvertToTurkish().Trim(),
                            DURUM = Convert.ToByte(reader["DURUM"]),
                            KAYITYAPANKUL = reader["KAYITYAPANKUL"] == DBNull.Value ? null : reader["KAYITYAPANKUL"].ToString().ConvertToTurkish(),
                            KAYITTARIHI = reader["KAYITTARIHI"] == DBNull.Value ? DateTime.MinValue : (DateTime)reader["KAYITTARIHI"],
                            DUZELTMEYAPANKUL = reader["DUZELTMEYAPANKUL"] == DBNull.Value ? null : reader["DUZELTMEYAPANKUL"].ToString().ConvertToTurkish(),
                            DUZELTMETARIHI = reader["DUZELTMETARIHI"] == DBNull.Value ? nullDate : (DateTime)reader["DUZELTMETARIHI"],
                            YEDEK1 = reader["YEDEK1"] == DBNull.Value ? null : reader["YEDEK1"].ToString().ConvertToTurkish(),
                            YEDEK2 = reader["YEDEK2"] == DBNull.Value ? null : reader["YEDEK2"].ToString().ConvertToTurkish(),
                            YEDEK3 = reader["YEDEK3"] == DBNull.Value ? nullInt : Convert.ToInt32(reader["YEDEK3"]),
                            YEDEK4 = reader["YEDEK4"] == DBNull.Value ? nullInt : Convert.ToInt32(reader["YEDEK4"]),
                            YEDEK5 = reader["YEDEK5"] == DBNull.Value ? nullFloat : Convert.ToSingle(reader["YEDEK5"]),
                            YEDEK6 = reader["YEDEK6"] == DBNull.Value ? nullFloat : Convert.ToSingle(reader["YEDEK6"]),
                            YEDEK7 = reader["YEDEK7"] == DBNull.Value ? nullDate : (DateTime)reader["YEDEK7"],
                            YEDEK8 = reader["YEDEK8"] == DBNull.Value ? nullDate : (DateTime)reader["YEDEK8"],
                            YEDEK9 = reader["YEDEK9"] == DBNull.Value ? null : reader["YEDEK9"].ToString().ConvertToTurkish(),
                            YEDEK10 = reader["YEDEK10"] == DBNull.Value ? null : reader["YEDEK10"].ToString().ConvertToTurkish(),
                            FATIRS_NO = reader["FATIRS_NO"] == DBNull.Value ? null : reader["FATIRS_NO"].ToString(),
                            GIB_FATIRS_NO = reader["GIB_FATIRS_NO"].ToString(),
                            RESPONSECODE = reader["RESPONSECODE"] == DBNull.Value ? nullInt : Convert.ToInt32(reader["RESPONSECODE"]),
                            SENDERNAME = reader["SENDERNAME"] == DBNull.Value ? null : reader["SENDERNAME"].ToString(),
                            SENDERVNO = reader["SENDERVNO"] == DBNull.Value ? null : reader["SENDERVNO"].ToString(),
                            UUID = reader["UUID"] == DBNull.Value ? null : reader["UUID"].ToString(),
                            YANITZARFID = reader["YANITZARFID"] == DBNull.Value ? null : reader["YANITZARFID"].ToString(),
                            YEDEK11 = reader["YEDEK11"] == DBNull.Value ? null : reader["YEDEK11"].ToString().ConvertToTurkish(),
                        };

                        result.Add(invoice);
                    }
                    reader.Close();
                }
                return result.ToArray();
            }
            finally
            {
                if (connection != null && connection.State == System.Data.ConnectionState.Open)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Lists the envelopes that the GetToBeMigratedEnvelopes query selects for the branch and
        /// date range. Each carries only INCKEYNO, ZARFID, ZARFTIP and TIP.
        /// </summary>
        public TBLEFATZARF[] GetToBeMigratedEnvelopes(DateTime startDateTime, DateTime endDateTime, int branchCode) {
            System.Data.Common.DbConnection connection = null;

            var result = new List<TBLEFATZARF>();
            try
            {
                connection = CreateConnection();
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = SqlStrings.GetToBeMigratedEnvelopes;

                    var branchCodeParam = command.CreateParameter();
                    branchCodeParam.ParameterName = "SUBEKODU";
                    // branchCode is an int but is sent as Int16. A value outside the short range,
                    // for example 40000, can fail when the parameter is bound or executed; that
                    // error is caught and logged like any other, and an empty array is returned.
                    branchCodeParam.DbType = System.Data.DbType.Int16;
                    branchCodeParam.Value = branchCode;
                    command.Parameters.Add(branchCodeParam);
                    
                    var startDateParam = command.CreateParameter();
                    startDateParam.ParameterName = "STARTDATE";
                    startDateParam.DbType = System.Data.DbType.DateTime;
                    startDateParam.Value = startDateTime;
                    command.Parameters.Add(startDateParam);

                    var endDateParam = command.CreateParameter();
                    endDateParam.ParameterName = "ENDDATE";
                    endDateParam.DbType = System.Data.DbType.DateTime;
                    endDateParam.Value = endDateTime;
                    command.Parameters.Add(endDateParam);

                    FixCommand(command);

                    var reader = command.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                    while (reader.Read())
                    {
                        var zarf = new TBLEFATZARF
                        {
                            INCKEYNO = Convert.ToInt32(reader["INCKEYNO"]),
                            ZARFID = reader["ZARFID"].ToString(),
                            ZARFTIP = Convert.ToByte(reader["ZARFTIP"]),
                            TIP = Convert.ToByte(reader["TIP"])
                        };

                        result.Add(zarf);
                    }
                    reader.Close();
                }
                return result.ToArray();
            }
            catch (Exception ex)
            {
                if (connection != null && connection.State == System.Data.ConnectionState.Open)
                {
                    EFaturaRepository.InsertLog(string.Format("Error on GetToBeMigratedEnvelopes:{0}", ex));
                }
            }
            finally
            {
                if (connection != null && connection.State == System.Data.ConnectionState.Open)
                {
                    connection.Close();
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Stores already-compressed bytes in XMLBYTES for the envelope with this ZARFID. Errors
        /// are logged and swallowed, so a caller migrating many envelopes keeps going after a
        /// failure.
        /// </summary>
        public void MigrateXmlVeri(string zarfId, byte[] zippedBytes)
        {
            System.Data.Common.DbConnection connection = null;
            
            try
            {
                connection = CreateConnection();
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = SqlStrings.MigrateZarf;
                    
                    var zarfIdParam = command.CreateParameter();
                    zarfIdParam.ParameterName = "ZARFID";
                    zarfIdParam.DbType = System.Data.DbType.String;
                    zarfIdParam.Value = zarfId;
                    command.Parameters.Add(zarfIdParam);

                    var xmlBytesParam = command.CreateParameter();
                    xmlBytesParam.ParameterName = "XMLBYTES";
                    xmlBytesParam.DbType = System.Data.DbType.Binary;
                    xmlBytesParam.Value = zippedBytes;
                    command.Parameters.Add(xmlBytesParam);

                    FixCommand(command);
                    command.ExecuteNonQuery();
                }
                return;
            }
            catch (Exception ex)
            {
                if (connection != null && connection.State == System.Data.ConnectionState.Open)
                {
                    EFaturaRepository.InsertLog(string.Format("Error on MigrateXmlVeri:{0}", ex));
                }
            }
            finally
            {
                if (connection != null && connection.State == System.Data.ConnectionState.Open)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Undoes an envelope so its invoices can be sent again. All invoices are expected to
        /// belong to the envelope zarfInckeyNo, and ZARFID is taken from the first one.
        /// </summary>
        public void PrepareResendEnvelope(int zarfInckeyNo, TBLEFATURA[] efaturas)
        {
            // An empty array returns before any connection is opened, so nothing is changed and
            // the envelope row stays.
            if (!efaturas.Any()) {
                return;
            }

            // Builds the key list for the IN clauses below, e.g. invoices with INCKEYNO 12 and 15
            // give "12,15".
            var efaturaNos = string.Join(",", efaturas.Select(t=>t.INCKEYNO));
            var zarfId = efaturas.First().ZARFID;
            using (var connection = CreateConnection())
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
                {
                    try
                    {
                        // One update per invoice. Each one stores the caller's XMLVERI, clears
                        // ZARFID, sets DURUM to 1 and marks YEDEK12 with 'R'.
                        foreach (var efatura in efaturas)
                        {
                            var command = connection.CreateCommand();
                            command.Transaction = transaction;

                            // The "{0}" is left in the text for FixCommand, the same form used by
                            // the other statements.
                            command.CommandText = "UPDATE {0}TBLEFATURA SET XMLVERI=@XMLVERI,ZARFID=NULL,DURUM=1,YEDEK12='R' WHERE INCKEYNO=@INCKEYNO";

                            var xmlVeriParam = command.CreateParameter();
                            xmlVeriParam.ParameterName = "XMLVERI";
                            xmlVeriParam.DbType = System.Data.DbType.String;
                            xmlVeriParam.Value = efatura.XMLVERI;
                            command.Parameters.Add(xmlVeriParam);
                            
                            var inckeynoParam = command.CreateParameter();
                            inckeynoParam.ParameterName = "INCKEYNO";
                            inckeynoParam.DbType = System.Data.DbType.Int32;
                            inckeynoParam.Value = efatura.INCKEYNO;
                            command.Parameters.Add(inckeynoParam);

                            FixCommand(command);
                            command.ExecuteNonQuery();
                        }

                        var updateMasTableCommand = connection.CreateCommand();
                        updateMasTableCommand.Transaction = transaction;
                        // The doubled braces survive string.Format as a literal "{0}" for
                        // FixCommand, while the single {0} receives the key list. With keys 12 and
                        // 15 the text becomes "UPDATE {0}TBLEFATMAS SET DURUM=1 WHERE EFATINCKEYNO
                        // IN (12,15)".
                        updateMasTableCommand.CommandText = string.Format("UPDATE {{0}}TBLEFATMAS SET DURUM=1 WHERE EFATINCKEYNO IN ({0})", efaturaNos);
                        FixCommand(updateMasTableCommand);
                        updateMasTableCommand.ExecuteNonQuery();

                        var updateEIrsMasTableCommand = connection.CreateCommand();
                        updateEIrsMasTableCommand.Transaction = transaction;
                        // The same reset is applied to the TBLEIRSMAS rows that point at these
                        // invoices, so both kinds of master record return to DURUM 1.
                        updateEIrsMasTableCommand.CommandText = string.Format("UPDATE {{0}}TBLEIRSMAS SET DURUM=1 WHERE EFATINCKEYNO IN ({0})", efaturaNos);
                        FixCommand(updateEIrsMasTableCommand);
                        updateEIrsMasTableCommand.ExecuteNonQuery();

                        var deleteResponsesCommand = connection.CreateCommand();
                        deleteResponsesCommand.Transaction = transaction;
                        // Deletes the responses stored under this envelope id, whether they carry
                        // it as their own ZARFID or as REFZARFID. Both parameters hold the same
                        // value.
                        deleteResponsesCommand.CommandText = "DELETE FROM {0}TBLEFATYANIT WHERE ZARFID=@ZARFID OR REFZARFID=@REFZARFID";

                        var zarfIdParam = deleteResponsesCommand.CreateParameter();
                        zarfIdParam.ParameterName = "ZARFID";
                        zarfIdParam.DbType = System.Data.DbType.String;
                        // A null ZARFID on the first invoice is bound as DBNull, because a plain
                        // null parameter value is not accepted by ADO.NET providers.
                        zarfIdParam.Value = (object)zarfId ?? DBNull.Value;
                        deleteResponsesCommand.Parameters.Add(zarfIdParam);

                        var refZarfIdParam = deleteResponsesCommand.CreateParameter();
                        refZarfIdParam.ParameterName = "REFZARFID";
                        refZarfIdParam.DbType = System.Data.DbType.String;
                        refZarfIdParam.Value = (object)zarfId ?? DBNull.Value;
                        deleteResponsesCommand.Parameters.Add(refZarfIdParam);

                        FixCommand(deleteResponsesCommand);
                        deleteResponsesCommand.ExecuteNonQuery();

                        // The envelope row is deleted last, after the rows that refer to it have
                        // been updated or removed.
                        var deleteZarfCommand = connection.CreateCommand();
                        deleteZarfCommand.Transaction = transaction;
                        deleteZarfCommand.CommandText = string.Format("DELETE FROM {{0}}TBLEFATZARF WHERE INCKEYNO={0}", zarfInckeyNo);
                        FixCommand(deleteZarfCommand);
                        deleteZarfCommand.ExecuteNonQuery();

                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        // Any failed step rolls back every earlier update and delete. The error is
                        // logged with the envelope id and rethrown, so the caller sees the
                        // original exception.
                        transaction.Rollback();
                        EFaturaRepository.InsertLog(string.Format("Error on ResendEnvelope:{0}-{1}", zarfId, ex));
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
        /// Zips the envelope XML into a temporary file and throws if the compressed size is
        /// 5,242,880 bytes (5 × 1024 × 1024) or more. It is private and reached only through Save.
        /// </summary>
        [ComVisible(false)]
        private void CheckZarfSize(TBLEFATZARF zarf) {
            var tempFileName = string.Empty;
            try {
                // A GUID makes the name unique, e.g. "efatura_<guid>.zip". The name is passed to
                // EDocFileHelper before the file exists.
                tempFileName = Path.Combine(Path.GetTempPath(), string.Format("efatura_{0}.zip", Guid.NewGuid()));
                EDocFileHelper.Instance.AddTempFile(tempFileName);
                if (File.Exists(tempFileName)) {
                    File.Delete(tempFileName);
                }
                // Opening with CreateNew and closing at once leaves an empty file that claims the
                // name. CreateNew throws if the file already exists, which sends control to the
                // fallback.
                using (var fs = new FileStream(tempFileName, FileMode.CreateNew)) {

                }
            }
            catch (Exception) {
                // If any step above fails, Path.GetTempFileName supplies a different,
                // already-created empty file. That name ends in ".tmp" and is not passed to
                // EDocFileHelper.
                tempFileName = Path.GetTempFileName();
            }

            try {
                // The size is measured on the XML text from ConvertXmlBytesToXmlVeri encoded as
                // UTF-8, not on the raw XMLBYTES.
                var data = Encoding.UTF8.GetBytes(zarf.ConvertXmlBytesToXmlVeri());

                using (var inputStream = new MemoryStream(data))
                using (var outputStream = new FileStream(tempFileName, FileMode.Create))
                using (var zipFile = new ZipFile()) {
                    // The entry takes the temp file's name with ".zip" replaced by ".xml", e.g.
                    // "efatura_<guid>.xml". With the ".tmp" fallback no ".zip" is present, so the
                    // entry keeps the ".tmp" name.
                    zipFile.AddEntry(new FileInfo(tempFileName).Name.Replace(".zip", ".xml"), inputStream);
                    // The archive is written into the FileStream that was opened with
                    // FileMode.Create on the temp file, replacing the empty placeholder.
                    zipFile.Save(outputStream);
                }
            }
            catch {
                //ignore
            }

            // If zipping failed above, that error was ignored. The file is then still the empty
            // placeholder and measures 0 bytes, so the check passes.
            var fileInfo = new FileInfo(tempFileName);
            var zarfSize = fileInfo.Length;
            // The limit is inclusive. A 5,000,000-byte archive passes, while one of exactly
            // 5,242,880 bytes throws. The message gives the size in bytes and asks the user to put
            // fewer invoices in the envelope.
            if (zarfSize >= 5242880L) {
                // The throw happens before the deletion below, so on this path the temporary file
                // is left on disk.
                throw new Exception(string.Format("Zarf boyutu({0}bytes) 5MB sınırını geçtiğinden oluşturulamadı. Zarf içerisindeki fatura sayısını azaltarak tekrar deneyiniz", zarfSize));
            }

            try {
                // A failed delete is ignored, so cleanup never blocks a save that passed the size
                // check.
                File.Delete(tempFileName);
            }
            catch (Exception) {

            }
        }

        /// <summary>
        /// Looks up an envelope by the id refZarfId, passed as the UUID parameter, together with
        /// tip. It returns only KAYITTARIHI, GUNCELLEMETARIHI and INCKEYNO.
        /// </summary>
        [ComVisible(false)]
        public TBLEFATZARF GetEnvelopeFromApplicationResponse(string refZarfId, int branchCode, int tip) {
            System.Data.Common.DbConnection connection = null;

            var result = new TBLEFATZARF();
            try {
                connection = CreateConnection(); {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = SqlStrings.GetEnvelopeInsertDateByUuid;

                    var uuidParam = command.CreateParameter();
                    uuidParam.ParameterName = "UUID";
                    uuidParam.DbType = System.Data.DbType.String;
                    uuidParam.Value = refZarfId;
                    command.Parameters.Add(uuidParam);
                    
                    var tipParam = command.CreateParameter();
                    tipParam.ParameterName = "TIP";
                    tipParam.DbType = System.Data.DbType.Int16;
                    // The int tip is sent as Int16, so it must fit in a short.
                    tipParam.Value = tip;
                    command.Parameters.Add(tipParam);
                    
                    FixCommand(command);

                    var reader = command.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                    while (reader.Read()) {
                        // Null dates become DateTime.MinValue here. GetEnvelopeInvoices instead
                        // leaves GUNCELLEMETARIHI null there.
                        result.KAYITTARIHI = reader["KAYITTARIHI"] == DBNull.Value ? DateTime.MinValue : (DateTime)reader["KAYITTARIHI"];
                        result.GUNCELLEMETARIHI = reader["GUNCELLEMETARIHI"] == DBNull.Value ? DateTime.MinValue : (DateTime)reader["GUNCELLEMETARIHI"];
                        // The direct (int) cast only succeeds if the provider returns a 32-bit
                        // integer. Any other numeric type throws, and the exception is logged and
                        // swallowed like other errors.
                        result.INCKEYNO = reader["INCKEYNO"] == DBNull.Value ? 0 : (int)reader["INCKEYNO"];
                    }
                    reader.Close();
                }
                // With no matching row, the default-constructed object is returned and callers
                // cannot tell "not found" apart from a failed query.
                return result;
            }
            catch (Exception ex) {
                if (connection != null && connection.State == System.Data.ConnectionState.Open) {
                    EFaturaRepository.InsertLog(string.Format("Error on GetEnvelopeFromApplicationResponse:{0}", ex));
                }
            }
            finally {
                if (connection != null && connection.State == System.Data.ConnectionState.Open) {
                    connection.Close();
                }
            }

            return result;
        }
    }
}
