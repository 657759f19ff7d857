/*
 * Queues invoice header entities in memory and writes them, with their line and note children, to
 * the database in one pass. Callers fill the queue with AddEIrsMas, then call either Save, which
 * opens its own connection and transaction, or SaveWithTransaction, which runs on a command the
 * caller already owns. For each header the insert runs first, and the key the database generates
 * comes back through the INCKEYNO parameter. That key is copied into every child before the
 * children are inserted, and then ExecuteExternalSqls runs for the header. The queue is cleared
 * only once every row has been written.
 */
using Dorlevel.EFatura.DataObjects.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;

namespace Dorlevel.EFatura.DataObjects.Repository
{
    [ComVisible(true)]
    public class EIrsMasRepository : BaseRepository
    {
        /// <summary>
        /// Pending headers shared by both save methods. A save empties it only after its loop
        /// finishes without an exception.
        /// </summary>
        private readonly List<TBLEIRSMAS> _eIrsMasList;

        public EIrsMasRepository()
        {
            _eIrsMasList = new List<TBLEIRSMAS>();
        }

        /// <summary>
        /// Only queues the entity, so nothing reaches the database until a save method runs. A null
        /// entry is accepted here and fails only when a save reaches it.
        /// </summary>
        public void AddEIrsMas(TBLEIRSMAS eirsmas)
        {
            _eIrsMasList.Add(eirsmas);
        }

        public void Save()
        {
            using (DbConnection conn = CreateConnection())
            {
                conn.Open();

                // One ReadCommitted transaction covers the whole queue, so a failure on any
                // header, child or external SQL undoes every row of the batch.
                using (DbTransaction tr = conn.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    try
                    {
                        // A single command is reused for all inserts. It must be enlisted in the
                        // transaction, or executing it on a connection with an open transaction
                        // fails.
                        DbCommand cmd = conn.CreateCommand();

                        cmd.Transaction = tr;

                        foreach (TBLEIRSMAS eirsmas in _eIrsMasList)
                        {
                            cmd.CommandText = SqlStrings.InsertEIrsMas;

                            // The returned parameter carries the generated header key back after
                            // ExecuteNonQuery.
                            var parIncKeyNo = eirsmas.CreateParameters(cmd, "INCKEYNO");

                            FixCommand(cmd);

                            cmd.ExecuteNonQuery();

                            int keyNo;
                            // For example, a returned value of 57 gives INCKEYNO 57. A value whose
                            // text does not parse, such as DBNull, leaves the key at 0.
                            int.TryParse(parIncKeyNo.Value.ToString(), out keyNo);
                            eirsmas.INCKEYNO = keyNo;

                            // Children receive the header key before their own insert, because
                            // their EIRSMASINC column links them to the header. A null collection
                            // is skipped.
                            if (eirsmas.TblEirsKalems != null)
                            {
                                foreach (TBLEIRSKALEM tblEirsKalem in eirsmas.TblEirsKalems)
                                {
                                    tblEirsKalem.EIRSMASINC = eirsmas.INCKEYNO;

                                    cmd.CommandText = SqlStrings.InsertEIrsKalem;

                                    tblEirsKalem.CreateParameters(cmd);

                                    FixCommand(cmd);

                                    cmd.ExecuteNonQuery();
                                }
                            }

                            if (eirsmas.TblEirsNotes != null)
                            {
                                foreach (TBLEIRSNOTES tblEirsNote in eirsmas.TblEirsNotes)
                                {
                                    tblEirsNote.EIRSMASINC = eirsmas.INCKEYNO;

                                    cmd.CommandText = SqlStrings.InserEIrsNote;

                                    tblEirsNote.CreateParameters(cmd);

                                    FixCommand(cmd);

                                    cmd.ExecuteNonQuery();
                                }
                            }

                            // Runs after the header and all its children, on the same command, so
                            // it stays inside the batch transaction.
                            ExecuteExternalSqls(cmd, eirsmas);
                        }

                        tr.Commit();

                        // Clearing only after Commit leaves a failed batch queued, so Save can be
                        // called again with the same entities.
                        _eIrsMasList.Clear();
                    }
                    catch (Exception)
                    {
                        // The rollback undoes all headers written so far. The rethrow keeps the
                        // original exception and stack for the caller.
                        tr.Rollback();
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
        }

        /// <summary>
        /// Hidden from COM because it takes a DbCommand. The caller supplies a command already
        /// bound to its connection and transaction, and remains responsible for commit, rollback
        /// and closing. The queue is cleared as soon as all rows have executed, before the caller
        /// commits.
        /// </summary>
        [ComVisible(false)]
        public void SaveWithTransaction(DbCommand cmd)
        {
            foreach (TBLEIRSMAS eirsmas in _eIrsMasList)
            {
                cmd.CommandText = SqlStrings.InsertEIrsMas;

                var parIncKeyNo = eirsmas.CreateParameters(cmd, "INCKEYNO");

                FixCommand(cmd);

                cmd.ExecuteNonQuery();

                int keyNo;
                int.TryParse(parIncKeyNo.Value.ToString(), out keyNo);
                eirsmas.INCKEYNO = keyNo;

                if (eirsmas.TblEirsKalems != null)
                {
                    foreach (TBLEIRSKALEM tblEirsKalem in eirsmas.TblEirsKalems)
                    {
                        tblEirsKalem.EIRSMASINC = eirsmas.INCKEYNO;

                        cmd.CommandText = SqlStrings.InsertEIrsKalem;

                        tblEirsKalem.CreateParameters(cmd);

                        FixCommand(cmd);

                        cmd.ExecuteNonQuery();
                    }
                }

                if (eirsmas.TblEirsNotes != null)
                {
                    foreach (TBLEIRSNOTES tblEirsNote in eirsmas.TblEirsNotes)
                    {
                        tblEirsNote.EIRSMASINC = eirsmas.INCKEYNO;

                        cmd.CommandText = SqlStrings.InserEIrsNote;

                        tblEirsNote.CreateParameters(cmd);

                        FixCommand(cmd);

                        cmd.ExecuteNonQuery();
                    }
                }

                ExecuteExternalSqls(cmd, eirsmas);
            }

            _eIrsMasList.Clear();
        }
    }
}
