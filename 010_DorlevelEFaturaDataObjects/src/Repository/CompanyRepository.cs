/*
 * Reads and writes company-related rows through ADO.NET. Each public method opens its own
 * connection from CreateConnection, builds one command from a SqlStrings text, and passes it
 * through FixCommand. It then either maps reader rows column by column into entity objects or runs
 * a non-query. No connection or command is shared between calls, so the methods can be called in
 * any order. Readers are opened with CommandBehavior.CloseConnection, so closing the reader also
 * closes the connection, and each finally block closes it only if it is still open. Failures end
 * differently per method: one returns an empty list, three log and swallow, and the rest let
 * exceptions reach the caller.
 */
using Dorlevel.EFatura.DataObjects.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;
using static Dorlevel.EFatura.DataObjects.Repository.BaseRepository;

namespace Dorlevel.EFatura.DataObjects.Repository
{
    /// <summary>
    /// The class is exposed to COM clients as a whole. Members marked ComVisible(false) below are
    /// hidden from COM and can only be called from .NET code.
    /// </summary>
    [ComVisible(true)]
    public class CompanyRepository : BaseRepository
    {
        /// <summary>
        /// Returns one TBLISLETMELER per row of the company-specific table named by the
        /// SqlStrings.GetTblIsletmeler format text. Every failure, including a rejected company
        /// name, ends as an empty list rather than null or an exception, so callers cannot tell "no
        /// rows" from "error".
        /// </summary>
        public List<TBLISLETMELER> GetIsletmeler(string company)
        {
            var list = new List<TBLISLETMELER>();

            using (var connection = CreateConnection())
            {
                connection.Open();
                var command = connection.CreateCommand();

                try
                {
                    // The check runs after the connection is already open. On rejection the empty
                    // list is returned and the finally block still closes the connection.
                    if (!IsSafeCompanyName(company))
                        return new List<TBLISLETMELER>();

                    // The company name is spliced into the SQL text, not bound as a parameter,
                    // which is why IsSafeCompanyName must pass first. For SqlClient, "ACME"
                    // becomes "ACME.." (a database-qualified name with the schema left to the
                    // default); other providers get "ACME.".
                    command.CommandText = string.Format(SqlStrings.GetTblIsletmeler, GetProviderType() == ProviderType.SystemDataSqlClient ? company + ".." : company + ".");

                    FixCommand(command);

                    // With CloseConnection, the reader's Close also closes the connection, so the
                    // finally check usually finds it already closed.
                    var dataReader = command.ExecuteReader(CommandBehavior.CloseConnection);
                    while (dataReader.Read())
                    {
                        var tblisletmeler = new TBLISLETMELER();
                        // Only this text column passes through ConvertToTurkish. A NULL ADI
                        // becomes an empty string.
                        tblisletmeler.ADI = dataReader["ADI"] == DBNull.Value ? string.Empty : dataReader["ADI"].ToString().ConvertToTurkish();
                        // ISLETME_KODU has no DBNull check. A NULL value or a number outside the
                        // Int16 range (above 32767) throws. The catch below then discards any rows
                        // already read.
                        tblisletmeler.ISLETME_KODU = Convert.ToInt16(dataReader["ISLETME_KODU"]);
                        list.Add(tblisletmeler);
                    }

                    dataReader.Close();

                    return list;
                }
                catch (Exception)
                {

                    // Any exception, whether from opening the reader, reading, or converting, is
                    // swallowed here with no logging.
                    return new List<TBLISLETMELER>();
                }
                finally
                {
                    if (connection.State == ConnectionState.Open)
                        connection.Close();
                }
            }
        }

