/*
 * Writes a single invoice row in its own transaction, optionally together with an e-invoice
 * master, and reads one invoice back either by key or by UUID and branch code. Save and
 * SaveWithMas insert the invoice, read its key back into INCKEYNO and run ExecuteExternalSqls on
 * the same command before committing. SaveWithMas also hands that command to a fresh
 * EFatMasRepository, so the master and all its children join the same transaction. The two readers
 * build a TBLEFATURA from the result row with the same column mapping, turning DBNull into null
 * for most nullable columns.
 */
using Dorlevel.EFatura.DataObjects.Entity;
using System;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;

namespace Dorlevel.EFatura.DataObjects.Repository
{
    [ComVisible(true)]
    public class EFatRepository : BaseRepository
    {
        /// <summary>
        /// Returns the key assigned to the new row, which is also stored in efatura.INCKEYNO. Any
        /// exception rolls the insert back and is rethrown, so no key is returned for a failed
        /// save.
        /// </summary>
        public int Save(TBLEFATURA efatura)
        {
            using (var conn = CreateConnection())
            {
                conn.Open();
                using (var tran = conn.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    try
                    {
                        var cmd = conn.CreateCommand();
                        cmd.Transaction = tran;
                        cmd.CommandText = SqlStrings.InsertEFatura;
                        // INCKEYNO and KeepXmlVeri are passed to CreateParameters; the returned
                        // object's Value is read after the insert to obtain the new key.
                        var inckeynoObj = efatura.CreateParameters(cmd, "INCKEYNO", "KeepXmlVeri");
                        FixCommand(cmd);
                        cmd.ExecuteNonQuery();
                        int inckeyno = 0;
                        //IDENTITY değer alma
                        int.TryParse(inckeynoObj.Value.ToString(), out inckeyno);
                        // A value that does not parse leaves inckeyno at 0, which is then stored
                        // and returned.
                        efatura.INCKEYNO = inckeyno;
                        // Runs inside the transaction before Commit, so its work is undone
                        // together with the invoice on failure.
                        ExecuteExternalSqls(cmd, efatura);

                        tran.Commit();
                        return efatura.INCKEYNO;
                    }
                    catch (Exception)
                    {
                        tran.Rollback();
                        throw;
                    }
                    finally
                    {
                        if (conn.State == ConnectionState.Open)
                            conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Inserts the invoice first because the master must carry its key: EFATINCKEYNO is set
        /// from the invoice's INCKEYNO before the master is written. Both rows, the master's
        /// children and both ExecuteExternalSqls calls share one transaction, so a failure anywhere
        /// leaves neither the invoice nor the master in the database.
        /// </summary>
        public int SaveWithMas(TBLEFATURA efatura, TBLEFATMAS efatMas)
        {
            using (var conn = CreateConnection())
            {
                conn.Open();
                using (var tran = conn.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    try
                    {
                        var cmd = conn.CreateCommand();
                        cmd.Transaction = tran;
                        cmd.CommandText = SqlStrings.InsertEFatura;
                        var inckeynoObj = efatura.CreateParameters(cmd, "INCKEYNO", "KeepXmlVeri");
                        FixCommand(cmd);
                        cmd.ExecuteNonQuery();
                        int inckeyno = 0;
                        //IDENTITY değer alma
                        int.TryParse(inckeynoObj.Value.ToString(), out inckeyno);
                        efatura.INCKEYNO = inckeyno;
                        efatMas.EFATINCKEYNO = efatura.INCKEYNO;
                        // A new repository holds only this master, so SaveWithTransaction writes
                        // exactly one. Its external SQL for the master runs before the one for the
                        // invoice below.
                        EFatMasRepository efatMasRepo = new EFatMasRepository();
                        efatMasRepo.AddEFatMas(efatMas);
                        // SaveWithTransaction neither commits nor rolls back; the Commit and
                        // Rollback in this method decide the outcome for everything.
                        efatMasRepo.SaveWithTransaction(cmd);
                        ExecuteExternalSqls(cmd, efatura);

                        tran.Commit();

                        return efatura.INCKEYNO;
                    }
                    catch (Exception)
                    {
                        tran.Rollback();
                        throw;
                    }
                    finally
                    {
                        if (conn.State == ConnectionState.Open)
                            conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when no row matches. If several rows match, each one overwrites efatura and
        /// the last row read wins. The finally block closes the connection if an exception came
        /// before the reader closed it.
        /// </summary>
        public TBLEFATURA GetInvoice(int inckeyno)
        {
            int? intNull = null;
            float? floatNull = null;
            DateTime? dtNull = null;

            TBLEFATURA efatura = null;

            using (var conn = CreateConnection())
            {
                try
                {
                    conn.Open();
                    var cmd = conn.CreateCommand();
                    cmd.CommandText = SqlStrings.GetInvoice;

                    // The key is bound as a named Int32 parameter, and FixCommand then runs on the
                    // finished command, as in the save methods.
                    var p = cmd.CreateParameter();
                    p.ParameterName = "INCKEYNO";
                    p.DbType = DbType.Int32;
                    p.Value = inckeyno;
                    cmd.Parameters.Add(p);

                    FixCommand(cmd);

                    // CloseConnection makes reader.Close also close conn, so on the normal path
                    // State is already Closed by the time the finally block runs.
                    var reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                    while (reader.Read())
                    {
                        // INCKEYNO, SUBE_KODU, DURUM and TARIH are converted without a DBNull
                        // check, so a null in any of them throws. ZARFID, FTIRSIP, XMLVERI and
                        // GIB_FATIRS_NO use ToString, so DBNull becomes an empty string.
                        // KAYITTARIHI becomes DateTime.MinValue, never null. ConvertToTurkish is
                        // applied to CARI_KODU, XMLVERI, the user names and YEDEK1, 2, 9, 10 and
                        // 11, but not to FATIRS_NO, the sender fields, UUID or YANITZARFID;
                        // XMLVERI is also trimmed.
                        efatura = new TBLEFATURA()
                        {
                            INCKEYNO = Convert.ToInt32(reader["INCKEYNO"]),
                            SUBE_KODU = Convert.ToInt16(reader["SUBE_KODU"]),
                            ZARFID = reader["ZARFID"].ToString(),
                            CARI_KODU = (reader["CARI_KODU"] == DBNull.Value) ? null : reader["CARI_KODU"].ToString().ConvertToTurkish(),
                            TARIH = (DateTime)reader["TARIH"],
                            GUNCELLEMETARIHI = (reader["GUNCELLEMETARIHI"] == DBNull.Value) ? dtNull : ((DateTime?)reader["GUNCELLEMETARIHI"]),
                            FTIRSIP = reader["FTIRSIP"].ToString(),
                            XMLVERI = reader["XMLVERI"].ToString().ConvertToTurkish().Trim(),
                            DURUM = Convert.ToByte(reader["DURUM"]),
                            KAYITYAPANKUL = (reader["KAYITYAPANKUL"] == DBNull.Value) ? null : reader["KAYITYAPANKUL"].ToString().ConvertToTurkish(),
                            KAYITTARIHI = new DateTime?((reader["KAYITTARIHI"] == DBNull.Value) ? DateTime.MinValue : ((DateTime)reader["KAYITTARIHI"])),
                            DUZELTMEYAPANKUL = (reader["DUZELTMEYAPANKUL"] == DBNull.Value) ? null : reader["DUZELTMEYAPANKUL"].ToString().ConvertToTurkish(),
                            DUZELTMETARIHI = (reader["DUZELTMETARIHI"] == DBNull.Value) ? dtNull : ((DateTime?)reader["DUZELTMETARIHI"]),
                            YEDEK1 = (reader["YEDEK1"] == DBNull.Value) ? null : reader["YEDEK1"].ToString().ConvertToTurkish(),
                            YEDEK2 = (reader["YEDEK2"] == DBNull.Value) ? null : reader["YEDEK2"].ToString().ConvertToTurkish(),
                            YEDEK3 = (reader["YEDEK3"] == DBNull.Value) ? intNull : Convert.ToInt32(reader["YEDEK3"]),
                            YEDEK4 = (reader["YEDEK4"] == DBNull.Value) ? intNull : Convert.ToInt32(reader["YEDEK4"]),
                            YEDEK5 = (reader["YEDEK5"] == DBNull.Value) ? floatNull : Convert.ToSingle(reader["YEDEK5"]),
                            YEDEK6 = (reader["YEDEK6"] == DBNull.Value) ? floatNull : Convert.ToSingle(reader["YEDEK6"]),
                            YEDEK7 = (reader["YEDEK7"] == DBNull.Value) ? dtNull : ((DateTime?)reader["YEDEK7"]),
                            YEDEK8 = (reader["YEDEK8"] == DBNull.Value) ? dtNull : ((DateTime?)reader["YEDEK8"]),
                            YEDEK9 = (reader["YEDEK9"] == DBNull.Value) ? null : reader["YEDEK9"].ToString().ConvertToTurkish(),
                            YEDEK10 = (reader["YEDEK10"] == DBNull.Value) ? null : reader["YEDEK10"].ToString().ConvertToTurkish(),
                            FATIRS_NO = (reader["FATIRS_NO"] == DBNull.Value) ? null : reader["FATIRS_NO"].ToString(),
                            GIB_FATIRS_NO = reader["GIB_FATIRS_NO"].ToString(),
                            RESPONSECODE = (reader["RESPONSECODE"] == DBNull.Value) ? intNull : Convert.ToInt32(reader["RESPONSECODE"]),
                            SENDERNAME = (reader["SENDERNAME"] == DBNull.Value) ? null : reader["SENDERNAME"].ToString(),
                            SENDERVNO = (reader["SENDERVNO"] == DBNull.Value) ? null : reader["SENDERVNO"].ToString(),
                            UUID = (reader["UUID"] == DBNull.Value) ? null : reader["UUID"].ToString(),
                            YANITZARFID = (reader["YANITZARFID"] == DBNull.Value) ? null : reader["YANITZARFID"].ToString(),
                            YEDEK11 = (reader["YEDEK11"] == DBNull.Value ? null : reader["YEDEK11"].ToString().ConvertToTurkish())
                        };
                    }
                    // Closing the reader here also closes the connection because of
                    // CloseConnection.
                    reader.Close();

                }
                finally
                {
                    if (conn.State == ConnectionState.Open)
                        conn.Close();
                }

                // Reached after the finally block; efatura is still null if the query returned no
                // rows.
                return efatura;
            }
        }

        /// <summary>
        /// Same as GetInvoice but selects by UUID and branch code, with the same last-row-wins and
        /// null-when-missing behaviour. Hidden from COM clients.
        /// </summary>
        [ComVisible(false)]
        public TBLEFATURA GetInvoiceByUUIDAndBranchCode(string UUID, Int16 branchCode)
        {
            int? intNull = null;
            float? floatNull = null;
            DateTime? dtNull = null;

            TBLEFATURA efatura = null;

            using (var conn = CreateConnection())
            {
                try
                {
                    conn.Open();
                    var cmd = conn.CreateCommand();

                    cmd.CommandText = SqlStrings.GetInvoiceByUUIDAndBranchCode;

                    var p = cmd.CreateParameter();
                    p.ParameterName = "UUID";
                    p.DbType = DbType.String;
                    p.Value = UUID;
                    cmd.Parameters.Add(p);

                    // SUBE_KODU is bound as Int16 to match the branchCode argument.
                    var p2 = cmd.CreateParameter();
                    p2.ParameterName = "SUBE_KODU";
                    p2.DbType = DbType.Int16;
                    p2.Value = branchCode;
                    cmd.Parameters.Add(p2);

                    FixCommand(cmd);

                    var reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                    while (reader.Read())
                    {
                        // Column mapping is identical to GetInvoice, so a change to one mapping
                        // has to be repeated in the other to keep both readers returning the same
                        // values.
                        efatura = new TBLEFATURA()
                        {
                            INCKEYNO = Convert.ToInt32(reader["INCKEYNO"]),
                            SUBE_KODU = Convert.ToInt16(reader["SUBE_KODU"]),
                            ZARFID = reader["ZARFID"].ToString(),
                            CARI_KODU = (reader["CARI_KODU"] == DBNull.Value) ? null : reader["CARI_KODU"].ToString().ConvertToTurkish(),
                            TARIH = (DateTime)reader["TARIH"],
                            GUNCELLEMETARIHI = (reader["GUNCELLEMETARIHI"] == DBNull.Value) ? dtNull : ((DateTime?)reader["GUNCELLEMETARIHI"]),
                            FTIRSIP = reader["FTIRSIP"].ToString(),
                            XMLVERI = reader["XMLVERI"].ToString().ConvertToTurkish().Trim(),
                            DURUM = Convert.ToByte(reader["DURUM"]),
                            KAYITYAPANKUL = (reader["KAYITYAPANKUL"] == DBNull.Value) ? null : reader["KAYITYAPANKUL"].ToString().ConvertToTurkish(),
                            KAYITTARIHI = new DateTime?((reader["KAYITTARIHI"] == DBNull.Value) ? DateTime.MinValue : ((DateTime)reader["KAYITTARIHI"])),
                            DUZELTMEYAPANKUL = (reader["DUZELTMEYAPANKUL"] == DBNull.Value) ? null : reader["DUZELTMEYAPANKUL"].ToString().ConvertToTurkish(),
                            DUZELTMETARIHI = (reader["DUZELTMETARIHI"] == DBNull.Value) ? dtNull : ((DateTime?)reader["DUZELTMETARIHI"]),
                            YEDEK1 = (reader["YEDEK1"] == DBNull.Value) ? null : reader["YEDEK1"].ToString().ConvertToTurkish(),
                            YEDEK2 = (reader["YEDEK2"] == DBNull.Value) ? null : reader["YEDEK2"].ToString().ConvertToTurkish(),
                            YEDEK3 = (reader["YEDEK3"] == DBNull.Value) ? intNull : Convert.ToInt32(reader["YEDEK3"]),
                            YEDEK4 = (reader["YEDEK4"] == DBNull.Value) ? intNull : Convert.ToInt32(reader["YEDEK4"]),
                            YEDEK5 = (reader["YEDEK5"] == DBNull.Value) ? floatNull : Convert.ToSingle(reader["YEDEK5"]),
                            YEDEK6 = (reader["YEDEK6"] == DBNull.Value) ? floatNull : Convert.ToSingle(reader["YEDEK6"]),
                            YEDEK7 = (reader["YEDEK7"] == DBNull.Value) ? dtNull : ((DateTime?)reader["YEDEK7"]),
                            YEDEK8 = (reader["YEDEK8"] == DBNull.Value) ? dtNull : ((DateTime?)reader["YEDEK8"]),
                            YEDEK9 = (reader["YEDEK9"] == DBNull.Value) ? null : reader["YEDEK9"].ToString().ConvertToTurkish(),
                            YEDEK10 = (reader["YEDEK10"] == DBNull.Value) ? null : reader["YEDEK10"].ToString().ConvertToTurkish(),
                            FATIRS_NO = (reader["FATIRS_NO"] == DBNull.Value) ? null : reader["FATIRS_NO"].ToString(),
                            GIB_FATIRS_NO = reader["GIB_FATIRS_NO"].ToString(),
                            RESPONSECODE = (reader["RESPONSECODE"] == DBNull.Value) ? intNull : Convert.ToInt32(reader["RESPONSECODE"]),
                            SENDERNAME = (reader["SENDERNAME"] == DBNull.Value) ? null : reader["SENDERNAME"].ToString(),
                            SENDERVNO = (reader["SENDERVNO"] == DBNull.Value) ? null : reader["SENDERVNO"].ToString(),
                            UUID = (reader["UUID"] == DBNull.Value) ? null : reader["UUID"].ToString(),
                            YANITZARFID = (reader["YANITZARFID"] == DBNull.Value) ? null : reader["YANITZARFID"].ToString(),
                            YEDEK11 = (reader["YEDEK11"] == DBNull.Value ? null : reader["YEDEK11"].ToString().ConvertToTurkish())
                        };
                    }
                    reader.Close();

                }
                finally
                {
                    if (conn.State == ConnectionState.Open)
                        conn.Close();
                }

                // Null when nothing matched the UUID and branch code pair.
                return efatura;
            }
        }
    }
}
