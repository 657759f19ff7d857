/*
 * Queues e-invoice master records in memory and writes each one, with its lines and their child
 * rows, to the database. AddEFatMas only appends to a list. Save opens its own connection and
 * read-committed transaction, while SaveWithTransaction runs the same insert sequence on a command
 * the caller has already bound to a transaction. For each master the master insert runs first, and
 * the key read back from it is copied into INCKEYNO. That key is then stamped as EFATMASINC on
 * every line, line tax, line note, line delivery, master tax and master note. The queue is cleared
 * only after the loop over all queued masters has finished without an exception.
 */
using Dorlevel.EFatura.DataObjects.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;

namespace Dorlevel.EFatura.DataObjects.Repository
{
    /// <summary>
    /// Exposed to COM; SaveWithTransaction alone is hidden from COM clients by its own attribute.
    /// </summary>
    [ComVisible(true)]
    public class EFatMasRepository : BaseRepository
    {
        /// <summary>
        /// Masters waiting to be written, shared by both save methods. They are emptied only after
        /// a full pass succeeds, so after an exception the same masters stay queued and a retry
        /// writes them again.
        /// </summary>
        private readonly List<TBLEFATMAS> _efatMasList;

        public EFatMasRepository()
        {
            _efatMasList = new List<TBLEFATMAS>();
        }

        /// <summary>
        /// Stores the reference as given, with no validation or duplicate check; adding the same
        /// object twice writes it twice.
        /// </summary>
        public void AddEFatMas(TBLEFATMAS efatmas)
        {
            _efatMasList.Add(efatmas);
        }