        /// <summary>
        /// Accepts only non-empty names made entirely of letters, digits, '_', '$' or '#'.
        /// char.IsLetterOrDigit also accepts non-ASCII letters such as Turkish ones. A null or
        /// empty name returns false.
        /// </summary>
        private static bool IsSafeCompanyName(string company)
        {
            if (string.IsNullOrEmpty(company))
                return false;

            foreach (var ch in company)
            {
                // For example, "ACME_2" passes every character. "ACME.DBO" fails at '.' and "A B"
                // fails at the space, so GetIsletmeler returns an empty list for both.
                if (!char.IsLetterOrDigit(ch) && ch != '_' && ch != '$' && ch != '#')
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns one SIRKETLER30 per row of SqlStrings.GetSirketler30 and takes no input. Unlike
        /// GetIsletmeler, it has no catch, so connection or conversion errors propagate to the
        /// caller after the finally block closes the connection.
        /// </summary>
        public List<SIRKETLER30> GetSirketler30()
        {
            var list = new List<SIRKETLER30>();

            using (var connection = CreateConnection())
            {
                connection.Open();
                var command = connection.CreateCommand();

                try
                {
                    command.CommandText = SqlStrings.GetSirketler30;

                    FixCommand(command, true);

                    var dataReader = command.ExecuteReader(CommandBehavior.CloseConnection);
                    while (dataReader.Read())
                    {
                        var sirket30 = new SIRKETLER30();
                        sirket30.SIRKET = dataReader["SIRKET"] == DBNull.Value ? string.Empty : dataReader["SIRKET"].ToString().ConvertToTurkish();
                        // SIRKETYILI stays null for a database NULL rather than becoming 0. A
                        // non-null value outside the Int16 range throws.
                        sirket30.SIRKETYILI = dataReader["SIRKETYILI"] == DBNull.Value ? default(short?) : Convert.ToInt16(dataReader["SIRKETYILI"]);
                        list.Add(sirket30);
                    }

                    dataReader.Close();

                    return list;
                }
                finally
                {
                    if (connection.State == ConnectionState.Open)
                        connection.Close();
                }
            }
        }

        /// <summary>
        /// Returns null for a null or empty identifier, so callers must check for null as well as
        /// an empty list. Otherwise it returns every row SqlStrings.GetEfatCari yields for that
        /// identifier, with all nine columns mapped. Exceptions are not caught here.
        /// </summary>
        public List<TBLEFATCARI> GetTblEfatCari(string identifier)
        {
            if (string.IsNullOrEmpty(identifier))
                return null;

            var list = new List<TBLEFATCARI>();

            using (var connection = CreateConnection())
            {
                connection.Open();
                var command = connection.CreateCommand();

                try
                {
                    command.CommandText = SqlStrings.GetEfatCari;

                    var parameter = command.CreateParameter();
                    // The parameter is bound by the name "IDENTIFIER", so the name must match the
                    // placeholder in the SQL text after FixCommand has processed the command.
                    parameter.ParameterName = "IDENTIFIER";
                    parameter.DbType = DbType.String;
                    parameter.Value = identifier;
                    command.Parameters.Add(parameter);

                    FixCommand(command, true);

                    var dataReader = command.ExecuteReader(CommandBehavior.CloseConnection);
                    while (dataReader.Read())
                    {
                        var efatCari = new TBLEFATCARI();
                        efatCari.IDENTIFIER = dataReader["IDENTIFIER"] == DBNull.Value ? string.Empty : dataReader["IDENTIFIER"].ToString();
                        efatCari.ALIAS = dataReader["ALIAS"] == DBNull.Value ? string.Empty : dataReader["ALIAS"].ToString();
                        efatCari.TITLE = dataReader["TITLE"] == DBNull.Value ? string.Empty : dataReader["TITLE"].ToString().ConvertToTurkish();
                        efatCari.EFATTYPE = dataReader["EFATTYPE"] == DBNull.Value ? string.Empty : dataReader["EFATTYPE"].ToString();
                        // TARIH is cast directly, so the column must come back as a DateTime. Any
                        // other non-null type throws InvalidCastException.
                        efatCari.TARIH = dataReader["TARIH"] == DBNull.Value ? default(DateTime?) : (DateTime)dataReader["TARIH"];
                        // PROFILEID must fit in a byte (0 to 255). A larger value throws
                        // OverflowException, and nothing in this method catches it.
                        efatCari.PROFILEID = dataReader["PROFILEID"] == DBNull.Value ? default(byte?) : Convert.ToByte(dataReader["PROFILEID"]);
                        efatCari.UPDATE_KODU = dataReader["UPDATE_KODU"] == DBNull.Value ? string.Empty : dataReader["UPDATE_KODU"].ToString();
                        efatCari.AKTIF = dataReader["AKTIF"] == DBNull.Value ? string.Empty : dataReader["AKTIF"].ToString();
                        efatCari.C_YEDEK1 = dataReader["C_YEDEK1"] == DBNull.Value ? string.Empty : dataReader["C_YEDEK1"].ToString();
                        list.Add(efatCari);
                    }

                    dataReader.Close();

                    return list;
                }
                finally
                {
                    if (connection.State == ConnectionState.Open)
                        connection.Close();
                }
            }
        }

        /// <summary>
        /// Mirrors GetTblEfatCari(string), mapping the same nine columns into TBLEIRSCARI from
        /// SqlStrings.GetEIrsCari. It is hidden from COM, returns null on a null or empty
        /// identifier, and does not catch exceptions.
        /// </summary>
        [ComVisible(false)]
        public List<TBLEIRSCARI> GetTblEIrsCari(string identifier)
        {
            if (string.IsNullOrEmpty(identifier))
                return null;

            var list = new List<TBLEIRSCARI>();

            using (var connection = CreateConnection())
            {
                connection.Open();
                var command = connection.CreateCommand();

                try
                {
                    command.CommandText = SqlStrings.GetEIrsCari;

                    var parameter = command.CreateParameter();
                    parameter.ParameterName = "IDENTIFIER";
                    parameter.DbType = DbType.String;
                    parameter.Value = identifier;
                    command.Parameters.Add(parameter);

                    FixCommand(command, true);

                    var dataReader = command.ExecuteReader(CommandBehavior.CloseConnection);
                    while (dataReader.Read())
                    {
                        var eirsCari = new TBLEIRSCARI();
                        eirsCari.IDENTIFIER = dataReader["IDENTIFIER"] == DBNull.Value ? string.Empty : dataReader["IDENTIFIER"].ToString();
                        eirsCari.ALIAS = dataReader["ALIAS"] == DBNull.Value ? string.Empty : dataReader["ALIAS"].ToString();
                        eirsCari.TITLE = dataReader["TITLE"] == DBNull.Value ? string.Empty : dataReader["TITLE"].ToString().ConvertToTurkish();
                        eirsCari.EFATTYPE = dataReader["EFATTYPE"] == DBNull.Value ? string.Empty : dataReader["EFATTYPE"].ToString();
                        eirsCari.TARIH = dataReader["TARIH"] == DBNull.Value ? default(DateTime?) : (DateTime)dataReader["TARIH"];
                        eirsCari.PROFILEID = dataReader["PROFILEID"] == DBNull.Value ? default(byte?) : Convert.ToByte(dataReader["PROFILEID"]);
                        eirsCari.UPDATE_KODU = dataReader["UPDATE_KODU"] == DBNull.Value ? string.Empty : dataReader["UPDATE_KODU"].ToString();
                        eirsCari.AKTIF = dataReader["AKTIF"] == DBNull.Value ? string.Empty : dataReader["AKTIF"].ToString();
                        eirsCari.C_YEDEK1 = dataReader["C_YEDEK1"] == DBNull.Value ? string.Empty : dataReader["C_YEDEK1"].ToString();
                        list.Add(eirsCari);
                    }

                    dataReader.Close();

                    return list;
                }
                finally
                {
                    if (connection.State == ConnectionState.Open)
                        connection.Close();
                }
            }
        }

        /// <summary>
        /// Get TBLEFATCARI by alias name which is register name
        /// </summary>
        /// <param name="alias">Alias Name</param>
        /// <returns>TBLEFATCARI</returns>
        public List<TBLEFATCARI> GetTblEfatCariByAlias(string alias)
        {
            // A null or empty alias returns null before any connection is opened.
            if (string.IsNullOrEmpty(alias))
                return null;

            var list = new List<TBLEFATCARI>();

            using (var connection = CreateConnection())
            {
                connection.Open();
                var command = connection.CreateCommand();

                try
                {
                    command.CommandText = SqlStrings.GetEfatCariByAlias;

                    var parameter = command.CreateParameter();
                    parameter.ParameterName = "ALIAS";
                    parameter.DbType = DbType.String;
                    parameter.Value = alias;
                    command.Parameters.Add(parameter);

                    FixCommand(command, true);

                    var dataReader = command.ExecuteReader(CommandBehavior.CloseConnection);
                    while (dataReader.Read())
                    {
                        var efatCari = new TBLEFATCARI();
                        efatCari.IDENTIFIER = dataReader["IDENTIFIER"] == DBNull.Value ? string.Empty : dataReader["IDENTIFIER"].ToString();
                        efatCari.ALIAS = dataReader["ALIAS"] == DBNull.Value ? string.Empty : dataReader["ALIAS"].ToString();
                        efatCari.TITLE = dataReader["TITLE"] == DBNull.Value ? string.Empty : dataReader["TITLE"].ToString().ConvertToTurkish();
                        efatCari.EFATTYPE = dataReader["EFATTYPE"] == DBNull.Value ? string.Empty : dataReader["EFATTYPE"].ToString();
                        efatCari.TARIH = dataReader["TARIH"] == DBNull.Value ? default(DateTime?) : (DateTime)dataReader["TARIH"];
                        efatCari.PROFILEID = dataReader["PROFILEID"] == DBNull.Value ? default(byte?) : Convert.ToByte(dataReader["PROFILEID"]);
                        // AKTIF and C_YEDEK1 are not read in this method, so those properties keep
                        // whatever value a new TBLEFATCARI starts with.
                        efatCari.UPDATE_KODU = dataReader["UPDATE_KODU"] == DBNull.Value ? string.Empty : dataReader["UPDATE_KODU"].ToString();
                        list.Add(efatCari);
                    }

                    dataReader.Close();

                    return list;
                }
                finally
                {
                    if (connection.State == ConnectionState.Open)
                        connection.Close();
                }
            }
        }

        /// <summary>
        /// This overload filters by both alias and identifier through
        /// SqlStrings.GetEfatCariByAliasAndIdentifier and maps the same seven columns as
        /// GetTblEfatCariByAlias.
        /// </summary>
        public List<TBLEFATCARI> GetTblEfatCari(string alias, string identifier)
        {
            // Only the alias is checked. A null or empty identifier still reaches the query as the
            // IDENTIFIER parameter value.
            if (string.IsNullOrEmpty(alias))
                return null;

            var list = new List<TBLEFATCARI>();

            using (var connection = CreateConnection())
            {
                connection.Open();
                var command = connection.CreateCommand();

                try
                {
                    command.CommandText = SqlStrings.GetEfatCariByAliasAndIdentifier;

                    // Two named parameters are added, ALIAS then IDENTIFIER. Each is matched by
                    // its name, so both names must appear in the SQL text.
                    var parameterAlias = command.CreateParameter();
                    parameterAlias.ParameterName = "ALIAS";
                    parameterAlias.DbType = DbType.String;
                    parameterAlias.Value = alias;
                    command.Parameters.Add(parameterAlias);

                    var parameter = command.CreateParameter();
                    parameter.ParameterName = "IDENTIFIER";
                    parameter.DbType = DbType.String;
                    parameter.Value = identifier;
                    command.Parameters.Add(parameter);

                    FixCommand(command, true);

                    var dataReader = command.ExecuteReader(CommandBehavior.CloseConnection);
                    while (dataReader.Read())
                    {
                        var efatCari = new TBLEFATCARI();
                        efatCari.IDENTIFIER = dataReader["IDENTIFIER"] == DBNull.Value ? string.Empty : dataReader["IDENTIFIER"].ToString();
                        efatCari.ALIAS = dataReader["ALIAS"] == DBNull.Value ? string.Empty : dataReader["ALIAS"].ToString();
                        efatCari.TITLE = dataReader["TITLE"] == DBNull.Value ? string.Empty : dataReader["TITLE"].ToString().ConvertToTurkish();
                        efatCari.EFATTYPE = dataReader["EFATTYPE"] == DBNull.Value ? string.Empty : dataReader["EFATTYPE"].ToString();
                        efatCari.TARIH = dataReader["TARIH"] == DBNull.Value ? default(DateTime?) : (DateTime)dataReader["TARIH"];
                        efatCari.PROFILEID = dataReader["PROFILEID"] == DBNull.Value ? default(byte?) : Convert.ToByte(dataReader["PROFILEID"]);
                        efatCari.UPDATE_KODU = dataReader["UPDATE_KODU"] == DBNull.Value ? string.Empty : dataReader["UPDATE_KODU"].ToString();
                        list.Add(efatCari);
                    }

                    dataReader.Close();

                    return list;
                }
                finally
                {
                    if (connection.State == ConnectionState.Open)
                        connection.Close();
                }
            }
        }

        /// <summary>
        /// TBLEVRAK'tan BILGI ve DOSYAADI alanlarını getirir.
        /// </summary>
        /// <param name="kayitNo">Kayıt numarası</param>
        [ComVisible(false)]
        public TBLEVRAK GetDocument(int kayitNo)
        {
            // The connection is declared outside the try block so that the catch and finally
            // blocks can inspect its state even when creation or opening fails.
            DbConnection connection = null;

            // The TBLEVRAK is created before the try block, so every path, including the error
            // path, returns a non-null object. When no row is found, its fields keep their initial
            // values.
            var teevrak = new TBLEVRAK();
            try
            {
                connection = CreateConnection();
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = SqlStrings.GetDocument;

                    var param = command.CreateParameter();
                    param.ParameterName = "KAYITNO";
                    param.DbType = DbType.Int32;
                    param.Value = kayitNo;
                    command.Parameters.Add(param);

                    FixCommand(command);

                    var reader = command.ExecuteReader(CommandBehavior.CloseConnection);
                    // Each row overwrites the same object, so if the query yields several rows,
                    // only the last row's BILGI and DOSYAADI are kept.
                    while (reader.Read())
                    {
                        // BILGI is taken as raw bytes and stays null for a database NULL. DOSYAADI
                        // becomes an empty string for NULL and otherwise passes through
                        // ConvertToTurkish.
                        teevrak.BILGI = reader["BILGI"] == DBNull.Value ? default(byte[]) : (byte[])reader["BILGI"];
                        teevrak.DOSYAADI = reader["DOSYAADI"] == DBNull.Value ? string.Empty : reader["DOSYAADI"].ToString().ConvertToTurkish();
                    }
                    reader.Close();
                }

                return teevrak;
            }
            catch (Exception ex)
            {
                // The error is logged only while the connection is still open. A failure in
                // CreateConnection or Open, or one after the reader has closed the connection, is
                // swallowed without a log entry.
                if (connection != null && connection.State == ConnectionState.Open)
                    EFaturaRepository.InsertLog(string.Format("Error on GetEnvelopeXml:{0}", ex));
            }
            finally
            {
                if (connection != null && connection.State == ConnectionState.Open)
                    connection.Close();
            }

            // This line is reached only after an exception. The object is returned with whatever
            // fields were filled before the failure.
            return teevrak;
        }

        /// <summary>
        /// Inserts one TBLEFATCARI using SqlStrings.InsertSQLEFatCari and returns the entity's
        /// IDENTIFIER. Any database error propagates to the caller; the connection is still closed
        /// by the finally block and the using statement.
        /// </summary>
        [ComVisible(false)]
        public string Save(TBLEFATCARI efatcari)
        {

            using (var connection = CreateConnection())
            {
                connection.Open();
                try
                {
                    var command = connection.CreateCommand();
                    command.CommandText = SqlStrings.InsertSQLEFatCari;
                    // The entity fills the command's parameters itself, so the parameter names are
                    // defined by TBLEFATCARI.CreateParameters, not here, and must match the insert
                    // text.
                    efatcari.CreateParameters(command);

                    FixCommand(command, true);
                    // The affected-row count is ignored. A successful call does not prove that any
                    // row was written.
                    command.ExecuteNonQuery();

                    // The returned value is read from the passed-in object, not from the database.
                    return efatcari.IDENTIFIER;
                }
                finally
                {
                    if (connection.State == ConnectionState.Open)
                        connection.Close();
                }
            }
        }

        /// <summary>
        /// Same flow as the TBLEFATCARI overload, but uses SqlStrings.InsertSQLEIrsCari and
        /// TBLEIRSCARI.CreateParameters.
        /// </summary>
        [ComVisible(false)]
        public string Save(TBLEIRSCARI eirscari)
        {

            using (var connection = CreateConnection())
            {
                connection.Open();
                try
                {
                    var command = connection.CreateCommand();
                    command.CommandText = SqlStrings.InsertSQLEIrsCari;
                    eirscari.CreateParameters(command);

                    FixCommand(command, true);
                    command.ExecuteNonQuery();

                    return eirscari.IDENTIFIER;
                }
                finally
                {
                    if (connection.State == ConnectionState.Open)
                        connection.Close();
                }
            }
        }

        /// <summary>
        /// Sets the AKTIF value for the e-invoice party matched by identifier and alias, using
        /// SqlStrings.UpdateEfatCariAktif. The method returns nothing and swallows every exception,
        /// so callers receive no signal that the update failed or matched no rows.
        /// </summary>
        [ComVisible(false)]
        public void UpdateEFatCariAktif(string identifier, string alias, string aktif)
        {
            DbConnection connection = null;

            try
            {
                connection = CreateConnection();
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = SqlStrings.UpdateEfatCariAktif;

                    // Three named string parameters are bound, IDENTIFIER, ALIAS and AKTIF. Their
                    // names must match the placeholders in the update text.
                    var IDENTIFIERparams = command.CreateParameter();
                    IDENTIFIERparams.ParameterName = "IDENTIFIER";
                    IDENTIFIERparams.DbType = DbType.String;
                    IDENTIFIERparams.Value = identifier;
                    command.Parameters.Add(IDENTIFIERparams);

                    var ALIASparams = command.CreateParameter();
                    ALIASparams.ParameterName = "ALIAS";
                    ALIASparams.DbType = DbType.String;
                    ALIASparams.Value = alias;
                    command.Parameters.Add(ALIASparams);

                    var AKTIFparams = command.CreateParameter();
                    AKTIFparams.ParameterName = "AKTIF";
                    AKTIFparams.DbType = DbType.String;
                    AKTIFparams.Value = aktif;
                    command.Parameters.Add(AKTIFparams);

                    FixCommand(command, true);
                    // No reader is involved, so the connection stays open after this call and is
                    // closed in the finally block below.
                    command.ExecuteNonQuery();
                }

            }
            catch (Exception ex)
            {
                // As in GetDocument, the failure is logged only while the connection is still
                // open. Errors from CreateConnection or Open disappear silently.
                if (connection != null && connection.State == ConnectionState.Open)
                    EFaturaRepository.InsertLog(string.Format("Error on UpdateEFatCariAktif:{0}", ex));
            }
            finally
            {
                if (connection != null && connection.State == ConnectionState.Open)
                    connection.Close();
            }
        }

