/*
 * Reads and writes e-müstahsil records, one row per call, with every public method opening and
 * closing its own connection. Save inserts a record and returns the generated key. The Get methods
 * load a record by that key into an entity, mapping DBNull columns to null or defaults. The Update
 * methods change single columns of an existing row, and DeleteEMust removes a row and writes the
 * outcome to the EFaturaRepository log. ValidateBeforeSave needs no database: it runs an embedded
 * schematron stylesheet over the entity's XMLVERI text and throws if any assertion fails.
 */
using System;
using System.Data;
using System.Data.Common;
using Dorlevel.EFatura.DataObjects.Entity;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Text;
using System.Xml;
using System.Linq;
using System.Runtime.InteropServices;

namespace Dorlevel.EFatura.DataObjects.Repository
{
    /// <summary>
    /// Holds no fields, so calls do not depend on one another and can run in any order on the same
    /// instance.
    /// </summary>
    [ComVisible(true)]
    public class EMustahsilRepository : BaseRepository
    {
        /// <summary>
        /// Inserts one record without a transaction and returns the generated key. The same key is
        /// also written back into emust.INCKEYNO.
        /// </summary>
        public int Save(TBLEMUSTAHSIL emust)
        {
            using (var conn = CreateConnection())
            {
                conn.Open();

                try
                {
                    DbCommand cmd = conn.CreateCommand();

                    cmd.CommandText = SqlStrings.InsertEMustahsil;

                    // The parameter named INCKEYNO is the channel through which the database
                    // returns the new key.
                    var parIncKeyNo = emust.CreateParameters(cmd, "INCKEYNO");

                    FixCommand(cmd);

                    cmd.ExecuteNonQuery();

                    int incKeyNo = 0;

                    // DBNull.Value turns into an empty string that does not parse, so a missing
                    // key yields 0 rather than an exception. A returned 12 yields 12.
                    int.TryParse(parIncKeyNo.Value.ToString(), out incKeyNo);

                    emust.INCKEYNO = incKeyNo;

                    return emust.INCKEYNO;
                }
                catch (Exception)
                {
                    // The exception is rethrown unchanged. The finally block still closes the
                    // connection.
                    throw;
                }
                finally
                {
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Verilen Incr.No bilgisine göre xml alanı dahil olmadan emusta siparis kaydını döndürür.
        /// </summary>
        [ComVisible(false)]
        public TBLEMUSTAHSIL GetEMustahsilWithoutXmlText(int inckeyno)
        {
            // Typed null locals let each conditional expression below have a single nullable
            // result type. This method fills the same fields as GetEMustahsil except YEDEK12 and
            // never sets XMLVERI, although XMLBYTES is still read.
            int? valueNull_int = null;
            float? valueNull_float = null;
            DateTime? valueNull_Date = null;

            TBLEMUSTAHSIL emust = null;

            using (DbConnection conn = CreateConnection())
            {
                try
                {
                    conn.Open();
                    DbCommand cmd = conn.CreateCommand();

                    cmd.CommandText = SqlStrings.GetEMustahsil;

                    DbParameter parIncKeyNo = cmd.CreateParameter();

                    parIncKeyNo.ParameterName = "INCKEYNO";
                    parIncKeyNo.DbType = DbType.Int32;
                    parIncKeyNo.Value = inckeyno;

                    cmd.Parameters.Add(parIncKeyNo);

                    FixCommand(cmd);

                    // With CloseConnection, closing the reader also closes the connection, so the
                    // state check in the finally block usually finds it already closed.
                    DbDataReader rdr = cmd.ExecuteReader(CommandBehavior.CloseConnection);

                    // If the key matches several rows, the last row read wins. If it matches none,
                    // emust stays null.
                    while (rdr.Read())
                    {
                        // TARIH, TIP, DURUM and SUBE_KODU are converted without a DBNull check, so
                        // a null in those columns throws. A null KAYITTARIHI becomes
                        // DateTime.MinValue rather than null. FTIRSIP and GIB_FATIRS_NO become an
                        // empty string when null.
                        emust = new TBLEMUSTAHSIL {
                            INCKEYNO = Convert.ToInt32(rdr["INCKEYNO"]),
                            SUBE_KODU = Convert.ToInt16(rdr["SUBE_KODU"]),
                            CARI_KODU = rdr["CARI_KODU"] == DBNull.Value ? null : rdr["CARI_KODU"].ToString().ConvertToTurkish(),
                            TARIH = (DateTime)rdr["TARIH"],
                            GUNCELLEMETARIHI = rdr["GUNCELLEMETARIHI"] == DBNull.Value ? valueNull_Date : (DateTime?)rdr["GUNCELLEMETARIHI"],
                            FTIRSIP = rdr["FTIRSIP"].ToString(),
                            TIP = Convert.ToByte(rdr["TIP"]),
                            EARSIVID = rdr["EARSIVID"] == DBNull.Value ? valueNull_int : Convert.ToInt32(rdr["EARSIVID"]),
                            DURUM = Convert.ToByte(rdr["DURUM"]),
                            KAYITYAPANKUL = rdr["KAYITYAPANKUL"] == DBNull.Value ? null : rdr["KAYITYAPANKUL"].ToString().ConvertToTurkish(),
                            KAYITTARIHI = new DateTime?(rdr["KAYITTARIHI"] == DBNull.Value ? DateTime.MinValue : (DateTime)rdr["KAYITTARIHI"]),
                            DUZELTMEYAPANKUL = rdr["DUZELTMEYAPANKUL"] == DBNull.Value ? null : rdr["DUZELTMEYAPANKUL"].ToString().ConvertToTurkish(),
                            DUZELTMETARIHI = rdr["DUZELTMETARIHI"] == DBNull.Value ? valueNull_Date : (DateTime?)rdr["DUZELTMETARIHI"],
                            YEDEK1 = rdr["YEDEK1"] == DBNull.Value ? null : rdr["YEDEK1"].ToString().ConvertToTurkish(),
                            YEDEK2 = rdr["YEDEK2"] == DBNull.Value ? null : rdr["YEDEK2"].ToString().ConvertToTurkish(),
                            YEDEK3 = rdr["YEDEK3"] == DBNull.Value ? valueNull_int : Convert.ToInt32(rdr["YEDEK3"]),
                            YEDEK4 = rdr["YEDEK4"] == DBNull.Value ? valueNull_int : Convert.ToInt32(rdr["YEDEK4"]),
                            YEDEK5 = rdr["YEDEK5"] == DBNull.Value ? valueNull_float : Convert.ToSingle(rdr["YEDEK5"]),
                            YEDEK6 = rdr["YEDEK6"] == DBNull.Value ? valueNull_float : Convert.ToSingle(rdr["YEDEK6"]),
                            YEDEK7 = rdr["YEDEK7"] == DBNull.Value ? valueNull_Date : (DateTime?)rdr["YEDEK7"],
                            YEDEK8 = rdr["YEDEK8"] == DBNull.Value ? valueNull_Date : (DateTime?)rdr["YEDEK8"],
                            YEDEK9 = rdr["YEDEK9"] == DBNull.Value ? null : rdr["YEDEK9"].ToString().ConvertToTurkish(),
                            YEDEK10 = rdr["YEDEK10"] == DBNull.Value ? null : rdr["YEDEK10"].ToString().ConvertToTurkish(),
                            FATIRS_NO = rdr["FATIRS_NO"] == DBNull.Value ? null : rdr["FATIRS_NO"].ToString(),
                            GIB_FATIRS_NO = rdr["GIB_FATIRS_NO"].ToString(),
                            RESPONSECODE = rdr["RESPONSECODE"] == DBNull.Value ? valueNull_int : Convert.ToInt32(rdr["RESPONSECODE"]),
                            RESPONSEDESC = rdr["RESPONSEDESC"] == DBNull.Value ? null : rdr["RESPONSEDESC"].ToString().ConvertToTurkish(),
                            YEDEK11 = rdr["YEDEK11"] == DBNull.Value ? null : rdr["YEDEK11"].ToString().ConvertToTurkish(),
                            XMLBYTES = rdr["XMLBYTES"] == DBNull.Value ? null : (byte[])rdr["XMLBYTES"],
                            UUID = rdr["UUID"] == DBNull.Value ? null : rdr["UUID"].ToString(),
                        };
                    }
                    rdr.Close();
                }
                finally
                {
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }
                }
                // Returns null when no row has the given key.
                return emust;
            }
        }

        /// <summary>
        /// Overwrites RESPONSECODE and RESPONSEDESC on the row with the given key. The row count is
        /// not checked, so an unknown key changes nothing and raises no error.
        /// </summary>
        public void UpdateResponseStatus(int inckeyNo, int responseCode, string responseCodeDesc)
        {
            using (var conn = CreateConnection())
            {
                conn.Open();

                try
                {
                    DbCommand cmd = conn.CreateCommand();

                    cmd.CommandText = SqlStrings.UpdateEMustResponseStatus;

                    DbParameter parIncKeyNo = cmd.CreateParameter();

                    parIncKeyNo.ParameterName = "INCKEYNO";
                    parIncKeyNo.DbType = DbType.Int32;
                    parIncKeyNo.Value = inckeyNo;
                    cmd.Parameters.Add(parIncKeyNo);

                    DbParameter parResponseCode = cmd.CreateParameter();

                    parResponseCode.ParameterName = "RESPONSECODE";
                    parResponseCode.DbType = DbType.Int32;
                    parResponseCode.Value = responseCode;
                    cmd.Parameters.Add(parResponseCode);

                    DbParameter parResponseCodeDesc = cmd.CreateParameter();

                    parResponseCodeDesc.ParameterName = "RESPONSEDESC";
                    parResponseCodeDesc.DbType = DbType.String;
                    parResponseCodeDesc.Value = responseCodeDesc;
                    cmd.Parameters.Add(parResponseCodeDesc);

                    // FixCommand is applied after all parameters are added and before execution,
                    // the same order every method here uses.
                    FixCommand(cmd);


                    cmd.ExecuteNonQuery();
                }
                finally
                {
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same query as GetEMustahsilWithoutXmlText but also reads YEDEK12, then decodes
        /// the stored bytes into XMLVERI.
        /// </summary>
        public TBLEMUSTAHSIL GetEMustahsil(int inckeyno)
        {
            int? valueNull_int = null;
            float? valueNull_float = null;
            DateTime? valueNull_Date = null;

            TBLEMUSTAHSIL emust = null;

            using (DbConnection conn = CreateConnection())
            {
                try
                {
                    conn.Open();
                    DbCommand cmd = conn.CreateCommand();

                    cmd.CommandText = SqlStrings.GetEMustahsil;

                    DbParameter parIncKeyNo = cmd.CreateParameter();

                    parIncKeyNo.ParameterName = "INCKEYNO";
                    parIncKeyNo.DbType = DbType.Int32;
                    parIncKeyNo.Value = inckeyno;

                    cmd.Parameters.Add(parIncKeyNo);

                    FixCommand(cmd);

                    // Closing this reader also closes the connection.
                    DbDataReader rdr = cmd.ExecuteReader(CommandBehavior.CloseConnection);

                    // When several rows match, only the last one is kept. When none match, the
                    // result is null.
                    while (rdr.Read())
                    {
                        emust = new TBLEMUSTAHSIL {INCKEYNO = Convert.ToInt32(rdr["INCKEYNO"]),
                                SUBE_KODU = Convert.ToInt16(rdr["SUBE_KODU"]),
                                CARI_KODU = rdr["CARI_KODU"] == DBNull.Value ? null : rdr["CARI_KODU"].ToString().ConvertToTurkish(),
                                TARIH = (DateTime)rdr["TARIH"],
                                GUNCELLEMETARIHI = rdr["GUNCELLEMETARIHI"] == DBNull.Value ? valueNull_Date : (DateTime?)rdr["GUNCELLEMETARIHI"],
                                FTIRSIP = rdr["FTIRSIP"].ToString(),
                                TIP = Convert.ToByte(rdr["TIP"]),
                                EARSIVID = rdr["EARSIVID"] == DBNull.Value ? valueNull_int : Convert.ToInt32(rdr["EARSIVID"]),
                                DURUM = Convert.ToByte(rdr["DURUM"]),
                                KAYITYAPANKUL = rdr["KAYITYAPANKUL"] == DBNull.Value ? null : rdr["KAYITYAPANKUL"].ToString().ConvertToTurkish(),
                                KAYITTARIHI = new DateTime?(rdr["KAYITTARIHI"] == DBNull.Value ? DateTime.MinValue : (DateTime)rdr["KAYITTARIHI"]),
                                DUZELTMEYAPANKUL = rdr["DUZELTMEYAPANKUL"] == DBNull.Value ? null : rdr["DUZELTMEYAPANKUL"].ToString().ConvertToTurkish(),
                                DUZELTMETARIHI = rdr["DUZELTMETARIHI"] == DBNull.Value ? valueNull_Date : (DateTime?)rdr["DUZELTMETARIHI"],
                                YEDEK1 = rdr["YEDEK1"] == DBNull.Value ? null : rdr["YEDEK1"].ToString().ConvertToTurkish(),
                                YEDEK2 = rdr["YEDEK2"] == DBNull.Value ? null : rdr["YEDEK2"].ToString().ConvertToTurkish(),
                                YEDEK3 = rdr["YEDEK3"] == DBNull.Value ? valueNull_int : Convert.ToInt32(rdr["YEDEK3"]),
                                YEDEK4 = rdr["YEDEK4"] == DBNull.Value ? valueNull_int : Convert.ToInt32(rdr["YEDEK4"]),
                                YEDEK5 = rdr["YEDEK5"] == DBNull.Value ? valueNull_float : Convert.ToSingle(rdr["YEDEK5"]),
                                YEDEK6 = rdr["YEDEK6"] == DBNull.Value ? valueNull_float : Convert.ToSingle(rdr["YEDEK6"]),
                                YEDEK7 = rdr["YEDEK7"] == DBNull.Value ? valueNull_Date : (DateTime?)rdr["YEDEK7"],
                                YEDEK8 = rdr["YEDEK8"] == DBNull.Value ? valueNull_Date : (DateTime?)rdr["YEDEK8"],
                                YEDEK9 = rdr["YEDEK9"] == DBNull.Value ? null : rdr["YEDEK9"].ToString().ConvertToTurkish(),
                                YEDEK10 = rdr["YEDEK10"] == DBNull.Value ? null : rdr["YEDEK10"].ToString().ConvertToTurkish(),
                                FATIRS_NO = rdr["FATIRS_NO"] == DBNull.Value ? null : rdr["FATIRS_NO"].ToString(),
                                GIB_FATIRS_NO = rdr["GIB_FATIRS_NO"].ToString(),
                                RESPONSECODE = rdr["RESPONSECODE"] == DBNull.Value ? valueNull_int : Convert.ToInt32(rdr["RESPONSECODE"]),
                                RESPONSEDESC = rdr["RESPONSEDESC"] == DBNull.Value ? null : rdr["RESPONSEDESC"].ToString().ConvertToTurkish(),
                                YEDEK11 = rdr["YEDEK11"] == DBNull.Value ? null : rdr["YEDEK11"].ToString().ConvertToTurkish(),
                                XMLBYTES = rdr["XMLBYTES"] == DBNull.Value ? null : (byte[])rdr["XMLBYTES"],
                                UUID = rdr["UUID"] == DBNull.Value ? null : rdr["UUID"].ToString(),
                                YEDEK12 = rdr["YEDEK12"] == DBNull.Value ? null : rdr["YEDEK12"].ToString().ConvertToTurkish(),
                            };
                                                
                    }
                    rdr.Close();
                }
                finally
                {
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }
                }

                // Decoding happens after the connection is released and only when bytes were
                // stored. Otherwise XMLVERI keeps whatever value the new entity started with.
                if (emust != null && emust.XMLBYTES != null)
                    emust.XMLVERI = emust.ConvertXmlBytesToXmlVeri();

                return emust;
            }
        }

        /// <summary>
        /// Stores mustId in the EARSIVID column of the row with the given key. The affected-row
        /// count is not checked.
        /// </summary>
        public void UpdateEMustId(int inckeyNo, int mustId)
        {
            using (var conn = CreateConnection())
            {
                conn.Open();

                try
                {
                    DbCommand cmd = conn.CreateCommand();

                    cmd.CommandText = SqlStrings.UpdateEMustId;

                    DbParameter parIncKeyNo = cmd.CreateParameter();

                    parIncKeyNo.ParameterName = "INCKEYNO";
                    parIncKeyNo.DbType = DbType.Int32;
                    parIncKeyNo.Value = inckeyNo;
                    cmd.Parameters.Add(parIncKeyNo);

                    DbParameter parEArsId = cmd.CreateParameter();

                    parEArsId.ParameterName = "EARSIVID";
                    parEArsId.DbType = DbType.Int32;
                    parEArsId.Value = mustId;
                    cmd.Parameters.Add(parEArsId);


                    FixCommand(cmd);

                    cmd.ExecuteNonQuery();
                }
                finally
                {
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the XMLBYTES column of the row with the given bytes, sent as a binary
        /// parameter. The connection is held in a plain variable and closed in the finally block
        /// instead of a using block.
        /// </summary>
        [ComVisible(false)]
        public void UpdateSignedXml(int inckeyNo, byte[] zippedBytes)
        {
            DbConnection conn = null;
            try
            {
                conn = CreateConnection();
                {
                    conn.Open();

                    DbCommand cmd = conn.CreateCommand();

                    cmd.CommandText = SqlStrings.UpdateEMustahsilSignedXml;

                    DbParameter parIncKeyNo = cmd.CreateParameter();
                    parIncKeyNo.ParameterName = "INCKEYNO";
                    parIncKeyNo.DbType = DbType.Int32;
                    parIncKeyNo.Value = inckeyNo;
                    cmd.Parameters.Add(parIncKeyNo);

                    DbParameter parXmlBytes = cmd.CreateParameter();
                    parXmlBytes.ParameterName = "XMLBYTES";
                    parXmlBytes.DbType = DbType.Binary;
                    parXmlBytes.Value = zippedBytes;
                    cmd.Parameters.Add(parXmlBytes);

                    FixCommand(cmd);

                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // Failures never reach the caller. The exception text is logged only while the
                // connection is still open, so an error thrown by Open itself leaves no log entry.
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    EFaturaRepository.InsertLog(string.Format("Error on EMustahsil UpdateSignedXml:{0}", ex));
                }
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Validates only in memory. The embedded schematron resource is run as XSLT over
        /// eMust.XMLVERI. Each failed assertion it reports becomes one line of the message of a
        /// single Exception, and no exception means the document passed.
        /// </summary>
        public void ValidateBeforeSave(TBLEMUSTAHSIL eMust)
        {
            var errorMessages = new List<string>();
            var assembly = Assembly.GetExecutingAssembly();
            // Resource names are matched by case-insensitive suffix, and the first match is used.
            // With no match the method returns at once and performs no validation.
            var resourceFileName = assembly.GetManifestResourceNames().Where(t => t.EndsWith("EPReceiptSchematron.xml", StringComparison.InvariantCultureIgnoreCase));

            if (!resourceFileName.Any())
                return;

            using (Stream schematronXmlStream = assembly.GetManifestResourceStream(resourceFileName.First()))
            {
                using (var xsltReader = new StreamReader(schematronXmlStream))
                {
                    // XMLVERI must hold the XML text. A null value makes the StringReader
                    // constructor throw ArgumentNullException.
                    using (var iterReader = new StringReader(eMust.XMLVERI))
                    {
                        var doc = new XPathDocument(iterReader);

                        // load the schema in an XslCompliledTransfrom  
                        XslCompiledTransform xslTransformSch = new XslCompiledTransform();

                        // enable ms script block  
                        XsltSettings settings = new XsltSettings(true, false);

                        xslTransformSch.Load(XmlReader.Create(xsltReader), settings, null);

                        var sb = new StringBuilder();
                        var resultWriter = new StringWriter(sb);

                        // The stylesheet writes its findings as plain text into sb. Empty output
                        // means no assertion failed.
                        xslTransformSch.Transform(doc, null, resultWriter);

                        if (sb.Length > 0)
                        {
                            // Newlines are removed, the text is split on the begin and end
                            // markers, and blank pieces are dropped. For example, output of two
                            // marked messages, A and B, on separate lines yields the entries A and
                            // B. Any unmarked text between markers would also become an entry.
                            var errors = sb.ToString().Replace(Environment.NewLine, "").Split(new string[] { "#AssertionFail:begin#", "#end#" }, StringSplitOptions.RemoveEmptyEntries).Where(errorLine => !string.IsNullOrEmpty(errorLine) && !string.IsNullOrEmpty(errorLine.Trim()));

                            errorMessages.AddRange(errors);
                        }

                    }
                }
            }


            // All messages are joined with newlines into one exception, so the caller receives
            // every failure at once.
            if (errorMessages.Any())
                throw new Exception(string.Join(Environment.NewLine, errorMessages));




        }

        /// <summary>
        /// Deletes the row with the given key and logs either success or a not-found message.
        /// gibFatirsNo and tip are used only for the log text and take no part in the delete.
        /// </summary>
        public void DeleteEMust(int inckeyno, string gibFatirsNo, byte tip)
        {
            using (DbConnection conn = CreateConnection())
            {
                try
                {
                    conn.Open();
                    DbCommand cmd = conn.CreateCommand();

                    cmd.CommandText = SqlStrings.DeleteEMust;

                    DbParameter parIncKeyNo = cmd.CreateParameter();

                    parIncKeyNo.ParameterName = "INCKEYNO";
                    parIncKeyNo.DbType = DbType.Int32;
                    parIncKeyNo.Value = inckeyno;
                    cmd.Parameters.Add(parIncKeyNo);

                    FixCommand(cmd);

                    // The affected-row count separates a real delete from a key that matched
                    // nothing. A missing row is logged and not treated as an error.
                    if (cmd.ExecuteNonQuery() > 0)
                    {
                        string log;
                        // Satis and Iade get a type label in the log text. Any other tip value is
                        // logged with the number only.
                        switch (tip)
                        {
                            case (byte)EMustahsilTipi.Satis:
                                log = "Deleting e-must suceeded: Gib Fatirs No: " + gibFatirsNo + ", Tip: Satış";
                                break;
                            case (byte)EMustahsilTipi.Iade:
                                log = "Deleting e-must suceeded: Gib Fatirs No: " + gibFatirsNo + ", Tip: İptal";
                                break;
                            default:
                                log = "Deleting e-must suceeded: Gib Fatirs No: " + gibFatirsNo;
                                break;
                        }
                        EFaturaRepository.InsertLog(log);
                    }
                    else
                    {
                        EFaturaRepository.InsertLog("Deleting e-must failed: Can't find any document with; Gib Fatirs No: " + gibFatirsNo + ", InckeyNo: " + inckeyno + ".");
                    }

                }
                catch (Exception ex)
                {
                    // The full exception goes to the log. The caller gets a new exception that
                    // names only the key, without the original as inner exception.
                    EFaturaRepository.InsertLog(string.Format("Error when deleting e-must:{0}", ex));
                    throw new Exception(string.Format("{0} nolu E-Müstahsil kaydını silerken hata oluştu.", inckeyno));
                }
                finally
                {
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }
                }

            }
        }
    }
}
