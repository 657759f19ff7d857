/*
 * Predicts, for each customer's open debit rows, a whole-days value by running pandas and
 * scikit-learn code through embedded Python, then stores the predictions in TBLVADETAHMINRESULT.
 * RunPaymentDayPrediction decodes a Base64 JSON input and reads rows from the database into a
 * pandas frame. For each customer with both closed and open rows, it scores a linear model and a
 * random forest on the closed rows, then uses the better one to predict the open rows. The Python
 * engine is initialized once per process, and all Python work runs while the GIL is held. Failures
 * record an error code and message in fAIResult before the exception is rethrown.
 */
using BriraRia;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Linq;
using Python.Runtime;
using System.Data.OracleClient;
using RDotNet;
using static MelvoVio.Utils;
using System.Web.Script.Serialization;

namespace MelvoVio
{
    /// <summary>
    /// Callers read fAIResult after a failed RunPaymentDayPrediction to get the error code and
    /// message that were recorded before the exception was rethrown.
    /// </summary>
    public class PaymentDayPredictionEngine : IDisposable
    {
        private bool isDisposed = false;
        public DorlevelAIResult fAIResult;
        /// <summary>
        /// The finalizer passes false, and because Dispose(bool) releases nothing, it only sets
        /// isDisposed.
        /// </summary>
        ~PaymentDayPredictionEngine()
        {
            Dispose(false);
        }