        /// <summary>
        /// Same as UpdateEFatCariAktif, but runs SqlStrings.UpdateEirsCariAktif against the
        /// e-dispatch party data, with identical parameter names and identical error swallowing.
        /// </summary>
        [ComVisible(false)]
        public void UpdateEIrsCariAktif(string identifier, string alias, string aktif)
        {
            DbConnection connection = null;

            try
            {
                connection = CreateConnection();
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = SqlStrings.UpdateEirsCariAktif;

                    var IDENTIFIERparams = command.CreateParameter();
                    IDENTIFIERparams.ParameterName = "IDENTIFIER";
                    IDENTIFIERparams.DbType = DbType.String;
                    IDENTIFIERparams.Value = identifier;
                    command.Parameters.Add(IDENTIFIERparams);

                    var ALIASparams = command.CreateParameter();
                    ALIASparams.ParameterName = "ALIAS";
                    ALIASparams.DbType = DbType.String;
                    ALIASparams.Value = alias;
                    command.Parameters.Add(ALIASparams);

                    var AKTIFparams = command.CreateParameter();
                    AKTIFparams.ParameterName = "AKTIF";
                    AKTIFparams.DbType = DbType.String;
                    AKTIFparams.Value = aktif;
                    command.Parameters.Add(AKTIFparams);

                    FixCommand(command, true);
                    command.ExecuteNonQuery();
                }

            }
            catch (Exception ex)
            {
                // The log text names this method, so logged failures can be told apart from those
                // of UpdateEFatCariAktif.
                if (connection != null && connection.State == ConnectionState.Open)
                    EFaturaRepository.InsertLog(string.Format("Error on UpdateEIrsCariAktif:{0}", ex));
            }
            finally
            {
                if (connection != null && connection.State == ConnectionState.Open)
                    connection.Close();
            }
        }
    }
}
