/*
 * Reads and writes e-archive invoice records through the base repository's connections, and checks
 * their UBL XML before saving. Save is the entry point for new records: for one combination of
 * document-type flags it first calls ValidateBeforeSave. That method either hands the XML to an
 * external console process or runs an embedded schematron XSLT, and optionally checks the
 * AdditionalDocumentReference rules. Each data method opens its own connection, binds named
 * parameters, passes the command through FixCommand before running it, and closes the connection
 * in a finally block. UpdateGIBFatirsNo keeps one invoice number in step across three tables with
 * three statements on one connection.
 */
using Dorlevel.EFatura.DataObjects.Database;
using Dorlevel.EFatura.DataObjects.Utility;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace Dorlevel.EFatura.DataObjects.Repository
{
    /// <summary>
    /// Exposed to COM, so its public members can be called from COM clients; members marked
    /// ComVisible(false) are kept out of that surface. Every method opens a fresh connection from
    /// CreateConnection and shares no state between calls.
    /// </summary>
    [ComVisible(true)]
    public class EArsivRepository : BaseRepository
    {
        /// <summary>
        /// Inserts the record and returns the key the database produced; the same value is also
        /// written back to earsiv.INCKEYNO.
        /// </summary>
        public int Save(TBLEARSIV earsiv)
        {
            // Validation runs only when all three flags match: FTIRSIP "1", EARSIVTIP 0 and TIP 0.
            // A null EARSIVTIP fails the comparison with 0, so such a record is saved without
            // validation. Validation errors are thrown before any connection is opened, so nothing
            // is written.
            if (earsiv.FTIRSIP == "1" && earsiv.EARSIVTIP == 0 && earsiv.TIP == 0)
            {
                ValidateBeforeSave(earsiv);
            }

            using (DbConnection connection = CreateConnection())
            {
                connection.Open();
                try
                {
                    var command = connection.CreateCommand();
                    command.CommandText = SqlStrings.InsertEArsiv;
                    // CreateParameters binds the record's fields and returns the INCKEYNO
                    // parameter, whose Value holds the generated key once the insert has run.
                    var inckeyNo = earsiv.CreateParameters(command, "INCKEYNO");
                    FixCommand(command);
                    command.ExecuteNonQuery();

                    int inckey = 0;
                    // TryParse leaves inckey at 0 when the returned value cannot be read as an
                    // integer. For example, a returned value of 42 gives 42, while an empty or
                    // DBNull value gives 0. Callers therefore see 0 rather than an exception when
                    // no key comes back.
                    int.TryParse(inckeyNo.Value.ToString(), out inckey);
                    earsiv.INCKEYNO = inckey;

                    return earsiv.INCKEYNO;
                }
                catch (Exception)
                {
                    // Rethrows with the original stack trace; the finally block still closes the
                    // connection first.
                    throw;
                }
                finally
                {
                    if (connection.State == ConnectionState.Open)
                        connection.Close();
                }
            }
        }

        /// <summary>
        /// Loads one record by key, or returns null when no row matches. Nullable columns map to
        /// null, except KAYITTARIHI, which falls back to DateTime.MinValue. Text columns pass
        /// through Extensions.ConvertToTurkish, while FATIRS_NO, UUID and GIB_FATIRS_NO are taken
        /// as they are.
        /// </summary>
        public TBLEARSIV GetEArsiv(int inckeyno)
        {
            // These typed nulls let each conditional expression below have a nullable result type,
            // so a DBNull column yields null for int?, float?, long? and DateTime? properties.
            int? optInt = null;
            float? optFloat = null;
            long? optLong = null;
            DateTime? optDateTime = null;
            TBLEARSIV inv = null;

            using (DbConnection connection = CreateConnection())
            {
                try
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = SqlStrings.GetEArsiv;

                    var param = command.CreateParameter();
                    param.ParameterName = "INCKEYNO";
                    param.DbType = DbType.Int32;
                    param.Value = inckeyno;
                    command.Parameters.Add(param);

                    FixCommand(command);
                    // CloseConnection makes closing the reader also close the connection; the
                    // finally block checks State so it does not close the connection a second
                    // time.
                    var reader = command.ExecuteReader(CommandBehavior.CloseConnection);

                    // If the key matched more than one row, each row overwrites inv, so the last
                    // row read is the one returned.
                    while (reader.Read())
                    {
                        inv = new TBLEARSIV
                        {
                            INCKEYNO = Convert.ToInt32(reader["INCKEYNO"]),
                            SUBE_KODU = Convert.ToInt16(reader["SUBE_KODU"]),
                            CARI_KODU = reader["CARI_KODU"] == DBNull.Value ? null : Extensions.ConvertToTurkish(reader["CARI_KODU"].ToString()),
                            TARIH = (DateTime)reader["TARIH"],
                            GUNCELLEMETARIHI = reader["GUNCELLEMETARIHI"] == DBNull.Value ? optDateTime : (DateTime?)reader["GUNCELLEMETARIHI"],
                            FTIRSIP = reader["FTIRSIP"].ToString(),
                            TIP = Convert.ToByte(reader["TIP"]),
                            EARSIVID = reader["EARSIVID"] == System.DBNull.Value ? optLong : Convert.ToInt64(reader["EARSIVID"]),
                            DURUM = Convert.ToByte(reader["DURUM"]),
                            KAYITYAPANKUL = reader["KAYITYAPANKUL"] == DBNull.Value ? null : Extensions.ConvertToTurkish(reader["KAYITYAPANKUL"].ToString()),
                            KAYITTARIHI = reader["KAYITTARIHI"] == DBNull.Value ? System.DateTime.MinValue : (DateTime)reader["KAYITTARIHI"],
                            DUZELTMEYAPANKUL = reader["DUZELTMEYAPANKUL"] == DBNull.Value ? null : Extensions.ConvertToTurkish(reader["DUZELTMEYAPANKUL"].ToString()),
                            DUZELTMETARIHI = reader["DUZELTMETARIHI"] == DBNull.Value ? optDateTime : (DateTime?)reader["DUZELTMETARIHI"],
                            YEDEK1 = reader["YEDEK1"] == DBNull.Value ? null : Extensions.ConvertToTurkish(reader["YEDEK1"].ToString()),
                            YEDEK2 = reader["YEDEK2"] == DBNull.Value ? null : Extensions.ConvertToTurkish(reader["YEDEK2"].ToString()),
                            YEDEK3 = reader["YEDEK3"] == DBNull.Value ? optInt : Convert.ToInt32(reader["YEDEK3"]),
                            YEDEK4 = reader["YEDEK4"] == DBNull.Value ? optInt : Convert.ToInt32(reader["YEDEK4"]),
                            YEDEK5 = reader["YEDEK5"] == DBNull.Value ? optFloat : (float?)Convert.ToSingle(reader["YEDEK5"]),
                            YEDEK6 = reader["YEDEK6"] == DBNull.Value ? optFloat : (float?)Convert.ToSingle(reader["YEDEK6"]),
                            YEDEK7 = reader["YEDEK7"] == DBNull.Value ? optDateTime : (DateTime?)reader["YEDEK7"],
                            YEDEK8 = reader["YEDEK8"] == DBNull.Value ? optDateTime : (DateTime?)reader["YEDEK8"],
                            YEDEK9 = reader["YEDEK9"] == DBNull.Value ? null : Extensions.ConvertToTurkish(reader["YEDEK9"].ToString()),
                            YEDEK10 = reader["YEDEK10"] == DBNull.Value ? null : Extensions.ConvertToTurkish(reader["YEDEK10"].ToString()),
                            FATIRS_NO = reader["FATIRS_NO"] == DBNull.Value ? null : reader["FATIRS_NO"].ToString(),
                            GIB_FATIRS_NO = reader["GIB_FATIRS_NO"].ToString(),
                            RESPONSECODE = reader["RESPONSECODE"] == DBNull.Value ? optInt : Convert.ToInt32(reader["RESPONSECODE"]),
                            RESPONSEDESC = reader["RESPONSEDESC"] == DBNull.Value ? null : Extensions.ConvertToTurkish(reader["RESPONSEDESC"].ToString()),
                            YEDEK11 = reader["YEDEK11"] == DBNull.Value ? null : Extensions.ConvertToTurkish(reader["YEDEK11"].ToString()),
                            XMLBYTES = reader["XMLBYTES"] == DBNull.Value ? null : (byte[])reader["XMLBYTES"],
                            UUID = reader["UUID"] == DBNull.Value ? null : reader["UUID"].ToString(),
                            YEDEK12 = reader["YEDEK12"] == DBNull.Value ? null : Extensions.ConvertToTurkish(reader["YEDEK12"].ToString()),
                            EARSIVTIP = reader["EARSIVTIP"] == DBNull.Value ? optInt : Convert.ToInt32(reader["EARSIVTIP"])
                        };
                    }

                    reader.Close();
                }
                finally
                {
                    if (connection.State == ConnectionState.Open)
                        connection.Close();
                }

                // XMLVERI is filled from the stored bytes only after the connection is released. A
                // record whose XMLBYTES column is null keeps XMLVERI unset.
                if (inv != null && inv.XMLBYTES != null)
                    inv.XMLVERI = inv.ConvertXmlBytesToXmlVeri();

                return inv;
            }
        }

        /// <summary>
        /// Deletes a record by key and logs the result. gibFatirsNo and tip are used only for the
        /// log text; the statement binds INCKEYNO alone.
        /// </summary>
        public void DeleteEArchive(int inckeyno, string gibFatirsNo, byte tip)
        {
            using (DbConnection connection = CreateConnection())
            {
                try
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = SqlStrings.DeleteEArsiv;
                    var param = command.CreateParameter();
                    param.ParameterName = "INCKEYNO";
                    param.DbType = DbType.Int32;
                    param.Value = inckeyno;
                    command.Parameters.Add(param);

                    FixCommand(command);
                    var count = command.ExecuteNonQuery();
                    // The affected-row count decides the outcome: zero rows is not an error, it
                    // only writes a "failed" log line and returns normally.
                    if (count > 0)
                    {
                        string typeStr;
                        // Maps tip to a label for the log: 0 gives "Satış", 1 gives "İptal", and
                        // any other value gives an empty label, which drops the ", Tip:" part from
                        // the message.
                        switch (tip)
                        {
                            case 0:
                                typeStr = "Satış";
                                break;
                            case 1:
                                typeStr = "İptal";
                                break;
                            default:
                                typeStr = string.Empty;
                                break;
                        }

                        // Example: gibFatirsNo "ABC" with tip 1 logs "Deleting e-archive suceeded:
                        // Gib Fatirs No: ABC, Tip: İptal".
                        EFaturaRepository.InsertLog($@"Deleting e-archive suceeded: Gib Fatirs No: {gibFatirsNo}{(!string.IsNullOrEmpty(typeStr) ? ", Tip: " + typeStr : string.Empty)}");
                    }
                    else
                    {
                        EFaturaRepository.InsertLog($@"Deleting e-archive failed: Can't find any document with; Gib Fatirs No: {gibFatirsNo}, InckeyNo: {inckeyno}.");
                    }
                }
                catch (Exception ex)
                {
                    // The full exception goes only to the log. Callers receive a new exception
                    // that names the key but does not carry the original as its inner exception.
                    EFaturaRepository.InsertLog($@"Error when deleting e-archive:{ex}");
                    throw new Exception($"{inckeyno} nolu E-Arşiv kaydını silerken hata oluştu.");
                }
                finally
                {
                    if (connection.State == ConnectionState.Open)
                        connection.Close();
                }
            }
        }

        /// <summary>
        /// Stores the identifier returned for the record against its key.
        /// </summary>
        public void UpdateEArsivId(int inckeyNo, long arsivId)
        {
            using (DbConnection connection = CreateConnection())
            {
                connection.Open();
                var command = connection.CreateCommand();
                try
                {
                    command.CommandText = SqlStrings.UpdateEArsivId;
                    var param1 = command.CreateParameter();
                    param1.ParameterName = "INCKEYNO";
                    param1.DbType = DbType.Int32;
                    param1.Value = inckeyNo;
                    command.Parameters.Add(param1);

                    var param2 = command.CreateParameter();
                    param2.ParameterName = "EARSIVID";
                    // The long id is bound as a Double. Any value above 2^53 is rounded to the
                    // nearest representable double; for example, 9007199254740993 is sent as
                    // 9007199254740992.
                    param2.DbType = DbType.Double;
                    param2.Value = Convert.ToDouble(arsivId);
                    command.Parameters.Add(param2);

                    FixCommand(command);
                    command.ExecuteNonQuery();
                }
                finally
                {
                    if (connection.State == ConnectionState.Open)
                        connection.Close();
                }
            }
        }

        /// <summary>
        /// Stores the response code and its description on the record.
        /// </summary>
        public void UpdateResponseStatus(int inckeyNo, int responseCode, string responseCodeDesc)
        {
            using (DbConnection connection = CreateConnection())
            {
                connection.Open();
                var command = connection.CreateCommand();
                try
                {
                    command.CommandText = SqlStrings.UpdateResponseStatus;
                    var param1 = command.CreateParameter();
                    param1.ParameterName = "INCKEYNO";
                    param1.DbType = DbType.Int32;
                    param1.Value = inckeyNo;
                    command.Parameters.Add(param1);
                    var param2 = command.CreateParameter();
                    param2.ParameterName = "RESPONSECODE";
                    param2.DbType = DbType.Int32;
                    param2.Value = responseCode;
                    command.Parameters.Add(param2);
                    var param3 = command.CreateParameter();
                    param3.ParameterName = "RESPONSEDESC";
                    param3.DbType = DbType.String;
                    // A null description is assigned to Value as it is; the code does not convert
                    // it to DBNull.
                    param3.Value = responseCodeDesc;
                    command.Parameters.Add(param3);
                    FixCommand(command);
                    command.ExecuteNonQuery();
                }
                finally
                {
                    if (connection.State == ConnectionState.Open)
                        connection.Close();
                }
            }
        }

        /// <summary>
        /// Writes the same invoice number into three places in order: the e-archive row, the
        /// matching invoice row, and the accounting entries whose reference key starts with a fixed
        /// prefix. Each statement commits on its own, so if a later one fails, the earlier updates
        /// stay in place.
        /// </summary>
        [ComVisible(false)]
        public void UpdateGIBFatirsNo(int inckeyNo, string gibFatirsNo, string fatirsNo, string ftirsip, ProviderType dataBaseType)
        {
            using (DbConnection connection = CreateConnection())
            {
                connection.Open();
                var command = connection.CreateCommand();
                try
                {
                    #region E-Archive Update
                    command.CommandText = SqlStrings.UpdateEArchiveGIBFatirsNo;
                    var param1 = command.CreateParameter();
                    param1.ParameterName = "INCKEYNO";
                    param1.DbType = DbType.Int32;
                    param1.Value = inckeyNo;
                    command.Parameters.Add(param1);
                    var param2 = command.CreateParameter();
                    param2.ParameterName = "GIB_FATIRS_NO";
                    param2.DbType = DbType.String;
                    param2.Value = gibFatirsNo;
                    command.Parameters.Add(param2);
                    FixCommand(command);
                    command.ExecuteNonQuery(); 
                    #endregion

                    #region Fatuirs Update
                    // Clearing removes the earlier bindings so that param2 (GIB_FATIRS_NO) can be
                    // added again to the next statement; INCKEYNO is not bound from here on.
                    command.Parameters.Clear();
                    command.CommandText = SqlStrings.UpdateFatuirsGIBFatirsNo;
                    command.Parameters.Add(param2);
                    var param3 = command.CreateParameter();
                    param3.ParameterName = "FATIRS_NO";
                    param3.DbType = DbType.String;
                    param3.Value = fatirsNo;
                    command.Parameters.Add(param3);
                    var param4 = command.CreateParameter();
                    param4.ParameterName = "FTIRSIP";
                    param4.DbType = DbType.String;
                    param4.Value = ftirsip;
                    command.Parameters.Add(param4);
                    FixCommand(command);
                    command.ExecuteNonQuery(); 
                    #endregion

                    #region MuhFisEk Update
                    command.Parameters.Clear();
                    // The SQL Server text is used only for ProviderType.SystemDataSqlClient; every
                    // other provider value gets the Oracle text.
                    if (dataBaseType == ProviderType.SystemDataSqlClient)
                    {
                        command.CommandText = SqlStrings.UpdateMuhFisEkGIBFatirsNoMSSql;
                    }
                    else
                    {
                        command.CommandText = SqlStrings.UpdateMuhFisEkGIBFatirsNoOracle;
                    }

                    command.Parameters.Add(param2);
                    var param5 = command.CreateParameter();
                    param5.ParameterName = "ENTEGREFKEY";
                    param5.DbType = DbType.String;
                    // Builds a prefix pattern for a LIKE-style match. For example, fatirsNo "A001"
                    // becomes "011A001%", which matches any key that starts with "011A001".
                    param5.Value = "011" + fatirsNo + "%";
                    command.Parameters.Add(param5);
                    FixCommand(command);
                    command.ExecuteNonQuery(); 
                    #endregion
                }
                finally
                {
                    if (connection.State == ConnectionState.Open)
                        connection.Close();
                }
            }
        }

        /// <summary>
        /// Replaces the stored XML bytes for a record with the given compressed bytes.
        /// </summary>
        [ComVisible(false)]
        public void UpdateSignedXml(int inckeyNo, byte[] zippedBytes)
        {
            DbConnection connection = null;
            try
            {
                // The connection is not in a using block, so the finally block is the only place
                // it gets closed.
                connection = CreateConnection();
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = SqlStrings.UpdateEArchiveSignedXml;
                    var param1 = command.CreateParameter();
                    param1.ParameterName = "INCKEYNO";
                    param1.DbType = DbType.Int32;
                    param1.Value = inckeyNo;
                    command.Parameters.Add(param1);
                    var param2 = command.CreateParameter();
                    param2.ParameterName = "XMLBYTES";
                    param2.DbType = DbType.Binary;
                    param2.Value = zippedBytes;
                    command.Parameters.Add(param2);
                    FixCommand(command);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so the caller never learns of a failure. It is
                // logged only when the connection is still open at that point; otherwise it is
                // dropped without a trace.
                if (connection != null && connection.State == ConnectionState.Open)
                    EFaturaRepository.InsertLog($@"Error on EArchive UpdateSignedXml:{ex}");
            }
            finally
            {
                if (connection != null && connection.State == ConnectionState.Open)
                    connection.Close();
            }
        }

        /// <summary>
        /// Validates XML by running an external console executable as another account. The
        /// executable's file version must equal the calling assembly's. Credentials come from an
        /// encrypted config file. The XML and the named embedded schematron are written to temp
        /// files and passed as arguments. Any non-empty decoded output from the process is thrown
        /// as an exception.
        /// </summary>
        [ComVisible(false)]
        public void ValidateFromConsole(string XMLVeri, Assembly assembly, string schematronFileName)
        {
            var inputFile = "";
            var schematronFile = "";
            var version = FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion;
            var currentAssemblyDirectoryName = Path.GetDirectoryName(new Uri(assembly.CodeBase).LocalPath);
            // With a debugger attached, the executable is looked for in an "EFaturaConsole" folder
            // next to the assembly's parent directory; otherwise it is looked for in "Temelset".
            // If it is not found there, the assembly's own directory is tried next.
            var efaturaConsolePath = Path.Combine(Debugger.IsAttached ? Path.Combine(Directory.GetParent(currentAssemblyDirectoryName).ToString(), "EFaturaConsole") : Path.Combine(Directory.GetParent(currentAssemblyDirectoryName).ToString(), "Temelset"), "EFaturaConsole.exe");
            if (!File.Exists(efaturaConsolePath))
                efaturaConsolePath = Path.Combine(currentAssemblyDirectoryName, "EFaturaConsole.exe");

            if (!File.Exists(efaturaConsolePath))
                throw new Exception("EFaturaConsole.exe bulunamadi");

            var versionEfaturaConsole = FileVersionInfo.GetVersionInfo(efaturaConsolePath).FileVersion;

            // The version strings must match exactly; a missing version on either file leads to an
            // exception rather than a skipped check.
            if (!version.Equals(versionEfaturaConsole))
                throw new Exception("EFaturaConsole.exe ve EFatura.dll versiyonlari uyusmamaktadir. Lutfen setten guncelleyiniz");

            // The 64-bit folder is tried first and the 32-bit folder second; if neither has the
            // config file, the method throws.
            var logoWebClientRegistrationConfigFilePath = Path.Combine(Directory.GetParent(currentAssemblyDirectoryName).ToString(), @"VUI\bin64\Logo.Web.Client.Registration.exe.Config");
            if (!File.Exists(logoWebClientRegistrationConfigFilePath))
            {
                logoWebClientRegistrationConfigFilePath = Path.Combine(Directory.GetParent(currentAssemblyDirectoryName).ToString(), @"VUI\bin32\Logo.Web.Client.Registration.exe.Config");
                if (!File.Exists(logoWebClientRegistrationConfigFilePath))
                    throw new Exception("Logo.Web.Client.Registration.exe.Config bulunamadi.");
            }

            var configDoc = XDocument.Load(logoWebClientRegistrationConfigFilePath);
            // An element counts as the user-name setting only when its first attribute's value is
            // "USER_NAME", so the attribute order in the file matters. The password lookup on the
            // next line follows the same rule.
            var userRef = configDoc.Document.Descendants().Where(t => t.Attributes().Any() && t.FirstAttribute.Value.Equals("USER_NAME"));
            var passRef = configDoc.Document.Descendants().Where(t => t.Attributes().Any() && t.FirstAttribute.Value.Equals("PASSWORD"));

            // A missing element or missing "value" attribute gives an empty string, which is then
            // passed to DecryptClear.
            var user = userRef.Any() && userRef.Attributes("value").Any() ? userRef.Attributes("value").First().Value : "";
            var pass = passRef.Any() && passRef.Attributes("value").Any() ? passRef.Attributes("value").First().Value : "";
            var domainUser = EncryptionHelper.DecryptClear(user);
            var decPass = EncryptionHelper.DecryptClear(pass);
            domainUser = domainUser.Remove(0, domainUser.IndexOf("\\") + 1);

            var passwordSecure = new SecureString();
            // Copies the decrypted password into a SecureString, one character at a time, because
            // ProcessStartInfo.Password takes that type.
            Array.ForEach(decPass.ToArray(), passwordSecure.AppendChar);

            try
            {
                // Registers the temp path with EDocFileHelper, presumably for later cleanup, and
                // deletes any file already at that path. If any of these steps throws, the method
                // falls back to Path.GetTempFileName, which is not registered.
                inputFile = Path.Combine(Path.GetTempPath(), string.Format("efatura_{0}.tmp", Guid.NewGuid()));
                EDocFileHelper.Instance.AddTempFile(inputFile);
                if (File.Exists(inputFile))
                    File.Delete(inputFile);
            }
            catch (Exception)
            {
                inputFile = Path.GetTempFileName();
            }

            try
            {
                // The schematron copy gets its own temp path, handled the same way as the input
                // file above.
                schematronFile = Path.Combine(Path.GetTempPath(), string.Format("efatura_{0}.tmp", Guid.NewGuid()));
                EDocFileHelper.Instance.AddTempFile(schematronFile);
                if (File.Exists(schematronFile))
                    File.Delete(schematronFile);
            }
            catch (Exception)
            {
                schematronFile = Path.GetTempFileName();
            }

            // The XML is written before the resource lookup, so the input temp file exists even
            // when the method returns early below.
            File.WriteAllText(inputFile, XMLVeri);
            var schematrons = assembly.GetManifestResourceNames().Where(t => t.EndsWith(schematronFileName, StringComparison.InvariantCultureIgnoreCase));

            // A missing resource is reported only on the console and the method returns. The XML
            // is then treated as valid, and no exception is thrown.
            if (!schematrons.Any())
            {
                Console.WriteLine(schematronFileName + " dosyası bulunamadı!");
                return;
            }

            // Only the first resource whose name ends with schematronFileName (ignoring case) is
            // copied; OpenOrCreate also accepts the empty file that GetTempFileName creates.
            using (var stream = assembly.GetManifestResourceStream(schematrons.First()))
            {
                using (var outputFile = File.Open(schematronFile, FileMode.OpenOrCreate))
                {
                    stream.Seek(0, SeekOrigin.Begin);
                    stream.CopyTo(outputFile);

                }
            }
            // Both paths are quoted so that temp directories containing spaces stay as single
            // arguments.
            var args = $@"Validate ""{inputFile}"" ""{schematronFile}""";

            // Starting a process under another user requires UseShellExecute false. The domain is
            // the current user's domain, combined with the stripped user name.
            ProcessStartInfo startInfo = new ProcessStartInfo(efaturaConsolePath, args)
            {
                ErrorDialog = false,
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                CreateNoWindow = true,
                UserName = domainUser,
                Password = passwordSecure,
                Domain = Environment.UserDomainName
            };
            using (var providerProgram = Process.Start(startInfo))
            {
                string result;
                using (providerProgram)
                {
                    // Standard error is drained asynchronously so the child cannot block on a full
                    // error pipe while stdout is read to its end.
                    providerProgram.BeginErrorReadLine();
                    result = providerProgram.StandardOutput.ReadToEnd();
                }

                if (!string.IsNullOrEmpty(result))
                {
                    // The process returns its result as Base64-encoded UTF-8. Text that is not
                    // valid Base64 makes FromBase64String throw a FormatException.
                    var decodedString = Encoding.UTF8.GetString(Convert.FromBase64String(result));
                    // hata yoksa boş chars dönüyor; 
                    if (decodedString != string.Empty)
                        throw new Exception(Encoding.UTF8.GetString(Convert.FromBase64String(result)));
                }
            }
        }

        /// <summary>
        /// Throws when the XML fails validation and returns normally when it passes. Inside a
        /// process whose name starts with "EphesusWeb", only the console route runs. Otherwise the
        /// method runs the optional AdditionalDocumentReference check and then the embedded
        /// schematron.
        /// </summary>
        [ComVisible(false)]
        public void ValidateBeforeSave(TBLEARSIV earsiv)
        {
            if (Process.GetCurrentProcess().ProcessName.StartsWith("EphesusWeb", StringComparison.InvariantCultureIgnoreCase))
            {
                ValidateFromConsole(earsiv.XMLVERI, Assembly.GetExecutingAssembly(), "EArchiveSchematron.xml");
                return;
            }

            var paths = new List<string>();
            // The reference check runs only when VALIDATE is exactly 1; null or any other value
            // skips it.
            if (earsiv.VALIDATE != null)
            {
                if (earsiv.VALIDATE.Value == 1)
                    ValidateEInvoice(earsiv.XMLVERI);
            }

            var assembly = Assembly.GetExecutingAssembly();
            var schematrons = assembly.GetManifestResourceNames().Where(t => t.EndsWith("EArchiveSchematron.xml", StringComparison.InvariantCultureIgnoreCase));

            // With no embedded schematron, only the optional reference check above has run, and
            // the method returns without further checks.
            if (!schematrons.Any())
                return;

            using (var stream = assembly.GetManifestResourceStream(schematrons.First()))
            {
                using (var reader = new StreamReader(stream))
                {
                    using (var stringReader = new StringReader(earsiv.XMLVERI))
                    {
                        var doc = new XPathDocument(stringReader);
                        var xct = new XslCompiledTransform();
                        // EnableScript lets the schematron stylesheet contain script blocks;
                        // XslCompiledTransform refuses them when this setting is off.
                        var xsltSettings = new XsltSettings { EnableScript = true };

                        xct.Load(XmlReader.Create(reader), xsltSettings, null);
                        var results = new StringBuilder();

                        var xw = new StringWriter(results);

                        xct.Transform(doc, null, xw);

                        if (results.Length > 0)
                        {
                            // Newlines are removed first, and then the output is split on the
                            // assertion markers. For example,
                            // "#AssertionFail:begin#A#end##AssertionFail:begin#B#end#" gives the
                            // entries "A" and "B". Any text outside the markers also becomes an
                            // entry.
                            var errorLines = results.ToString().Replace(Environment.NewLine, "").Split(new string[] { "#AssertionFail:begin#", "#end#" }, StringSplitOptions.RemoveEmptyEntries);
                            // Whitespace-only fragments left between markers are dropped, so they
                            // do not count as failures.
                            paths.AddRange(errorLines.Where(errorLine => !string.IsNullOrEmpty(errorLine) && !string.IsNullOrEmpty(errorLine.Trim())));
                        }
                    }
                }
            }

            // All assertion messages are combined, one per line, into a single exception.
            if (paths.Any())
                throw new Exception(string.Join(Environment.NewLine, paths));
        }

        /// <summary>
        /// Checks that the XML has at least one AdditionalDocumentReference and that the one with
        /// ID "EINVOICE" has a DocumentType of exactly "3".
        /// </summary>
        [ComVisible(false)]
        public void ValidateEInvoice(string xml)
        {
            XmlDocument doc = new XmlDocument() { PreserveWhitespace = true };

            // Malformed XML makes LoadXml throw an XmlException before any rule is checked.
            doc.LoadXml(xml);

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            // The cac and cbc prefixes used in the XPath queries below must be bound to the UBL
            // namespace URIs, or the queries cannot find the elements.
            nsmgr.AddNamespace("cac", "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2");
            nsmgr.AddNamespace("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");

            var invoiceNodeList = doc.SelectNodes("//cac:AdditionalDocumentReference", nsmgr);

            if (invoiceNodeList == null || invoiceNodeList.Count == 0)
                throw new Exception("E-Arşiv xml içerisinde cac:AdditionalDocumentReference bilgisi bulunamadı");

            // An empty result means the EINVOICE reference passed.
            var errorMsg = CheckAdditionalDocumentReference("EINVOICE", doc, nsmgr);

            if (!string.IsNullOrEmpty(errorMsg))
                throw new Exception(errorMsg);
        }

        /// <summary>
        /// Checks the XML for a fixed set of internet-sale reference IDs plus EINVOICE, and for at
        /// least one carrier reference. All findings are collected and thrown together as one
        /// exception.
        /// </summary>
        [ComVisible(false)]
        public void ValidateBeforeSavex(string xml)
        {
            var ids = new List<string>();
            ids.Add("internetSatisBilgi/webAdresi");
            ids.Add("internetSatisBilgi/odemeSekli");
            ids.Add("internetSatisBilgi/odemeAracisiAdi");
            ids.Add("internetSatisBilgi/odemeTarihi");
            ids.Add("internetSatisBilgi/gonderiBilgileri/gonderimTarihi");
            ids.Add("EINVOICE");

            XmlDocument doc = new XmlDocument() { PreserveWhitespace = true };
            doc.LoadXml(xml);

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("cac", "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2");
            nsmgr.AddNamespace("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");

            var invoiceNodeList = doc.SelectNodes("//cac:AdditionalDocumentReference", nsmgr);

            if (invoiceNodeList == null || invoiceNodeList.Count == 0)
                throw new Exception("E-Arşiv xml içerisinde cac:AdditionalDocumentReference bilgisi bulunamadı");

            var errorMsg = new StringBuilder();

            foreach (var idValue in ids)
            {
                var errorLineMsg = CheckAdditionalDocumentReference(idValue, doc, nsmgr);
                if (!string.IsNullOrEmpty(errorLineMsg))
                {
                    errorMsg.Append(errorLineMsg);
                    errorMsg.Append(Environment.NewLine);
                }
            }

            // Matches the carrier ID by prefix, so every reference whose ID starts with that path
            // is checked. Each one must have a non-empty DocumentType and IssueDate.
            var gonderiTasiyanNodeList = doc.SelectNodes("//cac:AdditionalDocumentReference/cbc:ID[starts-with(.,'internetSatisBilgi/gonderiBilgileri/gonderiTasiyan')]", nsmgr);

            if (gonderiTasiyanNodeList == null || gonderiTasiyanNodeList.Count == 0)
            {
                errorMsg.Append(string.Format("{0} değerini içeren {1} bilgisi bulunamadı", "AdditionalDocumentReference", "internetSatisBilgi/gonderiBilgileri/gonderiTasiyan"));
                errorMsg.Append(Environment.NewLine);
            }

            // Messages added inside this loop are not followed by a newline, so several of them
            // run together in the final text.
            if (gonderiTasiyanNodeList != null)
            {
                foreach (var nl in gonderiTasiyanNodeList)
                {
                    var parentNode = ((XmlNode)nl).ParentNode;
                    if (parentNode != null)
                    {
                        var issueDateNode = parentNode.SelectSingleNode("cbc:IssueDate", nsmgr);
                        var documentTypeNode = parentNode.SelectSingleNode("cbc:DocumentType", nsmgr);

                        if (documentTypeNode == null)
                            errorMsg.Append(string.Format("{0} değerini içeren AdditionalDocumentReference bilgisi altında DocumentType bilgisi bulunamadı", "internetSatisBilgi/gonderiBilgileri/gonderiTasiyan"));
                        else if (string.IsNullOrEmpty(documentTypeNode.InnerText))
                            errorMsg.Append(string.Format("{0} değerini içeren AdditionalDocumentReference bilgisi altındaki DocumentType bilgisi boş olamaz", "internetSatisBilgi/gonderiBilgileri/gonderiTasiyan"));

                        if (issueDateNode == null)
                            errorMsg.Append(string.Format("{0} değerini içeren AdditionalDocumentReference bilgisi altında IssueDate bilgisi bulunamadı", "internetSatisBilgi/gonderiBilgileri/gonderiTasiyan"));
                        else if (string.IsNullOrEmpty(issueDateNode.InnerText))
                            errorMsg.Append(string.Format("{0} değerini içeren AdditionalDocumentReference bilgisi altındaki DocumentType bilgisi boş olamaz", "internetSatisBilgi/gonderiBilgileri/gonderiTasiyan"));
                    }
                }
            }

            if (errorMsg.Length > 0)
                throw new Exception(errorMsg.ToString());
        }

        /// <summary>
        /// Performs the same query and mapping as GetEArsiv with two differences: YEDEK12 is not
        /// read, and XMLVERI is never filled in. XMLBYTES is still loaded.
        /// </summary>
        [ComVisible(false)]
        public TBLEARSIV GetEArsivWithoutXmlText(int inckeyno)
        {
            int? optInt = null;
            float? optFloat = null;
            long? optLong = null;
            DateTime? optDateTime = null;
            TBLEARSIV inv = null;

            using (DbConnection connection = CreateConnection())
            {
                try
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = SqlStrings.GetEArsiv;

                    var param = command.CreateParameter();
                    param.ParameterName = "INCKEYNO";
                    param.DbType = DbType.Int32;
                    param.Value = inckeyno;
                    command.Parameters.Add(param);

                    FixCommand(command);
                    var reader = command.ExecuteReader(CommandBehavior.CloseConnection);

                    while (reader.Read())
                    {
                        inv = new TBLEARSIV
                        {
                            INCKEYNO = Convert.ToInt32(reader["INCKEYNO"]),
                            SUBE_KODU = Convert.ToInt16(reader["SUBE_KODU"]),
                            CARI_KODU = reader["CARI_KODU"] == DBNull.Value ? null : Extensions.ConvertToTurkish(reader["CARI_KODU"].ToString()),
                            TARIH = (DateTime)reader["TARIH"],
                            GUNCELLEMETARIHI = reader["GUNCELLEMETARIHI"] == DBNull.Value ? optDateTime : (DateTime?)reader["GUNCELLEMETARIHI"],
                            FTIRSIP = reader["FTIRSIP"].ToString(),
                            TIP = Convert.ToByte(reader["TIP"]),
                            EARSIVID = reader["EARSIVID"] == System.DBNull.Value ? optLong : Convert.ToInt64(reader["EARSIVID"]),
                            DURUM = Convert.ToByte(reader["DURUM"]),
                            KAYITYAPANKUL = reader["KAYITYAPANKUL"] == DBNull.Value ? null : Extensions.ConvertToTurkish(reader["KAYITYAPANKUL"].ToString()),
                            KAYITTARIHI = reader["KAYITTARIHI"] == DBNull.Value ? System.DateTime.MinValue : (DateTime)reader["KAYITTARIHI"],
                            DUZELTMEYAPANKUL = reader["DUZELTMEYAPANKUL"] == DBNull.Value ? null : Extensions.ConvertToTurkish(reader["DUZELTMEYAPANKUL"].ToString()),
                            DUZELTMETARIHI = reader["DUZELTMETARIHI"] == DBNull.Value ? optDateTime : (DateTime?)reader["DUZELTMETARIHI"],
                            YEDEK1 = reader["YEDEK1"] == DBNull.Value ? null : Extensions.ConvertToTurkish(reader["YEDEK1"].ToString()),
                            YEDEK2 = reader["YEDEK2"] == DBNull.Value ? null : Extensions.ConvertToTurkish(reader["YEDEK2"].ToString()),
                            YEDEK3 = reader["YEDEK3"] == DBNull.Value ? optInt : Convert.ToInt32(reader["YEDEK3"]),
                            YEDEK4 = reader["YEDEK4"] == DBNull.Value ? optInt : Convert.ToInt32(reader["YEDEK4"]),
                            YEDEK5 = reader["YEDEK5"] == DBNull.Value ? optFloat : (float?)Convert.ToSingle(reader["YEDEK5"]),
                            YEDEK6 = reader["YEDEK6"] == DBNull.Value ? optFloat : (float?)Convert.ToSingle(reader["YEDEK6"]),
                            YEDEK7 = reader["YEDEK7"] == DBNull.Value ? optDateTime : (DateTime?)reader["YEDEK7"],
                            YEDEK8 = reader["YEDEK8"] == DBNull.Value ? optDateTime : (DateTime?)reader["YEDEK8"],
                            YEDEK9 = reader["YEDEK9"] == DBNull.Value ? null : Extensions.ConvertToTurkish(reader["YEDEK9"].ToString()),
                            YEDEK10 = reader["YEDEK10"] == DBNull.Value ? null : Extensions.ConvertToTurkish(reader["YEDEK10"].ToString()),
                            FATIRS_NO = reader["FATIRS_NO"] == DBNull.Value ? null : reader["FATIRS_NO"].ToString(),
                            GIB_FATIRS_NO = reader["GIB_FATIRS_NO"].ToString(),
                            RESPONSECODE = reader["RESPONSECODE"] == DBNull.Value ? optInt : Convert.ToInt32(reader["RESPONSECODE"]),
                            RESPONSEDESC = reader["RESPONSEDESC"] == DBNull.Value ? null : Extensions.ConvertToTurkish(reader["RESPONSEDESC"].ToString()),
                            YEDEK11 = reader["YEDEK11"] == DBNull.Value ? null : Extensions.ConvertToTurkish(reader["YEDEK11"].ToString()),
                            XMLBYTES = reader["XMLBYTES"] == DBNull.Value ? null : (byte[])reader["XMLBYTES"],
                            UUID = reader["UUID"] == DBNull.Value ? null : reader["UUID"].ToString(),
                            EARSIVTIP = reader["EARSIVTIP"] == DBNull.Value ? optInt : Convert.ToInt32(reader["EARSIVTIP"])
                        };
                    }

                    reader.Close();
                }
                finally
                {
                    if (connection.State == ConnectionState.Open)
                        connection.Close();
                }

                return inv;
            }
        }

        /// <summary>
        /// Returns an empty string when the reference with this ID is valid; otherwise it returns
        /// the concatenated Turkish messages. Only the first element whose text matches the ID
        /// exactly is examined.
        /// </summary>
        private string CheckAdditionalDocumentReference(string idValue, XmlDocument doc, XmlNamespaceManager nsmgr)
        {
            var errorMsg = new StringBuilder();

            // idValue is placed inside single quotes in the XPath, so an ID containing an
            // apostrophe would make the expression invalid.
            var invoiceIdNodeList = doc.SelectNodes(string.Format("//cac:AdditionalDocumentReference/cbc:ID[text()='{0}']", idValue), nsmgr);

            if (invoiceIdNodeList == null || invoiceIdNodeList.Count == 0)
                errorMsg.Append(string.Format("{0} değerini içeren {1} bilgisi bulunamadı", idValue, "cac:AdditionalDocumentReference/cbc:ID"));

            if (invoiceIdNodeList != null && invoiceIdNodeList.Count > 0)
            {
                var parentNode = invoiceIdNodeList[0].ParentNode;
                if (parentNode != null)
                {
                    var issueDateNode = parentNode.SelectSingleNode("cbc:IssueDate", nsmgr);
                    var documentTypeNode = parentNode.SelectSingleNode("cbc:DocumentType", nsmgr);

                    if (documentTypeNode == null)
                        errorMsg.Append(string.Format("{0} değerini içeren AdditionalDocumentReference bilgisi altında DocumentType bilgisi bulunamadı", idValue));
                    else if (string.IsNullOrEmpty(documentTypeNode.InnerText))
                        errorMsg.Append(string.Format("{0} değerini içeren AdditionalDocumentReference bilgisi altındaki DocumentType bilgisi boş olamaz", idValue));

                    // For the payment-method ID, DocumentType must be one of the four listed
                    // values (case-insensitive) or begin with "DIGER". That prefix test is
                    // case-sensitive, so "diger" is rejected.
                    if (documentTypeNode != null &&
                        !string.IsNullOrEmpty(documentTypeNode.InnerText) &&
                        idValue.Equals("internetSatisBilgi/odemeSekli", StringComparison.InvariantCultureIgnoreCase) &&
                        !documentTypeNode.InnerText.Equals("KREDIKARTI/BANKAKARTI", StringComparison.InvariantCultureIgnoreCase) &&
                        !documentTypeNode.InnerText.Equals("EFT/HAVALE", StringComparison.InvariantCultureIgnoreCase) &&
                        !documentTypeNode.InnerText.Equals("KAPIDAODEME", StringComparison.InvariantCultureIgnoreCase) &&
                        !documentTypeNode.InnerText.Equals("ODEMEARACISI", StringComparison.InvariantCultureIgnoreCase) &&
                        !documentTypeNode.InnerText.StartsWith("DIGER"))
                        errorMsg.Append(string.Format("{0} değerini içeren AdditionalDocumentReference bilgisi altındaki DocumentType degeri KREDIKARTI/BANKAKARTI, EFT/HAVALE, KAPIDAODEME, ODEMEARACISI, DIGER den biri olmalıdır", idValue));

                    // The EINVOICE comparison with "3" is exact and case-sensitive. A missing
                    // DocumentType has already been reported above, so it is not reported again
                    // here.
                    if (idValue.Equals("EINVOICE", StringComparison.InvariantCultureIgnoreCase) && documentTypeNode != null && documentTypeNode.InnerText != "3")
                    {
                        errorMsg.Append(string.Format("{0} değerini içeren AdditionalDocumentReference bilgisi altındaki DocumentType bilgisinin içeriği 3 olmalıdır", idValue));
                    }

                    // EINVOICE returns before the IssueDate check, so that ID never needs an
                    // IssueDate.
                    if (idValue.Equals("EINVOICE", StringComparison.InvariantCultureIgnoreCase))
                        return errorMsg.ToString();

                    if (issueDateNode == null)
                        errorMsg.Append(string.Format("{0} değerini içeren AdditionalDocumentReference bilgisi altında IssueDate bilgisi bulunamadı", idValue));
                    else if (string.IsNullOrEmpty(issueDateNode.InnerText))
                        errorMsg.Append(string.Format("{0} değerini içeren AdditionalDocumentReference bilgisi altındaki DocumentType bilgisi boş olamaz", idValue));
                }
            }

            return errorMsg.ToString();
        }

        /// <summary>
        /// Returns true only when the profile PATH stored for the branch is exactly "EARSIVFATURA"
        /// after ConvertToTurkish. If several rows come back, the last one decides. Any error is
        /// logged while the connection is open, and the method then returns false.
        /// </summary>
        private bool ValidateWithNew(short branchCode)
        {
            DbConnection connection = null;
            var id = string.Empty;
            try
            {
                connection = CreateConnection();
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = SqlStrings.GetEArsivProfileId;

                    var subeKodu = command.CreateParameter();
                    subeKodu.ParameterName = "SUBE_KODU";
                    subeKodu.DbType = DbType.Int16;
                    subeKodu.Value = branchCode;
                    command.Parameters.Add(subeKodu);

                    FixCommand(command);
                    var reader = command.ExecuteReader(CommandBehavior.CloseConnection);

                    while (reader.Read())
                    {
                        id = reader["PATH"] != DBNull.Value ? Extensions.ConvertToTurkish(reader["PATH"].ToString()) : string.Empty;
                    }

                    reader.Close();
                }

                return !string.IsNullOrEmpty(id) && id.Equals("EARSIVFATURA");
            }
            catch (Exception ex)
            {
                if (connection != null && connection.State == ConnectionState.Open)
                    EFaturaRepository.InsertLog($@"Error on ValidateWithNew:{ex}");
            }
            finally
            {
                if (connection != null && connection.State == ConnectionState.Open)
                    connection.Close();
            }

            return false;
        }

        /// <summary>
        /// Returns true when at least one stored record has this UUID and FTIRSIP; the two must
        /// match together.
        /// </summary>
        public bool CheckDuplicateEArchive(string UUID, string ftirsip)
        {
            using (DbConnection connection = CreateConnection())
            {
                connection.Open();
                var command = connection.CreateCommand();
                try
                {
                    command.CommandText = SqlStrings.CheckEArchive;
                    var param1 = command.CreateParameter();
                    param1.ParameterName = "UUID";
                    param1.DbType = DbType.String;
                    param1.Value = UUID;
                    command.Parameters.Add(param1);
                    var param2 = command.CreateParameter();
                    param2.ParameterName = "FTIRSIP";
                    param2.DbType = DbType.String;
                    param2.Value = ftirsip;
                    command.Parameters.Add(param2);
                    FixCommand(command);
                    // HasRows is read straight from the reader, and the finally block closes the
                    // connection.
                    return command.ExecuteReader(CommandBehavior.CloseConnection).HasRows;
                }
                finally
                {
                    if (connection.State == ConnectionState.Open)
                        connection.Close();
                }
            }
        }

        /// <summary>
        /// Inserts the record inside a ReadCommitted transaction and writes the generated key back
        /// into ivdEArsiv.INCKEYNO. The insert is committed only after that key has been read.
        /// </summary>
        [ComVisible(false)]
        public void InsertIVDEArsiv(TBLEARSIVIVD ivdEArsiv)
        {
            try
            {
                using (var connection = CreateConnection())
                {
                    connection.Open();
                    using (var tran = connection.BeginTransaction(IsolationLevel.ReadCommitted))
                    {
                        var command = connection.CreateCommand();
                        command.Transaction = tran;
                        try
                        {
                            command.CommandText = SqlStrings.InsertIVDEArsiv;
                            var parameter = ivdEArsiv.CreateParameters(command, "INCKEYNO");
                            FixCommand(command);
                            command.ExecuteNonQuery();
                            var inckeyNo = 0;
                            // The key is parsed the same way as in Save, so a value that cannot be
                            // read leaves INCKEYNO at 0.
                            int.TryParse(parameter.Value.ToString(), out inckeyNo);
                            ivdEArsiv.INCKEYNO = inckeyNo;
                            tran.Commit();
                        }
                        catch (Exception)
                        {
                            // On any failure the insert is rolled back before the exception is
                            // rethrown to the caller.
                            tran.Rollback();
                            throw;
                        }
                        finally
                        {
                            if (connection.State == ConnectionState.Open)
                                connection.Close();
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Rethrows with the original stack trace.
                throw;
            }
        }
    }
}
