/*
 * Stores and reads the rows behind envelopes (TBLEFATZARF), responses (TBLEFATYANIT), invoices
 * (TBLEFATURA), line items and log entries, using plain ADO.NET commands built from SqlStrings.
 * Most methods create and open their own connection with CreateConnection. Each command goes
 * through FixCommand before it runs. The ...WithTransaction helpers instead run on a connection
 * and transaction that the caller owns, and InsertEnvelope chains them so that an envelope, its
 * responses with their line items, and its invoices are written in one commit. Inserts copy the
 * key the database generated back onto the object's INCKEYNO. Errors are handled three ways: some
 * methods roll back and rethrow or let exceptions propagate, some return a DbResult or a sentinel
 * value, and the update and check helpers log through InsertLog and carry on.
 */
namespace Dorlevel.EFatura.DataObjects.Repository
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Hidden from COM. The class holds only static methods and derives from BaseRepository to
    /// reach CreateConnection and FixCommand. Each method closes the connection it opens, except
    /// the ...WithTransaction helpers, which leave the connection to the caller.
    /// </summary>
    [ComVisible(false)]
    public class EFaturaRepository : BaseRepository
    {
        /// <summary>
        /// Replaces the temporary rows for tmpUserId with one row per list entry, holding its
        /// ZARFID and UUID, inside a single ReadCommitted transaction. The delete runs first, then
        /// one insert per item, then the commit. With an empty list only the delete is committed,
        /// which clears the user's rows. Any failure rolls back both the delete and the inserts and
        /// rethrows. tmpUserId is bound as a 16-bit value in both statements.
        /// </summary>
        public static void UpdateEntegEFat(List<TBLENTEGEFAT> tblDocList, int tmpUserId)
        {
            using (var cn = CreateConnection())
            {
                cn.Open();
                using (var tr = cn.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    // One command object serves the delete and every insert. It is bound to the
                    // transaction so that all of these statements commit or roll back together.
                    var cm = cn.CreateCommand();
                    cm.Transaction = tr;
                    try
                    {
                        // The user's earlier temporary rows are removed first so that the inserts
                        // below replace them instead of adding to them.
                        cm.CommandText = SqlStrings.DeleteTmpEntegEFat;
                        var param = cm.CreateParameter();
                        param.ParameterName = "USERID";
                        param.DbType = DbType.Int16;
                        param.Value = tmpUserId;
                        cm.Parameters.Add(param);
                        FixCommand(cm);
                        cm.ExecuteNonQuery();

                        // Each entry adds one row. Duplicate ZARFID/UUID pairs in the list are
                        // sent as separate inserts; if the table rejects one, the whole call rolls
                        // back, including the delete.
                        for (int i = 0; i < tblDocList.Count; i++)
                        {
                            // The command is reused, so the previous statement's parameters must
                            // be cleared here, or they would still be attached when the insert is
                            // sent.
                            cm.Parameters.Clear();
                            cm.CommandText = SqlStrings.InsertTmpEntegEFat;
                            param = cm.CreateParameter();
                            param.ParameterName = "ZARFID";
                            param.DbType = DbType.String;
                            param.Value = tblDocList[i].ZARFID;
                            cm.Parameters.Add(param);

                            param = cm.CreateParameter();
                            param.ParameterName = "UUID";
                            param.DbType = DbType.String;
                            param.Value = tblDocList[i].UUID;
                            cm.Parameters.Add(param);

                            param = cm.CreateParameter();
                            param.ParameterName = "USERID";
                            param.DbType = DbType.Int16;
                            param.Value = tmpUserId;
                            cm.Parameters.Add(param);

                            FixCommand(cm);
                            cm.ExecuteNonQuery();
                        }
                        // The commit happens only after the last insert, so other ReadCommitted
                        // readers see either the old set for this user or the complete new one.
                        tr.Commit();
                    }
                    catch (Exception)
                    {
                        // Undoes the delete and any inserts already made; the rethrow then passes
                        // the original exception to the caller unchanged.
                        tr.Rollback();
                        throw;
                    }
                    finally
                    {
                        if (cn.State == ConnectionState.Open)
                        {
                            cn.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes one log row stamped with the local DateTime.Now at the time of the call. Errors
        /// after the transaction has started are rolled back and swallowed, so a failed write
        /// raises nothing and leaves no trace. Errors from CreateConnection, Open or
        /// BeginTransaction happen before the try and do propagate, and that includes calls made
        /// from the catch blocks elsewhere in this class.
        /// </summary>
        public static void InsertLog(string logMessage)
        {
            using (var cn = CreateConnection())
            {
                cn.Open();
                using (var tr = cn.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    var cm = cn.CreateCommand();
                    cm.Transaction = tr;
                    try
                    {
                        cm.CommandText = SqlStrings.InsertEFaturaLog;
                        var param = cm.CreateParameter();
                        param.ParameterName = "INFOLOG";
                        param.DbType = DbType.String;
                        param.Value = logMessage;
                        cm.Parameters.Add(param);

                        param = cm.CreateParameter();
                        param.ParameterName = "TARIH";
                        param.DbType = DbType.DateTime;
                        // The timestamp is taken here, so it records when the log write ran, not
                        // when the caller hit the problem.
                        param.Value = DateTime.Now;
                        cm.Parameters.Add(param);
                        FixCommand(cm);
                        cm.ExecuteNonQuery();
                        tr.Commit();
                    }
                    catch (Exception)
                    {
                        // The rollback is not followed by a throw, so the caller continues as if
                        // the log row had been written.
                        tr.Rollback();
                    }
                    finally
                    {
                        if (cn.State == ConnectionState.Open)
                        {
                            cn.Close();
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Uses the same statement and error handling as the string overload, but INFOLOG and TARIH
        /// come from the object, so the caller sets the time. The callers in this class pass
        /// DateTime.Now. Reading efaturaLog's members happens inside the try, so a null argument is
        /// rolled back and swallowed like any other failure.
        /// </summary>
        public static void InsertLog(TBLEFATURALOG efaturaLog)
        {
            using (var cn = CreateConnection())
            {
                cn.Open();
                using (var tr = cn.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    var cm = cn.CreateCommand();
                    cm.Transaction = tr;
                    try
                    {
                        cm.CommandText = SqlStrings.InsertEFaturaLog;
                        var param = cm.CreateParameter();
                        param.ParameterName = "INFOLOG";
                        param.DbType = DbType.String;
                        param.Value = efaturaLog.INFOLOG;
                        cm.Parameters.Add(param);

                        param = cm.CreateParameter();
                        param.ParameterName = "TARIH";
                        param.DbType = DbType.DateTime;
                        param.Value = efaturaLog.TARIH;
                        cm.Parameters.Add(param);
                        FixCommand(cm);
                        cm.ExecuteNonQuery();
                        tr.Commit();
                    }
                    catch (Exception)
                    {
                        tr.Rollback();
                    }
                    finally
                    {
                        if (cn.State == ConnectionState.Open)
                        {
                            cn.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inserts densil record and reflects the inserted INCKEYNO value to object
        /// </summary>
        /// <remarks>Yani gönderilecek zarfın kendisi</remarks>
        /// <param name="efatZarf">Inserted object</param>
        public static DbResult InsertEFatZarf(TBLEFATZARF efatZarf)
        {
            // The outer try covers failures that occur before the transaction exists, such as
            // creating or opening the connection or starting the transaction. It turns those into
            // an Error result too, so this method reports problems through DbResult rather than by
            // throwing.
            try
            {
                using (var cn = CreateConnection())
                {
                    cn.Open();
                    using (var tr = cn.BeginTransaction(IsolationLevel.ReadCommitted))
                    {
                        var cm = cn.CreateCommand();
                        cm.Transaction = tr;
                        try
                        {
                            cm.CommandText = SqlStrings.InsertEFatZarf;
                            // CreateParameters binds the object's fields to the command and
                            // returns the parameter that is read back after execution as the
                            // generated key.
                            var param = efatZarf.CreateParameters(cm, "INCKEYNO");
                            FixCommand(cm);
                            cm.ExecuteNonQuery();
                            int inckeyno = 0;
                            // TryParse leaves inckeyno at 0 when the returned value is not an
                            // integer; for example, a DBNull value gives an empty string. So a
                            // Success result with INCKEYNO 0 means no key came back, not that an
                            // error occurred.
                            int.TryParse(param.Value.ToString(), out inckeyno);
                            efatZarf.INCKEYNO = inckeyno;
                            // The commit happens before the return. The finally block then closes
                            // the connection, and leaving the using blocks disposes the
                            // transaction and the connection.
                            tr.Commit();
                            return new DbResult { ResultType = DbResultType.Success };
                        }
                        catch (Exception ex)
                        {
                            tr.Rollback();
                            // ex.ToString() carries the exception type, message and stack trace,
                            // so Message holds the full diagnostic text instead of a thrown
                            // exception.
                            return new DbResult { ResultType = DbResultType.Error, Message = ex.ToString() };
                        }
                        finally
                        {
                            if (cn.State == ConnectionState.Open)
                            {
                                cn.Close();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return new DbResult { ResultType = DbResultType.Error, Message = ex.ToString() };
            }
        }

        /// <summary>
        /// Inserts the same record as InsertEFatZarf and copies the key onto efatZarf.INCKEYNO, but
        /// it runs on the caller's connection and transaction. cn must already be open and tr must
        /// belong to it. Nothing here commits, rolls back, catches or closes, so exceptions reach
        /// the caller, who must roll back.
        /// </summary>
        public static void InsertEFatZarfWithTransaction(TBLEFATZARF efatZarf, DbTransaction tr, DbConnection cn)
        {
            var cm = cn.CreateCommand();
            cm.Transaction = tr;
            cm.CommandText = SqlStrings.InsertEFatZarf;
            var param = efatZarf.CreateParameters(cm, "INCKEYNO");
            FixCommand(cm);
            cm.ExecuteNonQuery();
            int INCKEYNO = 0;
            // If the value does not parse, INCKEYNO stays 0. InsertEnvelope copies this value into
            // every response's YEDEK3, so a 0 here would carry over to all of them.
            int.TryParse(param.Value.ToString(), out INCKEYNO);
            efatZarf.INCKEYNO = INCKEYNO;
        }

        /// <summary>
        /// Inserts densil record and reflects the inserted INCKEYNO value to object
        /// </summary>
        /// <remarks>Yani gelen zarfın kendi yanıtı</remarks>
        /// <param name="efatYanit">Inserted object</param>
        public static DbResult InsertEFatYanit(TBLEFATYANIT efatYanit)
        {
            // Follows the same two-level pattern as InsertEFatZarf, applied to TBLEFATYANIT.
            // Connection-level and statement-level failures both come back as an Error DbResult,
            // but only the inner catch has a transaction to roll back.
            try
            {
                using (var cn = CreateConnection())
                {
                    cn.Open();
                    using (var tr = cn.BeginTransaction(IsolationLevel.ReadCommitted))
                    {
                        var cm = cn.CreateCommand();
                        cm.Transaction = tr;
                        try
                        {
                            cm.CommandText = SqlStrings.InsertEFatYanit;
                            var param = efatYanit.CreateParameters(cm, "INCKEYNO");
                            FixCommand(cm);
                            cm.ExecuteNonQuery();
                            int inckeyno = 0;
                            int.TryParse(param.Value.ToString(), out inckeyno);
                            // efatYanit.INCKEYNO is set only on this path. On the Error paths the
                            // object keeps whatever INCKEYNO it had before the call.
                            efatYanit.INCKEYNO = inckeyno;
                            tr.Commit();
                            return new DbResult { ResultType = DbResultType.Success };
                        }
                        catch (Exception ex)
                        {
                            tr.Rollback();
                            return new DbResult { ResultType = DbResultType.Error, Message = ex.ToString() };
                        }
                        finally
                        {
                            if (cn.State == ConnectionState.Open)
                            {
                                cn.Close();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return new DbResult { ResultType = DbResultType.Error, Message = ex.ToString() };
            }
        }

        /// <summary>
        /// The caller-transaction variant for responses, which InsertEnvelope calls after setting
        /// YEDEK3. It does not write the line items in TblEirsYanitKalems; InsertEnvelope inserts
        /// those after this call has set the response's INCKEYNO.
        /// </summary>
        public static void InsertEFatYanitWithTransaction(TBLEFATYANIT efatYanit, DbTransaction tr, DbConnection cn)
        {
            var cm = cn.CreateCommand();
            cm.Transaction = tr;
            cm.CommandText = SqlStrings.InsertEFatYanit;
            var param = efatYanit.CreateParameters(cm, "INCKEYNO");
            FixCommand(cm);
            cm.ExecuteNonQuery();
            int INCKEYNO = 0;
            int.TryParse(param.Value.ToString(), out INCKEYNO);
            efatYanit.INCKEYNO = INCKEYNO;
        }


        /// <summary>
        /// Inserts densil record and reflects the inserted INCKEYNO value to object
        /// </summary>
        /// <remarks>Yani gelen XML in kendisi</remarks>
        /// <param name="efatura">Inserted object</param>
        public static DbResult InsertEFatura(TBLEFATURA efatura)
        {
            // Uses the same pattern as InsertEFatZarf for TBLEFATURA. inckeyno below needs no
            // initial value because TryParse always assigns its out argument, and it assigns 0
            // when parsing fails.
            try
            {
                using (var cn = CreateConnection())
                {
                    cn.Open();
                    using (var tr = cn.BeginTransaction(IsolationLevel.ReadCommitted))
                    {
                        var cm = cn.CreateCommand();
                        cm.Transaction = tr;
                        try
                        {
                            cm.CommandText = SqlStrings.InsertEFatura;
                            var param = efatura.CreateParameters(cm, "INCKEYNO");
                            FixCommand(cm);
                            cm.ExecuteNonQuery();

                            int inckeyno;
                            int.TryParse(param.Value.ToString(), out inckeyno);
                            efatura.INCKEYNO = inckeyno;
                            tr.Commit();
                            return new DbResult { ResultType = DbResultType.Success };
                        }
                        catch (Exception ex)
                        {
                            tr.Rollback();
                            return new DbResult { ResultType = DbResultType.Error, Message = ex.ToString() };
                        }
                        finally
                        {
                            if (cn.State == ConnectionState.Open)
                            {
                                cn.Close();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return new DbResult { ResultType = DbResultType.Error, Message = ex.ToString() };
            }
        }

        /// <summary>
        /// The caller-transaction variant that InsertEnvelope calls for each item of efaturaList.
        /// It sets only efatura.INCKEYNO and links the record to nothing itself.
        /// </summary>
        public static void InsertEFaturaWithTransaction(TBLEFATURA efatura, DbTransaction tr, DbConnection cn)
        {
            var cm = cn.CreateCommand();
            cm.Transaction = tr;
            cm.CommandText = SqlStrings.InsertEFatura;
            var param = efatura.CreateParameters(cm, "INCKEYNO");
            FixCommand(cm);
            cm.ExecuteNonQuery();

            int inckeyno;
            int.TryParse(param.Value.ToString(), out inckeyno);
            efatura.INCKEYNO = inckeyno;
        }

        /// <summary>
        /// Bütün dolayı ile zarf dosyalarının içindeki xml kayıtların gönderimi için istenen sekûanstan inckeyno leri alır.
        /// </summary>
        public static void InsertEnvelope(TBLEFATZARF zarf, List<TBLEFATYANIT> efatYanitList, List<TBLEFATURA> efaturaList)
        {
            // One connection and one ReadCommitted transaction cover the envelope, every response
            // with its line items, and every invoice. A failure anywhere therefore undoes every
            // row this call wrote, and the exception is rethrown. A null list makes its foreach
            // throw inside the try, which triggers the same rollback.
            using (var cn = CreateConnection())
            {
                cn.Open();
                using (var tr = cn.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    try
                    {
                        // The envelope must go in first, because the responses below need its
                        // generated INCKEYNO before they are inserted.
                        InsertEFatZarfWithTransaction(zarf, tr, cn);

                        foreach (var item in efatYanitList)
                        {
                            // This links each response to the envelope by the envelope's new key.
                            // For example, if the envelope got 1520, every response is inserted
                            // with YEDEK3 = 1520.
                            item.YEDEK3 = zarf.INCKEYNO;
                            InsertEFatYanitWithTransaction(item, tr, cn);

                            // Line items are optional. A null collection is skipped, and an empty
                            // one loops zero times.
                            if (item.TblEirsYanitKalems != null)
                            {
                                foreach (var item2 in item.TblEirsYanitKalems)
                                {
                                    // The loop sets nothing on item2 before inserting it. The
                                    // helper only fills in item2's own INCKEYNO afterwards.
                                    InsertEIrsYanitKalemWithTransaction(item2, tr, cn);
                                }
                            }
                        }

                        // Invoices are inserted after all responses, and no field is copied onto
                        // them from the envelope here.
                        foreach (var item in efaturaList)
                        {
                            InsertEFaturaWithTransaction(item, tr, cn);
                        }

                        // This is the single commit point for the whole envelope. Keys already
                        // copied onto the objects stay there even if a rollback removes the rows.
                        tr.Commit();
                    }
                    catch (Exception)
                    {
                        tr.Rollback();
                        throw;
                    }
                    finally
                    {
                        if (cn.State == ConnectionState.Open)
                        {
                            cn.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets Response state of TBLEFATZARF record
        /// </summary>
        /// <param name="instanceIdentifier">EFaturaInvoice id</param>
        /// <param name="responseState">Wanted new value</param>
        /// <param name="branchCode">Branch code for some hypotetical special future needs</param>
        public static void UpdateEnvelopeResponseState(string instanceIdentifier, int responseState, short branchCode)
        {
            // Writes responseState into YEDEK3 of the envelope that matches ZARFID and SUBE_KODU,
            // without an explicit transaction. Statement errors are logged with the identifier and
            // the exception text and are not rethrown, so the caller cannot tell whether the
            // update ran. Errors from CreateConnection or Open happen before the try and do
            // propagate.
            using (var cn = CreateConnection())
            {
                cn.Open();
                var cm = cn.CreateCommand();
                try
                {
                    cm.CommandText = SqlStrings.UpdateEnvelopeResponseState;

                    var param = cm.CreateParameter();
                    param.ParameterName = "ZARFID";
                    param.DbType = DbType.String;
                    param.Value = instanceIdentifier;
                    cm.Parameters.Add(param);

                    param = cm.CreateParameter();
                    param.ParameterName = "SUBE_KODU";
                    param.DbType = DbType.Int16;
                    param.Value = branchCode;
                    cm.Parameters.Add(param);

                    param = cm.CreateParameter();
                    param.ParameterName = "YEDEK3";
                    param.DbType = DbType.Int16;
                    // responseState is an int but is bound as a 16-bit parameter, like SUBE_KODU
                    // above.
                    param.Value = responseState;
                    cm.Parameters.Add(param);

                    FixCommand(cm);
                    cm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    // The log row gets its own DateTime.Now. If writing the log fails too,
                    // InsertLog swallows that as well.
                    InsertLog(new TBLEFATURALOG { INFOLOG = $"{instanceIdentifier} Exception on UpdateEnvelopeResponseState:{ex} ", TARIH = DateTime.Now });
                }
                finally
                {
                    if (cn.State == ConnectionState.Open)
                    {
                        cn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Gets TBLEFATZARF record via instanceIdentifier and branch code because of distinct selection
        /// </summary>
        /// <param name="instanceIdentifier">EFaturaInvoice id</param>
        /// <param name="branchCode">For some hypotetical special future needs</param>
        public static TBLEFATZARF GetEnvelopeWithBranch(string instanceIdentifier, short branchCode, byte optype)
        {
            // Returns null when no envelope matches ZARFID, SUBE_KODU and TIP. When several rows
            // match, each one overwrites result, so the last row read is returned. There is no
            // catch, so query and conversion errors reach the caller once the finally has run.
            TBLEFATZARF result = null;
            // Each conditional below needs both branches to share a type. nullInt (int?) set
            // against Convert.ToInt32(...) (int) gives int?, whereas a bare null set against an
            // int does not type-check without target typing.
            int? nullInt = null;
            float? nullFloat = null;
            byte[] nullBytes = null;
            DateTime? nullDate = null;
            using (var cn = CreateConnection())
            {
                cn.Open();
                var cm = cn.CreateCommand();
                try
                {
                    cm.CommandText = SqlStrings.GetEnvelopeWithBranch;
                    var param = cm.CreateParameter();
                    param.ParameterName = "ZARFID";
                    param.DbType = DbType.String;
                    param.Value = instanceIdentifier;
                    cm.Parameters.Add(param);

                    param = cm.CreateParameter();
                    param.ParameterName = "SUBE_KODU";
                    param.DbType = DbType.Int16;
                    param.Value = branchCode;
                    cm.Parameters.Add(param);

                    param = cm.CreateParameter();
                    param.ParameterName = "TIP";
                    param.DbType = DbType.Byte;
                    param.Value = optype;
                    cm.Parameters.Add(param);


                    FixCommand(cm);
                    // CloseConnection makes dr.Close() close the connection as well, so on the
                    // normal path the finally finds it already closed.
                    var dr = cm.ExecuteReader(CommandBehavior.CloseConnection);
                    while (dr.Read())
                    {
                        // INCKEYNO, SUBE_KODU, TARIH, ZARFTIP, TIP and DURUM are read without a
                        // DBNull check, so a null in any of them throws. Nullable text columns
                        // become null and otherwise pass through ConvertToTurkish. XMLVERI cannot
                        // be null, because DBNull.ToString() yields an empty string, which is then
                        // trimmed. A DBNull KAYITTARIHI becomes DateTime.MinValue, and a DBNull
                        // PROFILEID becomes 0 rather than null.
                        result = new TBLEFATZARF
                        {
                            INCKEYNO = Convert.ToInt32(dr["INCKEYNO"]),
                            SUBE_KODU = Convert.ToInt16(dr["SUBE_KODU"]),
                            ZARFID = dr["ZARFID"].ToString(),
                            CARI_KODU = dr["CARI_KODU"] == DBNull.Value ? null : dr["CARI_KODU"].ToString().ConvertToTurkish(),
                            TARIH = (DateTime)dr["TARIH"],
                            GUNCELLEMETARIHI = dr["GUNCELLEMETARIHI"] == DBNull.Value ? nullDate : (DateTime?)dr["GUNCELLEMETARIHI"],
                            ZARFTIP = Convert.ToByte(dr["ZARFTIP"]),
                            TIP = Convert.ToByte(dr["TIP"]),
                            XMLVERI = dr["XMLVERI"].ToString().ConvertToTurkish().Trim(),
                            DURUM = Convert.ToInt16(dr["DURUM"]),
                            ACIKLAMA = dr["ACIKLAMA"] == DBNull.Value ? null : dr["ACIKLAMA"].ToString().ConvertToTurkish(),
                            KAYITYAPANKUL = dr["KAYITYAPANKUL"] == DBNull.Value ? null : dr["KAYITYAPANKUL"].ToString().ConvertToTurkish(),
                            KAYITTARIHI = dr["KAYITTARIHI"] == DBNull.Value ? DateTime.MinValue : (DateTime)dr["KAYITTARIHI"],
                            DUZELTMEYAPANKUL = dr["DUZELTMEYAPANKUL"] == DBNull.Value ? null : dr["DUZELTMEYAPANKUL"].ToString().ConvertToTurkish(),
                            DUZELTMETARIHI = dr["DUZELTMETARIHI"] == DBNull.Value ? nullDate : (DateTime?)dr["DUZELTMETARIHI"],
                            YEDEK1 = dr["YEDEK1"] == DBNull.Value ? null : dr["YEDEK1"].ToString().ConvertToTurkish(),
                            YEDEK2 = dr["YEDEK2"] == DBNull.Value ? null : dr["YEDEK2"].ToString().ConvertToTurkish(),
                            YEDEK3 = dr["YEDEK3"] == DBNull.Value ? nullInt : Convert.ToInt32(dr["YEDEK3"]),
                            YEDEK4 = dr["YEDEK4"] == DBNull.Value ? nullInt : Convert.ToInt32(dr["YEDEK4"]),
                            YEDEK5 = dr["YEDEK5"] == DBNull.Value ? nullFloat : (float?)Convert.ToSingle(dr["YEDEK5"]),
                            YEDEK6 = dr["YEDEK6"] == DBNull.Value ? nullFloat : (float?)Convert.ToSingle(dr["YEDEK6"]),
                            YEDEK7 = dr["YEDEK7"] == DBNull.Value ? nullDate : (DateTime?)dr["YEDEK7"],
                            YEDEK8 = dr["YEDEK8"] == DBNull.Value ? nullDate : (DateTime?)dr["YEDEK8"],
                            YEDEK9 = dr["YEDEK9"] == DBNull.Value ? null : dr["YEDEK9"].ToString().ConvertToTurkish(),
                            YEDEK10 = dr["YEDEK10"] == DBNull.Value ? null : dr["YEDEK10"].ToString().ConvertToTurkish(),
                            PROFILEID = (byte?)(dr["PROFILEID"] == DBNull.Value ? 0 : Convert.ToByte(dr["PROFILEID"])),
                            XSLTVERI = dr["XSLTVERI"] == DBNull.Value ? nullBytes : (byte[])dr["XSLTVERI"],
                            XMLBYTES = dr["XMLBYTES"] == DBNull.Value ? null : (byte[])dr["XMLBYTES"],
                        };
                    }
                    dr.Close();
                    return result;

                }
                finally
                {
                    if (cn.State == ConnectionState.Open)
                    {
                        cn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Gets TBLEFATZARF record via given densil value
        /// </summary>
        public static TBLEFATZARF GetEnvelopeWithInckeyNo(int inckeyno)
        {
            // Uses the same mapping and null rules as GetEnvelopeWithBranch, but looks up the
            // generated key alone. It returns null when no row has this INCKEYNO and lets query or
            // conversion errors propagate after the connection is closed.
            TBLEFATZARF result = null;
            int? nullInt = null;
            float? nullFloat = null;
            byte[] nullBytes = null;
            DateTime? nullDate = null;
            using (var cn = CreateConnection())
            {
                cn.Open();
                var cm = cn.CreateCommand();
                try
                {
                    cm.CommandText = SqlStrings.GetEnvelopeWithInckeyNo;
                    var param = cm.CreateParameter();
                    param.ParameterName = "INCKEYNO";
                    param.DbType = DbType.Int32;
                    param.Value = inckeyno;
                    cm.Parameters.Add(param);
                    FixCommand(cm);
                    var dr = cm.ExecuteReader(CommandBehavior.CloseConnection);
                    while (dr.Read())
                    {
                        result = new TBLEFATZARF
                        {
                            INCKEYNO = Convert.ToInt32(dr["INCKEYNO"]),
                            SUBE_KODU = Convert.ToInt16(dr["SUBE_KODU"]),
                            ZARFID = dr["ZARFID"].ToString(),
                            CARI_KODU = dr["CARI_KODU"] == DBNull.Value ? null : dr["CARI_KODU"].ToString().ConvertToTurkish(),
                            TARIH = (DateTime)dr["TARIH"],
                            GUNCELLEMETARIHI = dr["GUNCELLEMETARIHI"] == DBNull.Value ? nullDate : (DateTime?)dr["GUNCELLEMETARIHI"],
                            ZARFTIP = Convert.ToByte(dr["ZARFTIP"]),
                            TIP = Convert.ToByte(dr["TIP"]),
                            XMLVERI = dr["XMLVERI"].ToString().ConvertToTurkish().Trim(),
                            DURUM = Convert.ToInt16(dr["DURUM"]),
                            ACIKLAMA = dr["ACIKLAMA"] == DBNull.Value ? null : dr["ACIKLAMA"].ToString().ConvertToTurkish(),
                            KAYITYAPANKUL = dr["KAYITYAPANKUL"] == DBNull.Value ? null : dr["KAYITYAPANKUL"].ToString().ConvertToTurkish(),
                            KAYITTARIHI = dr["KAYITTARIHI"] == DBNull.Value ? DateTime.MinValue : (DateTime)dr["KAYITTARIHI"],
                            DUZELTMEYAPANKUL = dr["DUZELTMEYAPANKUL"] == DBNull.Value ? null : dr["DUZELTMEYAPANKUL"].ToString().ConvertToTurkish(),
                            DUZELTMETARIHI = dr["DUZELTMETARIHI"] == DBNull.Value ? nullDate : (DateTime?)dr["DUZELTMETARIHI"],
                            YEDEK1 = dr["YEDEK1"] == DBNull.Value ? null : dr["YEDEK1"].ToString().ConvertToTurkish(),
                            YEDEK2 = dr["YEDEK2"] == DBNull.Value ? null : dr["YEDEK2"].ToString().ConvertToTurkish(),
                            YEDEK3 = dr["YEDEK3"] == DBNull.Value ? nullInt : Convert.ToInt32(dr["YEDEK3"]),
                            YEDEK4 = dr["YEDEK4"] == DBNull.Value ? nullInt : Convert.ToInt32(dr["YEDEK4"]),
                            YEDEK5 = dr["YEDEK5"] == DBNull.Value ? nullFloat : (float?)Convert.ToSingle(dr["YEDEK5"]),
                            YEDEK6 = dr["YEDEK6"] == DBNull.Value ? nullFloat : (float?)Convert.ToSingle(dr["YEDEK6"]),
                            YEDEK7 = dr["YEDEK7"] == DBNull.Value ? nullDate : (DateTime?)dr["YEDEK7"],
                            YEDEK8 = dr["YEDEK8"] == DBNull.Value ? nullDate : (DateTime?)dr["YEDEK8"],
                            YEDEK9 = dr["YEDEK9"] == DBNull.Value ? null : dr["YEDEK9"].ToString().ConvertToTurkish(),
                            YEDEK10 = dr["YEDEK10"] == DBNull.Value ? null : dr["YEDEK10"].ToString().ConvertToTurkish(),
                            PROFILEID = (byte?)(dr["PROFILEID"] == DBNull.Value ? 0 : Convert.ToByte(dr["PROFILEID"])),
                            XSLTVERI = dr["XSLTVERI"] == DBNull.Value ? nullBytes : (byte[])dr["XSLTVERI"],
                            XMLBYTES = dr["XMLBYTES"] == DBNull.Value ? null : (byte[])dr["XMLBYTES"],
                        };
                    }
                    dr.Close();
                    return result;
                }
                finally
                {
                    if (cn.State == ConnectionState.Open)
                    {
                        cn.Close();

                    }
                }
            }
        }

        /// <summary>
        /// Belirtilen tarih aralığı arasındaki E-Arşiv faturalarını listeler.
        /// Bu faturalar iptal veya yeni faturalar göndermeki için istenir.
        /// </summary>
        public static List<TBLEARSIVIVD> GetIVDEArchiveDocs(DateTime beginDate, DateTime endDate, int branch)
        {
            // Returns one TBLEARSIVIVD per row for the given date range and branch. The list is
            // empty, not null, when nothing matches. Whether STARTDATE and ENDDATE are inclusive
            // is decided by the query text. Errors propagate once the connection is closed.
            TBLEARSIVIVD arsivDoc = null;
            List<TBLEARSIVIVD> resultList = new List<TBLEARSIVIVD>();
            using (var cn = CreateConnection())
            {
                cn.Open();
                var cm = cn.CreateCommand();
                try
                {
                    cm.CommandText = SqlStrings.GetIVDEArchiveDocs;
                    var param = cm.CreateParameter();
                    param.ParameterName = "STARTDATE";
                    param.DbType = DbType.DateTime;
                    param.Value = beginDate;
                    cm.Parameters.Add(param);

                    param = cm.CreateParameter();
                    param.ParameterName = "ENDDATE";
                    param.DbType = DbType.DateTime;
                    param.Value = endDate;
                    cm.Parameters.Add(param);

                    param = cm.CreateParameter();
                    param.ParameterName = "SUBE_KODU";
                    param.DbType = DbType.Int32;
                    // branch is bound as a 32-bit value here, while the other queries in this
                    // class bind SUBE_KODU as 16-bit and it is read back below as Int16.
                    param.Value = branch;
                    cm.Parameters.Add(param);

                    FixCommand(cm);

                    var dr = cm.ExecuteReader(CommandBehavior.CloseConnection);
                    while (dr.Read())
                    {
                        // GIB_FATIRS_NO, UNVAN, VKNTCKN and TESISATNO use ToString without a
                        // DBNull check, so a null column becomes an empty string, not null. TARIH
                        // and GONDERIMSEKLI throw on null.
                        arsivDoc = new TBLEARSIVIVD
                        {
                            INCKEYNO = Convert.ToInt32(dr["INCKEYNO"]),
                            SUBE_KODU = Convert.ToInt16(dr["SUBE_KODU"]),
                            GIB_FATIRS_NO = dr["GIB_FATIRS_NO"].ToString(),
                            CARI_KODU = dr["CARI_KODU"] == DBNull.Value ? null : dr["CARI_KODU"].ToString().ConvertToTurkish(),
                            TARIH = (DateTime)dr["TARIH"],
                            UNVAN = dr["UNVAN"].ToString(),
                            VKNTCKN = dr["VKNTCKN"].ToString(),
                            GONDERIMSEKLI = Convert.ToByte(dr["GONDERIMSEKLI"]),
                            TESISATNO = dr["TESISATNO"].ToString(),
                            KAYITYAPANKUL = dr["KAYITYAPANKUL"] == DBNull.Value ? null : dr["KAYITYAPANKUL"].ToString().ConvertToTurkish(),
                            KAYITTARIHI = dr["KAYITTARIHI"] == DBNull.Value ? DateTime.MinValue : (DateTime)dr["KAYITTARIHI"],
                        };
                        resultList.Add(arsivDoc);
                    }
                    dr.Close();
                    return resultList;
                }
                finally
                {
                    if (cn.State == ConnectionState.Open)
                    {
                        cn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the key of the row with the given UUID and returns it as InckeyNo. -1 stands
        /// for no matching row, a DBNull key, or an error. ResultType is Success whenever the query
        /// ran, even with no match, so callers must check InckeyNo as well as ResultType. If
        /// several rows match, the last one read wins.
        /// </summary>
        public static GetEFaturaInckeyNoDbResult GetEFaturaInckeyNo(string uuid)
        {
            // The outer catch covers CreateConnection and Open, which run before the inner try, so
            // every failure becomes an Error result with InckeyNo -1.
            try
            {
                int inckeyno = -1;
                using (var cn = CreateConnection())
                {
                    cn.Open();
                    var cm = cn.CreateCommand();
                    try
                    {
                        cm.CommandText = SqlStrings.GetEFaturaInckeyNo;
                        var param = cm.CreateParameter();
                        param.ParameterName = "UUID";
                        param.DbType = DbType.String;
                        param.Value = uuid;
                        cm.Parameters.Add(param);

                        FixCommand(cm);
                        var dr = cm.ExecuteReader(CommandBehavior.CloseConnection);
                        while (dr.Read())
                        {
                            inckeyno = dr["INCKEYNO"] == DBNull.Value ? -1 : Convert.ToInt32(dr["INCKEYNO"]);
                        }

                        return new GetEFaturaInckeyNoDbResult
                        {
                            InckeyNo = inckeyno,
                            ResultType = DbResultType.Success
                        };
                    }
                    catch (Exception ex)
                    {
                        return new GetEFaturaInckeyNoDbResult { InckeyNo = -1, Message = ex.ToString(), ResultType = DbResultType.Error };
                    }
                    finally
                    {
                        if (cn.State == ConnectionState.Open)
                        {
                            cn.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return new GetEFaturaInckeyNoDbResult { InckeyNo = -1, Message = ex.ToString(), ResultType = DbResultType.Error };
            }
        }


        /// <summary>
        /// Returns true when the scalar result of the branch query is above zero. ExecuteScalar
        /// returns null when there are no rows, and Convert.ToInt32 turns that into 0, which gives
        /// false. On any exception it logs only the branch code, not the exception, and returns
        /// false, so false can mean no such branch or a failed query.
        /// </summary>
        public static bool BranchExists(short branchCode)
        {
            using (var cn = CreateConnection())
            {
                cn.Open();
                var cm = cn.CreateCommand();
                try
                {
                    cm.CommandText = SqlStrings.BranchExist;
                    var param = cm.CreateParameter();
                    param.ParameterName = "SUBE_KODU";
                    param.DbType = DbType.Int16;
                    param.Value = branchCode;
                    cm.Parameters.Add(param);
                    FixCommand(cm);

                    return Convert.ToInt32(cm.ExecuteScalar()) > 0;
                }
                catch (Exception)
                {
                    InsertLog($"Exception on checking branch code:{branchCode}");
                    return false;
                }
                finally
                {
                    if (cn.State == ConnectionState.Open)
                    {
                        cn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Returns whether the scalar result of a parameterless query is above zero. The query text
        /// depends on the provider: GetSKTSIhracatSql when the command is a
        /// System.Data.SqlClient.SqlCommand, and GetSKTSIhracatOra for any other provider. A
        /// failure logs a fixed message without the exception and returns false.
        /// </summary>
        public static bool GetSKTSIhracat()
        {
            using (var cn = CreateConnection())
            {
                cn.Open();
                var cm = cn.CreateCommand();
                try
                {
                    cm.CommandText = cm is System.Data.SqlClient.SqlCommand ? SqlStrings.GetSKTSIhracatSql : SqlStrings.GetSKTSIhracatOra;
                    // The provider-dependent queries here and in GetDorlevelCurrencyCode are the
                    // only ones that pass true as FixCommand's second argument.
                    FixCommand(cm, true);
                    
                    return Convert.ToInt32(cm.ExecuteScalar()) > 0;
                }
                catch (Exception)
                {
                    InsertLog("Exception on checking special code");
                    return false;
                }
                finally
                {
                    if (cn.State == ConnectionState.Open)
                    {
                        cn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Binds zarfId as ZARFID and returns true when the query's scalar result is above zero. An
        /// error logs a fixed message and returns false, which looks the same to the caller as no
        /// match.
        /// </summary>
        public static bool GetInvoiceWithSameUuid(string zarfId)
        {
            using (var cn = CreateConnection())
            {
                cn.Open();
                var cm = cn.CreateCommand();
                try
                {
                    cm.CommandText = SqlStrings.GetInvoiceWithSameUuid;
                    var param = cm.CreateParameter();
                    param.ParameterName = "ZARFID";
                    param.DbType = DbType.String;
                    param.Value = zarfId;
                    cm.Parameters.Add(param);
                    FixCommand(cm);

                    return Convert.ToInt32(cm.ExecuteScalar()) > 0;
                }
                catch (Exception)
                {
                    InsertLog("Exception on checking uuid");
                    return false;
                }
                finally
                {
                    if (cn.State == ConnectionState.Open)
                    {
                        cn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Returns BASAY for the given ISLETME_KODU as a string. It returns an empty string when no
        /// row matches, when the column is DBNull, or when an error is caught, and with several
        /// rows the last one wins. The connection is held in a plain variable instead of a using
        /// block, so the catch and finally test it for null before touching it.
        /// </summary>
        public static string GetMuhaPrmBasAy(int entityId)
        {
            DbConnection cn = null;
            string basAy = String.Empty;
            try
            {
                cn = CreateConnection();
                {
                    cn.Open();

                    var cm = cn.CreateCommand();
                    cm.CommandText = SqlStrings.GetMuhBasAy;
                    var param = cm.CreateParameter();
                    param.ParameterName = "ISLETME_KODU";
                    param.DbType = DbType.Int32;
                    param.Value = entityId;
                    cm.Parameters.Add(param);
                    FixCommand(cm);

                    var dr = cm.ExecuteReader(CommandBehavior.CloseConnection);
                    while (dr.Read())
                    {
                        basAy = dr["BASAY"] != DBNull.Value ? dr["BASAY"].ToString() : string.Empty;
                    }
                    dr.Close();

                }
                return basAy;
            }
            catch (Exception ex)
            {
                // The error is logged only while the connection is still open. A failure in
                // CreateConnection or Open leaves it null or closed, so the method returns without
                // writing any log entry.
                if (cn != null && cn.State == ConnectionState.Open)
                {
                    InsertLog($"Error on GetMuhBasAy:{ex}");
                }
            }
            finally
            {
                if (cn != null && cn.State == ConnectionState.Open)
                {
                    cn.Close();
                }
            }
            // This line is reached only after a caught exception. basAy is still empty unless a
            // row had already been read before the failure.
            return basAy;
        }

        /// <summary>
        /// Returns MINBASTAR as an int, or 0 when there is no row, when the value is DBNull, or
        /// when an error is caught. Logging follows the same open-connection condition as in
        /// GetMuhaPrmBasAy.
        /// </summary>
        public static int GetDevirsizYil()
        {
            DbConnection cn = null;
            int year = 0;
            try
            {
                cn = CreateConnection();
                {
                    cn.Open();

                    var cm = cn.CreateCommand();
                    cm.CommandText = SqlStrings.GetDevirsizYil;
                    FixCommand(cm);

                    var dr = cm.ExecuteReader(CommandBehavior.CloseConnection);
                    while (dr.Read())
                    {
                        year = dr["MINBASTAR"] != DBNull.Value ? Convert.ToInt32(dr["MINBASTAR"]) : 0;
                    }
                    dr.Close();

                }
                return year;
            }
            catch (Exception ex)
            {
                if (cn != null && cn.State == ConnectionState.Open)
                {
                    InsertLog($"Error on GetDevirsizYil:{ex}");
                }
            }
            finally
            {
                if (cn != null && cn.State == ConnectionState.Open)
                {
                    cn.Close();
                }
            }
            return year;
        }

        /// <summary>
        /// Maps currencyCode to the byte in NETSISCURRENCYCODE, using 255 as the value for no
        /// mapping. 255 is returned when no row matches, when the column is DBNull, or when
        /// anything throws, and failures are not logged. With several rows the last one wins.
        /// </summary>
        public static byte GetDorlevelCurrencyCode(string currencyCode)
        {
            byte result = 255;
            using (var cn = CreateConnection())
            {
                cn.Open();
                var cm = cn.CreateCommand();
                try
                {
                    // The SQL text is chosen by provider in the same way as in GetSKTSIhracat.
                    cm.CommandText = cm is System.Data.SqlClient.SqlCommand ? SqlStrings.GetDorlevelCurrencyCodeSql : SqlStrings.GetDorlevelCurrencyCodeOra;
                    var param = cm.CreateParameter();
                    param.ParameterName = "CURRENCYCODE";
                    param.DbType = DbType.String;
                    param.Value = currencyCode;
                    cm.Parameters.Add(param);
                    FixCommand(cm, true);

                    var dr = cm.ExecuteReader(CommandBehavior.CloseConnection);
                    while (dr.Read())
                    {
                        // A value outside 0–255, such as 300, makes Convert.ToByte throw
                        // OverflowException, and the bare catch below turns that into 255.
                        result = dr["NETSISCURRENCYCODE"] != DBNull.Value ? Convert.ToByte(dr["NETSISCURRENCYCODE"]) : (byte)255;
                    }
                    dr.Close();

                    return result;
                }
                catch 
                {
                    return 255;
                }
                finally
                {
                    if (cn.State == ConnectionState.Open)
                    {
                        cn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Inserts a line item on the caller's connection and transaction. It passes null as the
        /// key name and reads no parameter back, so unlike the other ...WithTransaction helpers it
        /// copies no generated key onto the object. Exceptions propagate to the caller.
        /// </summary>
        public static void InsertEFatYanitKalemWithTransaction(TBLEFATYANITKALEM efatYanitKalem, DbTransaction tr, DbConnection cn)
        {
            var cm = cn.CreateCommand();
            cm.Transaction = tr;
            cm.CommandText = SqlStrings.InsertEFatYanitKalem;
            efatYanitKalem.CreateParameters(cm, null);
            FixCommand(cm);
            cm.ExecuteNonQuery();
        }

        /// <summary>
        /// The line-item insert that InsertEnvelope uses for each entry of a response's
        /// TblEirsYanitKalems. It copies the generated key onto eirsYanitKalem.INCKEYNO, using 0
        /// when the returned value does not parse, and leaves commit, rollback and error handling
        /// to the caller.
        /// </summary>
        public static void InsertEIrsYanitKalemWithTransaction(TBLEIRSYANITKALEM eirsYanitKalem, DbTransaction tr, DbConnection cn)
        {
            var cm = cn.CreateCommand();
            cm.Transaction = tr;
            cm.CommandText = SqlStrings.InsertEIrsYanitKalem;
            var param = eirsYanitKalem.CreateParameters(cm, "INCKEYNO");
            FixCommand(cm);
            cm.ExecuteNonQuery();
            int INCKEYNO = 0;
            int.TryParse(param.Value.ToString(), out INCKEYNO);
            eirsYanitKalem.INCKEYNO = INCKEYNO;
        }

        /// <summary>
        /// Looks up the row for refZarfId, bound as UUID, and Sira, and returns its STRA_GCMIK as a
        /// double, passing OLCUBR and STOK_ADI out through the out parameters. No match or DBNull
        /// columns give 0 and empty strings, and with several rows the last one wins. C# requires
        /// both out parameters to be assigned on every return path, which is why the catch sets
        /// them too.
        /// </summary>
        public static double GetGcmikFromEIrsKalem(string refZarfId, int? Sira, out string olcuBr, out string stokIsim)
        {
            DbConnection cn = null;
            double gcmik = 0;
            string olcubr = String.Empty;
            string stokAdi = String.Empty;
            try
            {
                cn = CreateConnection();
                {
                    cn.Open();

                    var cm = cn.CreateCommand();
                    cm.CommandText = SqlStrings.GetGcmikFromEIrsKalem;
                    var param = cm.CreateParameter();
                    param.ParameterName = "UUID";
                    param.DbType = DbType.String;
                    param.Value = refZarfId;
                    cm.Parameters.Add(param);

                    param = cm.CreateParameter();
                    param.ParameterName = "SIRA";
                    param.DbType = DbType.Int16;
                    // Sira is an int? bound as a 16-bit parameter. When Sira has no value, the
                    // parameter's Value is null.
                    param.Value = Sira;
                    cm.Parameters.Add(param);
                    FixCommand(cm);

                    var dr = cm.ExecuteReader(CommandBehavior.CloseConnection);
                    while (dr.Read())
                    {
                        gcmik = dr["STRA_GCMIK"] == DBNull.Value ? 0 : Convert.ToDouble(dr["STRA_GCMIK"]);
                        olcubr = dr["OLCUBR"] == DBNull.Value ? String.Empty : dr["OLCUBR"].ToString();
                        stokAdi = dr["STOK_ADI"] == DBNull.Value ? String.Empty : dr["STOK_ADI"].ToString();
                    }
                    dr.Close();
                }
                // The out parameters are assigned from locals only after the reader has finished,
                // so callers never see values from a half-read row.
                olcuBr = olcubr;
                stokIsim = stokAdi;
                return gcmik;
            }
            catch (Exception ex)
            {
                // As in GetMuhaPrmBasAy, logging happens only while the connection is open. Either
                // way the caller gets 0 and empty strings, exactly as for no match.
                if (cn != null && cn.State == ConnectionState.Open)
                {
                    InsertLog($"Error on GetGcmikFromEIrsKalem:{ex}");
                }
                olcuBr = String.Empty;
                stokIsim = String.Empty;
                return 0;
            }
            finally
            {
                if (cn != null && cn.State == ConnectionState.Open)
                {
                    cn.Close();
                }
            }
        }

        /// <summary>
        /// Sets REFZARFID to referenceId on the response identified by yanitId, without an explicit
        /// transaction. Statement errors are logged with both ids and swallowed. Errors from
        /// CreateConnection or Open propagate.
        /// </summary>
        public static void UpdateYanitRefZarfId(string yanitId, string referenceId)
        {
            using (var cn = CreateConnection())
            {
                cn.Open();
                var cm = cn.CreateCommand();
                try
                {
                    cm.CommandText = SqlStrings.UpdateYanitRefZarfId;

                    var param = cm.CreateParameter();
                    param.ParameterName = "REFZARFID";
                    param.DbType = DbType.String;
                    param.Value = referenceId;
                    cm.Parameters.Add(param);

                    param = cm.CreateParameter();
                    param.ParameterName = "YANITID";
                    param.DbType = DbType.String;
                    param.Value = yanitId;
                    cm.Parameters.Add(param);

                    FixCommand(cm);
                    cm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    InsertLog(new TBLEFATURALOG { 
                        INFOLOG = $"{referenceId}-{yanitId} Exception on UpdateYanitRefZarfId:{ex} ", 
                        TARIH = DateTime.Now });
                }
                finally
                {
                    if (cn.State == ConnectionState.Open)
                    {
                        cn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Sets Response state of TBLEFATZARF  DURUM column
        /// </summary>
        public static void UpdateZarfDurum(string responseCode, string responseDesc, string referenceID)
        {
            // Writes responseCode into DURUM and responseDesc into ACIKLAMA on the envelope whose
            // ZARFID equals referenceID. Statement errors are logged with the id and code and not
            // rethrown.
            using (var cn = CreateConnection())
            {
                cn.Open();
                var cm = cn.CreateCommand();
                try
                {
                    cm.CommandText = SqlStrings.UpdateZarfDurum;

                    var param = cm.CreateParameter();
                    param.ParameterName = "DURUM";
                    // DURUM is bound as a string here, but the envelope readers in this class read
                    // it back with Convert.ToInt16, so responseCode must be whole-number text
                    // within Int16 range for those reads to succeed.
                    param.DbType = DbType.String;
                    param.Value = responseCode;
                    cm.Parameters.Add(param);

                    param = cm.CreateParameter();
                    param.ParameterName = "ACIKLAMA";
                    param.DbType = DbType.String;
                    param.Value = responseDesc;
                    cm.Parameters.Add(param);

                    param = cm.CreateParameter();
                    param.ParameterName = "ZARFID";
                    param.DbType = DbType.String;
                    param.Value = referenceID;
                    cm.Parameters.Add(param);

                    FixCommand(cm);
                    cm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    InsertLog(new TBLEFATURALOG
                    {
                        INFOLOG = $"{referenceID}-{responseCode} Exception on UpdateZarfDurum:{ex} ",
                        TARIH = DateTime.Now
                    });
                }
                finally
                {
                    if (cn.State == ConnectionState.Open)
                    {
                        cn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Stamps GUNCELLEMETARIHI with the local DateTime.Now on the envelope whose ZARFID equals
        /// referenceID, without an explicit transaction. Failures are logged with the id and
        /// swallowed. The envelope readers return this column as null while it is DBNull.
        /// </summary>
        public static void UpdateZarfGuncellemeTarihi(string referenceID)
        {
            using (var cn = CreateConnection())
            {
                cn.Open();
                var cm = cn.CreateCommand();
                try
                {
                    cm.CommandText = SqlStrings.UpdateZarfGuncellemeTarihi;

                    var param = cm.CreateParameter();
                    param.ParameterName = "GUNCELLEMETARIHI";
                    param.DbType = DbType.DateTime;
                    param.Value = DateTime.Now;
                    cm.Parameters.Add(param);

                    param = cm.CreateParameter();
                    param.ParameterName = "ZARFID";
                    param.DbType = DbType.String;
                    param.Value = referenceID;
                    cm.Parameters.Add(param);

                    FixCommand(cm);
                    cm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    InsertLog(new TBLEFATURALOG { INFOLOG = $"{referenceID}- Exception on UpdateZarfGuncellemeTarihi:{ex} ", TARIH = DateTime.Now });
                }
                finally
                {
                    if (cn.State == ConnectionState.Open)
                    {
                        cn.Close();
                    }
                }
            }
        }
    }
}