        public PaymentDayPredictionEngine()
        {
           // fAIResult is created here so that every error path can write into it without a null
           // check.
           fAIResult = new DorlevelAIResult();
        }
        public void RunPaymentDayPrediction(string pPaymentDayPredictionInput, NetContextInfo cx)
        {
            try
            {
                // The engine is initialized only on first use in the process. BeginAllowThreads
                // releases the GIL that Initialize leaves with the calling thread, so that
                // Py.GIL() below can later be acquired from any thread.
                if (!PythonEngine.IsInitialized)
                {
                    PythonEngine.Initialize();
                    PythonEngine.BeginAllowThreads();
                }

                // The input is Base64 text holding JSON; only its fSubelerDahil and fMerkezIsletme
                // flags are used, to choose the branch filter of the query.
                PythonVadeGunuTahminInput fVadeGunuTahminInput = JSonSerializer<PythonVadeGunuTahminInput>.DeSerialize(UtiliyExtentions.Base64Decode(pPaymentDayPredictionInput));
                // The GIL stays held through the whole block, including the final database call.
                // The scope keeps Python variables such as engine, df and XFinalSonuc alive
                // between the separate Exec calls.
                using (Py.GIL())
                {
                    using (var scope = Py.CreateScope())
                    {
                        // lDb supplies the connection string and the provider that selects the SQL
                        // dialect, and it runs the final insert batch; it is disposed when the
                        // block ends.
                        using (var lDb = new NetDB(cx, DorlevelDetails.ConnectionString))
                        {
                            try
                            {
                                // If an import fails, code 6628 and the Python message are
                                // recorded and the exception is rethrown; the outer catch then
                                // keeps this message rather than overwriting it.
                                scope.Exec("import pandas as pd");
                                scope.Exec("import numpy as np");
                                scope.Exec("import pyodbc as odbc");
                                scope.Exec("from sqlalchemy.engine.url import URL");
                                scope.Exec("from sqlalchemy import create_engine");
                                scope.Exec("from sklearn.linear_model import LinearRegression");
                                scope.Exec("import sklearn.metrics as mt");
                                scope.Exec("from sklearn.model_selection import train_test_split");
                                scope.Exec("from sklearn.ensemble import RandomForestRegressor");
                            }
                            catch (Exception ex)
                            {
                                fAIResult.fErrorCode = 6628;
                                fAIResult.fErrorMessage = ex.Message;
                                throw;
                            }

                            try
                            {
                                // The Python engine connects to cx.DbName. Both DATABASE=DORLEVEL
                                // and DATABASE=master in the returned string are replaced with
                                // that name; for example, DATABASE=master becomes DATABASE=
                                // followed by cx.DbName. Replace is case-sensitive, so other
                                // spellings stay unchanged.
                                scope.Exec("engine = create_engine(" + lDb.GetPythonConnectionString(DorlevelDetails.ConnectionString).Replace("DATABASE=DORLEVEL", "DATABASE=" + cx.DbName).Replace("DATABASE=master", "DATABASE=" + cx.DbName) + ")");
                            }
                            catch (Exception ex)
                            {
                                fAIResult.fErrorCode = 7222;
                                fAIResult.fErrorMessage = ex.Message;
                                throw;
                            }

                            // A null user name becomes empty, and single quotes are doubled so the
                            // name fits inside a SQL string literal; for example, a'b becomes
                            // a''b.
                            string lUserName = (cx.UserName ?? "").Replace("'", "''");

                            // Earlier results for this company, branch and user are removed in the
                            // same batch as the inserts below, so the new rows replace them rather than add to them.
                            string lDeleteStmt = "DELETE FROM TBLVADETAHMINRESULT WHERE ISLETME_KODU=" + cx.IsletmeKodu.ToString() + " AND SUBE_KODU=" + cx.BranchId.ToString() + " AND KAYITYAPANKUL='" + lUserName + "'";

                            // This setting only changes how pandas prints floats; it does not
                            // round the stored values.
                            scope.Exec("pd.set_option('display.float_format', lambda x: '%.0f' % x)");
                            string lDateDiff = "";
                            string lSQLStr;
                            // Both dialects compute the same two day counts. BELGE_VADEGUN is the
                            // number of days from CH_B.TARIH to CH_B.VADE_TARIHI.
                            // TAM_ODEME_VADEGUN is the number of days from CH_B.TARIH to the
                            // latest linked CH_A.TARIH, wrapped in DbNullKey with 0. A row dated
                            // ten days before its VADE_TARIHI gets BELGE_VADEGUN 10.
                            if (lDb.DbProvider == DorlevelDBProvider.MsSql)
                            {
                                lSQLStr = lDb.DbNullKey() + "(DATEDIFF(D,CH_B.TARIH,MAX(CH_A.TARIH)),0)";
                                lDateDiff = "DATEDIFF(d, CH_B.TARIH, CH_B.VADE_TARIHI)";
                            }
                            else
                            {
                                lSQLStr = lDb.DbNullKey() + "((TRUNC(MAX(CH_A.TARIH)) - TRUNC(CH_B.TARIH)),0)";
                                lDateDiff = "(TRUNC(CH_B.VADE_TARIHI) - TRUNC(CH_B.TARIH))";
                            }

                            // These columns become the frame's columns. BAKIYE (BORC minus
                            // KAPATILMIS_TUTAR) separates closed rows from open rows,
                            // TAM_ODEME_VADEGUN is the training target, and INC_KEY_NUMBER
                            // identifies each row in the result.
                            lSQLStr = "SELECT CH_B.CARI_KOD,CH_B.INC_KEY_NUMBER,CH_B.BORC, CH_B.DOVIZ_TURU, CH_B.HAREKET_TURU, " + lDateDiff + " BELGE_VADEGUN,CH_B.BORC-CH_B.KAPATILMIS_TUTAR BAKIYE, " + lSQLStr + " TAM_ODEME_VADEGUN ";
                            lSQLStr += " FROM TBLCAHAR CH_B ";
                            lSQLStr += " INNER JOIN TBLCASABIT CS ON(CS.CARI_KOD = CH_B.CARI_KOD) ";
                            // The LEFT joins keep debit rows that have no linked row in
                            // TBLOZELHESAP, so open rows still appear and can be predicted.
                            lSQLStr += " LEFT OUTER JOIN TBLOZELHESAP OZ ON OZ.BORCNO=CH_B.INC_KEY_NUMBER";
                            lSQLStr += " LEFT OUTER JOIN TBLCAHAR CH_A ON OZ.ALACAKNO=CH_A.INC_KEY_NUMBER";
                            // Only rows with positive BORC, belonging to customers whose
                            // HESAPTUTMASEKLI equals 'K', are read; a missing HESAPTUTMASEKLI is
                            // replaced by DbNullValueStr before the comparison.
                            lSQLStr += " WHERE CH_B.BORC>0 AND " + lDb.DbNullKey() + "(CS.HESAPTUTMASEKLI," + lDb.DbNullValueStr() + ") = 'K' ";

                            // If fSubelerDahil is false, only the current branch is read. If it is
                            // true and fMerkezIsletme is false, every branch of cx.IsletmeKodu is
                            // read. If both are true, no branch filter is added.
                            if (!fVadeGunuTahminInput.fSubelerDahil)
                            {
                                lSQLStr += " AND CH_B.SUBE_KODU=" + cx.BranchId.ToString();
                            }
                            else
                            {
                                if (!fVadeGunuTahminInput.fMerkezIsletme)
                                {
                                    lSQLStr += " AND CH_B.SUBE_KODU IN(SELECT SUBE_KODU FROM TBLSUBELER WHERE ISLETME_KODU=" + cx.IsletmeKodu.ToString() + ")";
                                }
                            }
                            // The GROUP BY lists every non-aggregated selected expression, so
                            // MAX(CH_A.TARIH) is taken over all rows linked to each debit row.
                            lSQLStr += " GROUP BY CH_B.CARI_KOD,CH_B.INC_KEY_NUMBER,CH_B.TARIH,CH_B.BORC,CH_B.DOVIZ_TURU, CH_B.HAREKET_TURU," + lDateDiff + ",CH_B.BORC-CH_B.KAPATILMIS_TUTAR ";
                            // The row order fixes both the frame's default index, which later
                            // becomes SATIR_NO, and which rows the seeded train_test_split puts in
                            // each half.
                            lSQLStr += " ORDER BY CH_B.INC_KEY_NUMBER";

                            //1. adım
                            scope.Exec("df=pd.read_sql(\"" + lSQLStr + "\", engine)");

                            //2. adım
                            scope.Exec("TahminEdilecekler1=set(df.loc[(df['BAKIYE'] > 0)] ['CARI_KOD'])");
                            scope.Exec("TahminEdilecekler2=set(df.loc[(df['BAKIYE'] == 0)] ['CARI_KOD'])");
                            scope.Exec("CariList = TahminEdilecekler1.intersection(TahminEdilecekler2)");
                            // The type columns are made categorical on the whole frame, so every
                            // subset below shares the same codes.
                            scope.Exec("df['HAREKET_TURU'] = df['HAREKET_TURU'].astype('category')");
                            scope.Exec("df['DOVIZ_TURU'] = df['DOVIZ_TURU'].astype('category')");
                            // XFinalSonuc collects the predicted rows. If no customer qualifies,
                            // it stays empty and the batch below only deletes.
                            scope.Exec("XFinalSonuc = pd.DataFrame()");

                            string lForDongu;
                            // The loop is sent to Python as one source text. Each body line needs
                            // its leading tab to stay inside the loop, and the last line is left
                            // without a trailing newline.
                            lForDongu = "for CariKod in CariList:" + Environment.NewLine;
                            lForDongu += "\tX_train = df.loc[(df['BAKIYE'] == 0) & (df['CARI_KOD'] == CariKod)]" + Environment.NewLine;
                            lForDongu += "\tif len(X_train) < 2:" + Environment.NewLine;
                            lForDongu += "\t\tcontinue" + Environment.NewLine;
                            lForDongu += "\tY_train = X_train.loc[:, ['TAM_ODEME_VADEGUN']]" + Environment.NewLine;
                            // This split only scores the two models against each other. Each
                            // customer needs at least two fully paid invoices, because with one
                            // the training half is empty and train_test_split raises, so such
                            // customers are skipped above. The fixed random_state makes the model choice
                            // repeatable.
                            lForDongu += "\tX_trainR2, X_testR2, Y_trainR2, Y_testR2 = train_test_split(X_train, Y_train, test_size = 0.5, random_state = 42)" + Environment.NewLine;
                            lForDongu += "\tX_testR2_init = df.loc[(df['BAKIYE'] > 0) & (df['CARI_KOD'] == CariKod)]" + Environment.NewLine;

                            // Each subset contains only one CariKod, so after these two lines
                            // CARI_KOD is 0 in every row of that subset.
                            lForDongu += "\tX_testR2['CARI_KOD'] = X_testR2['CARI_KOD'].astype('category')" + Environment.NewLine;
                            lForDongu += "\tX_testR2['CARI_KOD'] = X_testR2['CARI_KOD'].cat.codes" + Environment.NewLine;

                            lForDongu += "\tX_testR2['HAREKET_TURU'] = X_testR2['HAREKET_TURU'].astype('category')" + Environment.NewLine;
                            lForDongu += "\tX_testR2['HAREKET_TURU'] = X_testR2['HAREKET_TURU'].cat.codes" + Environment.NewLine;

                            lForDongu += "\tX_testR2['DOVIZ_TURU'] = X_testR2['DOVIZ_TURU'].astype('category')" + Environment.NewLine;
                            lForDongu += "\tX_testR2['DOVIZ_TURU'] = X_testR2['DOVIZ_TURU'].cat.codes" + Environment.NewLine;

                            lForDongu += "\tX_trainR2['CARI_KOD'] = X_trainR2['CARI_KOD'].astype('category')" + Environment.NewLine;
                            lForDongu += "\tX_trainR2['CARI_KOD'] = X_trainR2['CARI_KOD'].cat.codes" + Environment.NewLine;

                            lForDongu += "\tX_trainR2['HAREKET_TURU'] = X_trainR2['HAREKET_TURU'].astype('category')" + Environment.NewLine;
                            lForDongu += "\tX_trainR2['HAREKET_TURU'] = X_trainR2['HAREKET_TURU'].cat.codes" + Environment.NewLine;

                            lForDongu += "\tX_trainR2['DOVIZ_TURU'] = X_trainR2['DOVIZ_TURU'].astype('category')" + Environment.NewLine;
                            lForDongu += "\tX_trainR2['DOVIZ_TURU'] = X_trainR2['DOVIZ_TURU'].cat.codes" + Environment.NewLine;

                            // The target is copied out before the columns are dropped. That leaves
                            // CARI_KOD, BORC, DOVIZ_TURU, HAREKET_TURU and BELGE_VADEGUN as
                            // features, in the same order for training and scoring.
                            lForDongu += "\tY_testR2 = X_testR2.loc[:, ['TAM_ODEME_VADEGUN']]" + Environment.NewLine;
                            lForDongu += "\tX_testR2 = X_testR2.drop(columns = 'TAM_ODEME_VADEGUN')" + Environment.NewLine;
                            lForDongu += "\tX_testR2 = X_testR2.drop(columns = 'INC_KEY_NUMBER')" + Environment.NewLine;
                            lForDongu += "\tX_testR2 = X_testR2.drop(columns = 'BAKIYE')" + Environment.NewLine;

                            lForDongu += "\tY_trainR2 = X_trainR2.loc[:, ['TAM_ODEME_VADEGUN']]" + Environment.NewLine;
                            lForDongu += "\tX_trainR2 = X_trainR2.drop(columns = 'TAM_ODEME_VADEGUN')" + Environment.NewLine;
                            lForDongu += "\tX_trainR2 = X_trainR2.drop(columns = 'INC_KEY_NUMBER')" + Environment.NewLine;
                            lForDongu += "\tX_trainR2 = X_trainR2.drop(columns = 'BAKIYE')" + Environment.NewLine;

                            // Both models train on one half of the closed rows and are scored by
                            // R2 against the other half's actual TAM_ODEME_VADEGUN.
                            lForDongu += "\tlrR2 = LinearRegression()" + Environment.NewLine;
                            lForDongu += "\tlrR2.fit(X_trainR2, Y_trainR2)" + Environment.NewLine;
                            lForDongu += "\ttahminR2 = lrR2.predict(X_testR2)" + Environment.NewLine;
                            lForDongu += "\tY_testR2['GunLineer'] = tahminR2" + Environment.NewLine;
                            lForDongu += "\tR2Lineer = mt.r2_score(Y_testR2['TAM_ODEME_VADEGUN'], Y_testR2['GunLineer'])" + Environment.NewLine;
                            // The scoring forest uses 10 trees and random_state 0, so its R2 is
                            // repeatable for the same input.
                            lForDongu += "\tregressorR2 = RandomForestRegressor(n_estimators = 10, random_state = 0)" + Environment.NewLine;
                            lForDongu += "\tregressorR2.fit(X_trainR2, Y_trainR2)" + Environment.NewLine;
                            lForDongu += "\ttahminR2 = regressorR2.predict(X_testR2)" + Environment.NewLine;
                            lForDongu += "\tY_testR2['GunForest'] = tahminR2" + Environment.NewLine;
                            lForDongu += "\tR2Forest = mt.r2_score(Y_testR2['TAM_ODEME_VADEGUN'], Y_testR2['GunForest'])" + Environment.NewLine;

                            //Tahminleme Süreci
                            lForDongu += "\t# Tahminleme Süreci" + Environment.NewLine;
                            // For the actual prediction, the model is trained on all of the
                            // customer's closed rows and predicts their open rows. X_test_init
                            // keeps the unencoded columns, including INC_KEY_NUMBER, which the
                            // insert needs.
                            lForDongu += "\tX_test = df.loc[(df['BAKIYE'] > 0) & (df['CARI_KOD'] == CariKod)]" + Environment.NewLine;
                            lForDongu += "\tX_train = df.loc[(df['BAKIYE'] == 0) & (df['CARI_KOD'] == CariKod)]" + Environment.NewLine;
                            lForDongu += "\tX_test_init = df.loc[(df['BAKIYE'] > 0) & (df['CARI_KOD'] == CariKod)]" + Environment.NewLine;

                            lForDongu += "\tX_test['CARI_KOD'] = X_test['CARI_KOD'].astype('category')" + Environment.NewLine;
                            lForDongu += "\tX_test['CARI_KOD'] = X_test['CARI_KOD'].cat.codes" + Environment.NewLine;

                            lForDongu += "\tX_test['HAREKET_TURU'] = X_test['HAREKET_TURU'].astype('category')" + Environment.NewLine;
                            lForDongu += "\tX_test['HAREKET_TURU'] = X_test['HAREKET_TURU'].cat.codes" + Environment.NewLine;

                            lForDongu += "\tX_test['DOVIZ_TURU'] = X_test['DOVIZ_TURU'].astype('category')" + Environment.NewLine;
                            lForDongu += "\tX_test['DOVIZ_TURU'] = X_test['DOVIZ_TURU'].cat.codes" + Environment.NewLine;

                            lForDongu += "\tX_train['CARI_KOD'] = X_train['CARI_KOD'].astype('category')" + Environment.NewLine;
                            lForDongu += "\tX_train['CARI_KOD'] = X_train['CARI_KOD'].cat.codes" + Environment.NewLine;

                            lForDongu += "\tX_train['HAREKET_TURU'] = X_train['HAREKET_TURU'].astype('category')" + Environment.NewLine;
                            lForDongu += "\tX_train['HAREKET_TURU'] = X_train['HAREKET_TURU'].cat.codes" + Environment.NewLine;

                            lForDongu += "\tX_train['DOVIZ_TURU'] = X_train['DOVIZ_TURU'].astype('category')" + Environment.NewLine;
                            lForDongu += "\tX_train['DOVIZ_TURU'] = X_train['DOVIZ_TURU'].cat.codes" + Environment.NewLine;
                            lForDongu += "\tY_test = X_test.loc[:, ['TAM_ODEME_VADEGUN']]" + Environment.NewLine;
                            lForDongu += "\tX_test = X_test.drop(columns = 'TAM_ODEME_VADEGUN')" + Environment.NewLine;
                            lForDongu += "\tX_test = X_test.drop(columns = 'INC_KEY_NUMBER')" + Environment.NewLine;
                            lForDongu += "\tX_test = X_test.drop(columns = 'BAKIYE')" + Environment.NewLine;

                            lForDongu += "\tY_train = X_train.loc[:, ['TAM_ODEME_VADEGUN']]" + Environment.NewLine;
                            lForDongu += "\tX_train = X_train.drop(columns = 'TAM_ODEME_VADEGUN')" + Environment.NewLine;
                            lForDongu += "\tX_train = X_train.drop(columns = 'INC_KEY_NUMBER')" + Environment.NewLine;
                            lForDongu += "\tX_train = X_train.drop(columns = 'BAKIYE')" + Environment.NewLine;

                            // The linear model is chosen only when its R2 is strictly higher; for
                            // example, 0.8 against 0.6 picks it, while a tie goes to the forest.
                            lForDongu += "\tXSonuc = X_test_init" + Environment.NewLine;
                            lForDongu += "\tif (R2Lineer > R2Forest):" + Environment.NewLine;
                            lForDongu += "\t\tlr = LinearRegression()" + Environment.NewLine;
                            lForDongu += "\t\tlr.fit(X_train, Y_train)" + Environment.NewLine;
                            lForDongu += "\t\tY_test = lr.predict(X_test)" + Environment.NewLine;
                            lForDongu += "\t\tXSonuc['Gun'] = Y_test" + Environment.NewLine;
                            lForDongu += "\telse:" + Environment.NewLine;
                            // This forest uses default settings without a random_state, so
                            // repeated runs on the same data can store different Gun values.
                            lForDongu += "\t\trfr = RandomForestRegressor()" + Environment.NewLine;
                            lForDongu += "\t\trfr.fit(X_train, Y_train)" + Environment.NewLine;
                            lForDongu += "\t\tY_testRFR = rfr.predict(X_test)" + Environment.NewLine;
                            lForDongu += "\t\tXSonuc['Gun'] = Y_testRFR" + Environment.NewLine;
                            // Each customer's open rows, together with their Gun column, are added
                            // to the running result.
                            lForDongu += "\tXFinalSonuc = XFinalSonuc.append(XSonuc)";

                            scope.Exec(lForDongu);
                            // Negative predictions are raised to 0; for example, -3.2 becomes 0.
                            // The column check covers an empty result that has no Gun column.
                            scope.Exec("if 'Gun' in XFinalSonuc.columns: XFinalSonuc.loc[XFinalSonuc['Gun'] < 0, 'Gun'] = 0");

                            // The frame comes back as a dynamic Python object, and it is iterated
                            // below while the GIL is still held.
                            dynamic finalsonuc  = scope.Eval("XFinalSonuc");

                            // The delete and all inserts go to the database as one BEGIN ... END
                            // batch in a single call.
                            string insertsqlstmt = (lDb.DbProvider == DorlevelDBProvider.MsSql ? "SET XACT_ABORT ON; BEGIN TRAN; " : "") + "BEGIN ";
                            insertsqlstmt += Environment.NewLine;
                            insertsqlstmt += lDeleteStmt + " ;";
                            foreach (var rows in finalsonuc.iterrows())
                            {
                                // rows[0] is the frame's index label, which is the row's position
                                // in the sorted query result. It is stored as SATIR_NO, and the
                                // values are concatenated into the SQL through their string form.
                                var satirNo = rows[0];
                                var gun = rows[1]["Gun"];
                                var incKeyNumber = rows[1]["INC_KEY_NUMBER"];
                                insertsqlstmt += Environment.NewLine;
                                insertsqlstmt += "INSERT INTO TBLVADETAHMINRESULT(ISLETME_KODU, SUBE_KODU, SATIR_NO, CARI_INCKEYNO, VADEGUN, KAYITYAPANKUL, KAYITTARIHI)";
                                insertsqlstmt += " VALUES(" + cx.IsletmeKodu.ToString() + "," + cx.BranchId.ToString() + "," + satirNo + "," + incKeyNumber + "," + gun + ",'" + lUserName + "'," + (lDb.DbProvider == DorlevelDBProvider.MsSql ? "GETDATE()" : "SYSDATE") + ") ;";
                            }
                            insertsqlstmt += Environment.NewLine;
                            // The block is closed, and on MsSql the transaction opened above is
                            // committed.
                            insertsqlstmt += "END;" + (lDb.DbProvider == DorlevelDBProvider.MsSql ? " COMMIT TRAN;" : "");

                            lDb.QueryExecute(insertsqlstmt, CommandType.Text);
                        }
                    }
                }

            }
            catch (Exception ex)
            {

                // A message already recorded by an inner catch is kept. Otherwise code 6628 and
                // this exception's message are stored. The exception is rethrown in both cases.
                if (string.IsNullOrEmpty(fAIResult.fErrorMessage))
                {
                    fAIResult.fErrorCode = 6628;
                    fAIResult.fErrorMessage = ex.Message;
                }
                throw;
            }

        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Nothing is released here; only isDisposed is set, and the Python engine stays
        /// initialized for later runs in the process.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
            }
            isDisposed = true;
        }     
    }
}