        /// <summary>
        /// Writes every queued master inside one transaction on a connection it opens itself.
        /// Either all masters and their children are committed, or any exception rolls back the
        /// whole batch and is rethrown. With an empty queue it only opens, commits an empty
        /// transaction and closes.
        /// </summary>
        public void Save()
        {
            using (var conn = CreateConnection())
            {
                conn.Open();
                using (var tran = conn.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    try
                    {
                        // One command, bound to the transaction, is reused for every insert; its
                        // CommandText is replaced before each insert, and CreateParameters and
                        // FixCommand run again each time.
                        var cmd = conn.CreateCommand();
                        cmd.Transaction = tran;
                        foreach (TBLEFATMAS efatmas in _efatMasList)
                        {
                            //önce master insert
                            cmd.CommandText = SqlStrings.InsertEFatMas;
                            // The object returned for INCKEYNO is kept so its Value can be read
                            // after the insert executes, giving the key the database assigned.
                            var inckeynoObj = efatmas.CreateParameters(cmd, "INCKEYNO");
                            FixCommand(cmd);
                            cmd.ExecuteNonQuery();
                            //IDENTITY değer alma
                            int inckeyno;
                            // If the value does not parse as an int, TryParse leaves inckeyno at
                            // 0, and every child row below is stamped with 0 instead of the save
                            // failing.
                            int.TryParse(inckeynoObj.Value.ToString(), out inckeyno);
                            efatmas.INCKEYNO = inckeyno;

                            //detayları insert et
                            if (efatmas.TblEfatKalems != null)
                            {
                                // Lines are inserted only after the master because each needs the
                                // master's key; every child row of a line below also takes
                                // EFATMASINC from the master, not from the line.
                                foreach (TBLEFATKALEM efatkul in efatmas.TblEfatKalems)
                                {
                                    efatkul.EFATMASINC = efatmas.INCKEYNO;
                                    // Over-long descriptions are cut only for non-SqlCommand
                                    // providers. A 2500-character ACIKLAMA becomes its first 1999
                                    // characters, one of exactly 2000 is left alone, and under
                                    // SqlCommand no length is changed.
                                    if (efatkul.ACIKLAMA != null && efatkul.ACIKLAMA.Length > 2000)
                                        if (!(cmd is System.Data.SqlClient.SqlCommand))
                                            efatkul.ACIKLAMA = efatkul.ACIKLAMA.Substring(0, 1999);

                                    cmd.CommandText = SqlStrings.InserEFatKalem;
                                    efatkul.CreateParameters(cmd);
                                    FixCommand(cmd);
                                    cmd.ExecuteNonQuery();

                                    //kalem ek taxleri
                                    if (efatkul.TblEfatKalemTaxes != null)
                                        if ((cmd is System.Data.SqlClient.SqlCommand) ? IfTableExists(SqlStrings.CheckTblEFatKalemTax) : IfTableExists(SqlStrings.CheckTblEFatKalemTaxOra))
                                            foreach (TBLEFATKALEMTAX t in efatkul.TblEfatKalemTaxes)
                                            {
                                                // Line taxes are written only when the list is
                                                // non-null and IfTableExists passes for the check
                                                // query chosen by provider: the plain one for
                                                // SqlCommand, the Ora one otherwise. If the check
                                                // fails, the taxes are skipped without an error.
                                                t.EFATMASINC = efatmas.INCKEYNO;
                                                cmd.CommandText = SqlStrings.InsertEFatKalemTax;
                                                t.CreateParameters(cmd);
                                                FixCommand(cmd);
                                                cmd.ExecuteNonQuery();
                                            }

                                    //kalem notes
                                    if (efatkul.TblEfatKalemNotes != null)
                                        if ((cmd is System.Data.SqlClient.SqlCommand) ? IfTableExists(SqlStrings.CheckTblEfatKalemNotes) : IfTableExists(SqlStrings.CheckTblEfatKalemNotesOra))
                                            foreach (TBLEFATKALEMNOTES n in efatkul.TblEfatKalemNotes)
                                            {
                                                n.EFATMASINC = efatmas.INCKEYNO;
                                                // Same cut as for ACIKLAMA: a NOTE longer than 2000
                                                // characters becomes 1999 characters, and only when
                                                // the command is not a SqlCommand.
                                                if (n.NOTE != null && n.NOTE.Length > 2000)
                                                    if (!(cmd is System.Data.SqlClient.SqlCommand))
                                                        n.NOTE = n.NOTE.Substring(0, 1999);
                                                cmd.CommandText = SqlStrings.InserEfatKalemNote;
                                                n.CreateParameters(cmd, "INCKEYNO");
                                                FixCommand(cmd);
                                                cmd.ExecuteNonQuery();
                                            }

                                    //kalem deliveries
                                    if (efatkul.EfatKalemDeliveries != null)
                                        if ((cmd is System.Data.SqlClient.SqlCommand) ? IfTableExists(SqlStrings.CheckTblEfatKalemDelivery) : IfTableExists(SqlStrings.CheckTblEfatKalemDeliveryOra))
                                            foreach (TBLEFATKALEMDELIVERY d in efatkul.EfatKalemDeliveries)
                                            {
                                                // Deliveries use the same provider-specific table
                                                // check as line taxes and notes, and are linked only
                                                // to the master's key.
                                                d.EFATMASINC = efatmas.INCKEYNO;
                                                cmd.CommandText = SqlStrings.InsertKalemDelivery;
                                                d.CreateParameters(cmd);
                                                FixCommand(cmd);
                                                cmd.ExecuteNonQuery();
                                            }
                                }
                            }
                            //master taxler
                            if (efatmas.TblEfatMasTaxes != null)
                                if ((cmd is System.Data.SqlClient.SqlCommand) ? IfTableExists(SqlStrings.CheckTblEFatMasTax) : IfTableExists(SqlStrings.CheckTblEFatMasTaxOra))
                                    foreach (TBLEFATMASTAX t in efatmas.TblEfatMasTaxes)
                                    {
                                        // Master taxes are inserted after all lines, under their
                                        // own table check.
                                        t.EFATMASINC = efatmas.INCKEYNO;
                                        cmd.CommandText = SqlStrings.InsertEFatMasTax;
                                        t.CreateParameters(cmd);
                                        FixCommand(cmd);
                                        cmd.ExecuteNonQuery();
                                    }
                            //TblEFATNotes
                            if (efatmas.TblEfatNotes != null)
                                foreach (TBLEFATNOTES tt in efatmas.TblEfatNotes)
                                {
                                    // Master notes, unlike the other child lists, are inserted
                                    // without a table-existence check.
                                    tt.EFATMASINC = efatmas.INCKEYNO;
                                    cmd.CommandText = SqlStrings.InserEfatNote;
                                    tt.CreateParameters(cmd);
                                    FixCommand(cmd);
                                    cmd.ExecuteNonQuery();
                                }

                            // Runs on the same command and transaction after all rows of this
                            // master, so whatever it executes is committed or rolled back together
                            // with them.
                            ExecuteExternalSqls(cmd, efatmas);
                        }

                        tran.Commit();
                        // Cleared only after Commit; an exception jumps to the catch and skips
                        // this, leaving the queue intact.
                        _efatMasList.Clear(); //clear out
                    }
                    catch (Exception)
                    {
                        // Rollback undoes every master and child written in this call, including
                        // earlier masters whose inserts had all succeeded.
                        tran.Rollback();
                        throw;
                    }
                    finally
                    {
                        // Runs on success and failure alike; the using block disposes the
                        // connection afterwards as well.
                        if (conn.State == ConnectionState.Open)
                            conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same insert sequence as Save on a command supplied by the caller, without
        /// opening, committing or rolling back anything. The caller owns the connection and
        /// transaction and decides whether the rows persist. Hidden from COM clients.
        /// </summary>
        [ComVisible(false)]
        public void SaveWithTransaction(DbCommand cmd)
        {
            foreach (TBLEFATMAS efatmas in _efatMasList)
            {
                cmd.CommandText = SqlStrings.InsertEFatMas;
                var inckeynoObj = efatmas.CreateParameters(cmd, "INCKEYNO");
                FixCommand(cmd);
                cmd.ExecuteNonQuery();
                int inckeyno;
                int.TryParse(inckeynoObj.Value.ToString(), out inckeyno);
                // Key read back the same way as in Save; a value that does not parse leaves 0.
                efatmas.INCKEYNO = inckeyno;

                if (efatmas.TblEfatKalems != null)
                {
                    foreach (TBLEFATKALEM efatkul in efatmas.TblEfatKalems)
                    {
                        efatkul.EFATMASINC = efatmas.INCKEYNO;
                        if (efatkul.ACIKLAMA != null && efatkul.ACIKLAMA.Length > 2000)
                            if (!(cmd is System.Data.SqlClient.SqlCommand))
                                efatkul.ACIKLAMA = efatkul.ACIKLAMA.Substring(0, 1999);

                        cmd.CommandText = SqlStrings.InserEFatKalem;
                        efatkul.CreateParameters(cmd);
                        FixCommand(cmd);
                        cmd.ExecuteNonQuery();

                        //kalem ek taxleri
                        if (efatkul.TblEfatKalemTaxes != null)
                        {
                            if ((cmd is System.Data.SqlClient.SqlCommand) ? IfTableExists(SqlStrings.CheckTblEFatKalemTax) : IfTableExists(SqlStrings.CheckTblEFatKalemTaxOra))
                                foreach (TBLEFATKALEMTAX t in efatkul.TblEfatKalemTaxes)
                                {
                                    t.EFATMASINC = efatmas.INCKEYNO;
                                    cmd.CommandText = SqlStrings.InsertEFatKalemTax;
                                    t.CreateParameters(cmd);
                                    FixCommand(cmd);
                                    cmd.ExecuteNonQuery();
                                }
                        }

                        //kalem notes
                        if (efatkul.TblEfatKalemNotes != null)
                        {
                            if ((cmd is System.Data.SqlClient.SqlCommand) ? IfTableExists(SqlStrings.CheckTblEfatKalemNotes) : IfTableExists(SqlStrings.CheckTblEfatKalemNotesOra))
                                foreach (TBLEFATKALEMNOTES n in efatkul.TblEfatKalemNotes)
                                {
                                    n.EFATMASINC = efatmas.INCKEYNO;
                                    if (n.NOTE != null && n.NOTE.Length > 2000)
                                        if (!(cmd is System.Data.SqlClient.SqlCommand))
                                            n.NOTE = n.NOTE.Substring(0, 1999);
                                    cmd.CommandText = SqlStrings.InserEfatKalemNote;
                                    n.CreateParameters(cmd, "INCKEYNO");
                                    FixCommand(cmd);
                                    cmd.ExecuteNonQuery();
                                }
                        }

                        //kalem deliveries
                        if (efatkul.EfatKalemDeliveries != null)
                            if ((cmd is System.Data.SqlClient.SqlCommand) ? IfTableExists(SqlStrings.CheckTblEfatKalemDelivery) : IfTableExists(SqlStrings.CheckTblEfatKalemDeliveryOra))
                                foreach (TBLEFATKALEMDELIVERY d in efatkul.EfatKalemDeliveries)
                                {
                                    d.EFATMASINC = efatmas.INCKEYNO;
                                    cmd.CommandText = SqlStrings.InsertKalemDelivery;
                                    // Unlike Save, deliveries here pass INCKEYNO to
                                    // CreateParameters.
                                    d.CreateParameters(cmd, "INCKEYNO");
                                    FixCommand(cmd);
                                    cmd.ExecuteNonQuery();
                                }
                    }
                }
                if (efatmas.TblEfatMasTaxes != null)
                {
                    if ((cmd is System.Data.SqlClient.SqlCommand) ? IfTableExists(SqlStrings.CheckTblEFatMasTax) : IfTableExists(SqlStrings.CheckTblEFatMasTaxOra))
                        foreach (TBLEFATMASTAX t in efatmas.TblEfatMasTaxes)
                        {
                            t.EFATMASINC = efatmas.INCKEYNO;
                            cmd.CommandText = SqlStrings.InsertEFatMasTax;
                            t.CreateParameters(cmd);
                            FixCommand(cmd);
                            cmd.ExecuteNonQuery();
                        }
                }

                if (efatmas.TblEfatNotes != null)
                {
                    foreach (TBLEFATNOTES n in efatmas.TblEfatNotes)
                    {
                        n.EFATMASINC = efatmas.INCKEYNO;
                        cmd.CommandText = SqlStrings.InserEfatNote;
                        n.CreateParameters(cmd);
                        FixCommand(cmd);
                        cmd.ExecuteNonQuery();
                    }
                }

                ExecuteExternalSqls(cmd, efatmas);
            }

            // Emptied before the caller commits, so if the caller later rolls back, these masters
            // are no longer queued here. An exception inside the loop skips this line and leaves
            // them queued.
            _efatMasList.Clear();//clear out
        }
    }
}
