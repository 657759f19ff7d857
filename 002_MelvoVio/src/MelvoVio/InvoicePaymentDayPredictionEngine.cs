/*
 * Predicts how many days an account will take to pay an invoice in full, by training regressions
 * in an embedded Python session on that account's past debits that are already cleared.
 * RunInvoicePaymentDayPrediction decodes the input and reads debit movements into a pandas frame
 * through a SQLAlchemy engine. It appends the invoice to predict as a marker row and one-hot
 * encodes the account's rows. It then scores a linear regression and a random forest on a
 * half-and-half split of cleared rows, refits the better one on all of them and writes its day
 * estimate into the shared result field.
 */
using System;
using System.Linq;
using Python.Runtime;

using System.Data.SqlClient;
using System.ServiceModel;

namespace MelvoVio
{
    #region InvoicePaymentDayPredictionEngine

    /// <summary>
    /// Runs one payment-day prediction per call. It starts the embedded Python runtime if needed
    /// and leaves it running for later calls.
    /// </summary>
    public class InvoicePaymentDayPredictionEngine : IDisposable
    {
        private bool isDisposed = false;
        /// <summary>
        /// Created once per instance and returned by the method; each call fills the fields of this
        /// same object rather than building a new result.
        /// </summary>
        public BriraRia.FaturaVadeResult fAIResult;
        

        /// <summary>
        /// The finalizer passes false, so only cleanup that needs no managed objects would run;
        /// Dispose() suppresses this path.
        /// </summary>
        ~InvoicePaymentDayPredictionEngine()
        {
            Dispose(false);
        }

        public InvoicePaymentDayPredictionEngine()
        {
            fAIResult = new BriraRia.FaturaVadeResult();
        }

        /// <summary>
        /// The input is Base64-encoded JSON, and cx supplies the database name, branch and business
        /// code used in the query. On success the day estimate is returned as text in
        /// fResultObject. On failure an error code and message are set on the result field and the
        /// exception is rethrown, so the caller gets both.
        /// </summary>
        public BriraRia.FaturaVadeResult RunInvoicePaymentDayPrediction(string pInvoicePaymentDayPredictionInput, BriraRia.NetContextInfo cx)
        {
            try
            {
                // Initialization happens once per process. BeginAllowThreads releases the
                // interpreter lock held by the initializing thread, so every later Python call
                // must take it again through Py.GIL.
                if (!PythonEngine.IsInitialized)
                {
                    PythonEngine.Initialize();
                    PythonEngine.BeginAllowThreads();
                }

                // The string is Base64-decoded before JSON deserialisation, so a malformed input
                // fails here, before any Python or database work, and reaches the outer handler.
                PythonFaturaVadeGunuTahminInput _input = BriraRia.JSonSerializer<PythonFaturaVadeGunuTahminInput>.DeSerialize(BriraRia.UtiliyExtentions.Base64Decode(pInvoicePaymentDayPredictionInput));

                // All Python work runs while holding the interpreter lock. The scope holds df,
                // engine and the models and is discarded at the end of the call, so no data
                // carries over between predictions.
                using (Py.GIL())
                {
                    using (PyModule scope = Py.CreateScope())
                    {
                        // db supplies the provider, the null-function name and connection text;
                        // the query itself runs through the Python engine, not through db.
                        using (BriraRia.NetDB db = new BriraRia.NetDB(cx, Utils.DorlevelDetails.ConnectionString))
                        {
                            //----------BEGIN PYTHON INIT----------
                            try
                            {
                                // A missing Python package fails in this block and is reported
                                // with code 6628 before the exception is rethrown.
                                scope.Exec("import pandas as pd");
                                scope.Exec("import numpy as np"); 
                                scope.Exec("import pyodbc as odbc");
                                scope.Exec("from sqlalchemy.engine.url import URL");
                                scope.Exec("from sqlalchemy import create_engine");
                                scope.Exec("import sklearn.metrics as mt");
                                scope.Exec("from sklearn.linear_model import LinearRegression");
                                scope.Exec("from sklearn.ensemble import RandomForestRegressor");
                                scope.Exec("from sklearn.model_selection import train_test_split");
                            }
                            catch (Exception e)
                            {
                                fAIResult.fErrorCode = 6628;
                                fAIResult.fErrorMessage = e.Message;
                                throw;
                            }

                            //----------END PYTHON INIT----------

                            //----------BEGIN PYTHON CONNECTION----------
                            try
                            {
                                // Points the Python engine at the company database named in cx,
                                // whether the stored string names DORLEVEL or master.
                                scope.Exec("engine = create_engine(" + db.GetPythonConnectionString(Utils.DorlevelDetails.ConnectionString).Replace("DATABASE=DORLEVEL", "DATABASE=" + cx.DbName).Replace("DATABASE=master", "DATABASE=" + cx.DbName) + ")");
                            }
                            catch (Exception e)
                            {
                                // The outer handler keeps this code, because it only overwrites
                                // when the message is still empty.
                                fAIResult.fErrorCode = 7222;
                                fAIResult.fErrorMessage = e.Message;
                                throw;
                            }

                            scope.Eval("engine");
                            //---------- END PYTHON CONNECTION ----------
                            scope.Exec("pd.set_option('display.float_format', lambda x: '%.0f' % x)");//float değerlerin küsüratlarını gideriyor.

                            string vFieldTamOdemeVadeGun = "", vFieldBelgeVadeGun = "";
                            // Day differences are written per provider: SQL Server uses DATEDIFF
                            // in days, the other branch subtracts truncated dates. For an invoice
                            // dated on the 1st that is closed by a credit on the 31st of the same
                            // month, both give 30.
                            if (db.DbProvider == BriraRia.DorlevelDBProvider.MsSql)
                            {
                                // MAX over the joined credit rows takes the latest closing payment
                                // date; a debit with no matched credit gets 0 from the null
                                // function.
                                vFieldTamOdemeVadeGun = db.DbNullKey() + "(DATEDIFF(D,CH_B.TARIH,MAX(CH_A.TARIH)),0)";
                                vFieldBelgeVadeGun = "DATEDIFF(d, CH_B.TARIH, CH_B.VADE_TARIHI)";
                            }
                            else
                            {
                                vFieldTamOdemeVadeGun = db.DbNullKey() + "((TRUNC(MAX(CH_A.TARIH)) - TRUNC(CH_B.TARIH)),0)";
                                vFieldBelgeVadeGun = "(TRUNC(CH_B.VADE_TARIHI) - TRUNC(CH_B.TARIH))";
                            }

                            // The columns are categorised later by position, so CARI_KOD,
                            // PLASIYER_KODU, PROJE_KODU and HAREKET_TURU must stay the only text
                            // columns and stay in this order. TAM_ODEME_VADEGUN is 0 unless the
                            // balance is fully closed. BELGE_VADEGUN is the days from the invoice to its due date,
                            // as the input's fBelgeVadeGun.
                            string vSQL = "SELECT CH_B.CARI_KOD,CH_B.INC_KEY_NUMBER,CH_B.BORC, " + db.DbNullKey() + "(CH_B.PLASIYER_KODU,'BOS') PLASIYER_KODU, " + db.DbNullKey() + "(CH_B.PROJE_KODU,'BOS') PROJE_KODU, CH_B.DOVIZ_TURU, CH_B.HAREKET_TURU, " + vFieldBelgeVadeGun + " BELGE_VADEGUN,CH_B.BORC-CH_B.KAPATILMIS_TUTAR BAKIYE,(CASE WHEN CH_B.BORC-CH_B.KAPATILMIS_TUTAR=0 THEN " + vFieldTamOdemeVadeGun + " ELSE 0 END) TAM_ODEME_VADEGUN "; //--non cleared invoices are not used to train model
                            vSQL += " FROM TBLCAHAR CH_B ";
                            vSQL += " LEFT OUTER JOIN TBLOZELHESAP OZ ON OZ.BORCNO=CH_B.INC_KEY_NUMBER";
                            vSQL += " LEFT OUTER JOIN TBLCAHAR CH_A ON OZ.ALACAKNO=CH_A.INC_KEY_NUMBER";
                            vSQL += " INNER JOIN TBLCASABIT CS ON CS.CARI_KOD=CH_B.CARI_KOD";
                            // Only debit rows of accounts whose HESAPTUTMASEKLI is 'K' are read.
                            // The null function lets NULL compare as db's null literal instead of
                            // dropping out of the comparison.
                            vSQL += " WHERE CH_B.BORC>0 AND " + db.DbNullKey() + "(CS.HESAPTUTMASEKLI, " + db.DbNullValueStr() + ") = 'K' ";
                            // With fSubelerDahil false only the caller's branch is read. With it
                            // true and fMerkezIsletme false, every branch of the caller's business
                            // is read. With both true no branch filter is added.
                            if (_input.fSubelerDahil == false)
                            {
                                vSQL += " AND CH_B.SUBE_KODU=" + cx.BranchId.ToString();

                            }
                            else
                            {
                                if (_input.fMerkezIsletme == false)//işletme subeleri hariç
                                {
                                    vSQL += " AND CH_B.SUBE_KODU IN(SELECT SUBE_KODU FROM TBLSUBELER WHERE ISLETME_KODU=" + cx.IsletmeKodu.ToString() + ")";
                                }
                            }
                            // GROUP BY lists every column that is not aggregated, CH_B.TARIH
                            // included, so MAX(CH_A.TARIH) collapses the joined credit rows to one
                            // row per debit.
                            vSQL += " GROUP BY CH_B.CARI_KOD,CH_B.INC_KEY_NUMBER,CH_B.TARIH,CH_B.BORC, " + db.DbNullKey() + "(CH_B.PLASIYER_KODU,'BOS'), " + db.DbNullKey() + "(CH_B.PROJE_KODU,'BOS'), CH_B.DOVIZ_TURU, CH_B.HAREKET_TURU," + vFieldBelgeVadeGun + ",CH_B.BORC-CH_B.KAPATILMIS_TUTAR ";
                            vSQL += " ORDER BY CH_B.INC_KEY_NUMBER";

                            // The SQL is spliced into a double-quoted Python string, so it must
                            // contain no double quotes; its literals use single quotes.
                            scope.Exec("df=pd.read_sql(\"" + vSQL + "\", engine)");

                            // Text values are passed in as Python variables instead of being
                            // spliced into code, and null becomes an empty string.
                            scope.Set("pCariKodu", _input.fCariKodu ?? "");
                            scope.Set("pPlasiyer", _input.fPlasiyer ?? "");
                            scope.Set("pProje", _input.fProje ?? "");
                            // Builds the row to predict with the query's columns. INC_KEY_NUMBER
                            // -1 marks it for later selection, and TAM_ODEME_VADEGUN 0 is a
                            // placeholder. BAKIYE is absent, so after concatenation it is NaN and
                            // never matches the BAKIYE == 0 training filter. The invariant culture
                            // writes 1234.5 rather than 1234,5 into the Python code.
                            scope.Exec("data =[{ 'CARI_KOD':pCariKodu, 'INC_KEY_NUMBER': -1, 'BORC':"+ _input.fBorc.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", 'PLASIYER_KODU':pPlasiyer, 'PROJE_KODU':pProje, 'DOVIZ_TURU':"+ _input.fDovizTipi.ToString() + ", 'HAREKET_TURU':'B', 'BELGE_VADEGUN':"+ _input.fBelgeVadeGun.ToString() + ", 'TAM_ODEME_VADEGUN':0}]");
                            scope.Exec("dfTahminEdilecek = pd.DataFrame(data)");
                            scope.Exec("dfRScore=df");

                            // Concatenating before encoding gives the new row the same dummy
                            // columns as the history, so the training and prediction frames line
                            // up.
                            scope.Exec("df = pd.concat([df, dfTahminEdilecek], axis = 0)");
                            // Only the requested account's rows are kept, so the model learns from
                            // that account alone. If the account has no cleared rows, the split
                            // below raises and the call ends in the outer handler.
                            scope.Exec("dfCari=df.loc[(df['CARI_KOD'] == pCariKodu)]");

                            scope.Exec("dfCari['PLASIYER_KODU'] = dfCari['PLASIYER_KODU'].replace('', 'BOS', regex = True)");

                            // Marking these four columns as category lets select_dtypes find them;
                            // the four appends below expect exactly four category columns.
                            scope.Exec("dfCari['CARI_KOD'] = dfCari['CARI_KOD'].astype('category')");
                            scope.Exec("dfCari['PLASIYER_KODU'] = dfCari['PLASIYER_KODU'].astype('category')");
                            scope.Exec("dfCari['PROJE_KODU'] = dfCari['PROJE_KODU'].astype('category')");
                            scope.Exec("dfCari['HAREKET_TURU'] = dfCari['HAREKET_TURU'].astype('category')");

                            scope.Exec("kategori =[]");
                            scope.Exec("kategorik = dfCari.select_dtypes(include =['category'])");
                            scope.Exec("kategori.append(kategorik.columns[0])");
                            scope.Exec("kategori.append(kategorik.columns[1])");
                            scope.Exec("kategori.append(kategorik.columns[2])");
                            scope.Exec("kategori.append(kategorik.columns[3])");

                            // drop_first removes one level per column: three plasiyer codes give
                            // two indicator columns. CARI_KOD has a single level after the account
                            // filter, so it yields no column at all.
                            scope.Exec("dfCari = pd.get_dummies(dfCari, columns = kategori, drop_first = True)");

                            // Only fully cleared debits have a real TAM_ODEME_VADEGUN, so only
                            // they train the model. The identifier and balance are dropped so they
                            // are not used as features.
                            scope.Exec("X_train = dfCari.loc[(dfCari['BAKIYE'] == 0)]");
                            scope.Exec("Y_train = X_train.loc[:, ['TAM_ODEME_VADEGUN']]");
                            scope.Exec("X_train = X_train.drop(columns = 'TAM_ODEME_VADEGUN')");
                            scope.Exec("X_train = X_train.drop(columns = 'INC_KEY_NUMBER')");
                            scope.Exec("X_train = X_train.drop(columns = 'BAKIYE')");

                            // Half the cleared rows fit each candidate and the other half score
                            // it. For example, 10 cleared rows give 5 to fit and 5 to score, and
                            // random_state 42 makes the split repeatable.
                            scope.Exec("X_trainR2,X_testR2,Y_trainR2, Y_testR2 = train_test_split(X_train, Y_train, test_size = 0.5, random_state = 42)");
                            scope.Exec("lrR2 = LinearRegression()");
                            scope.Exec("lrR2.fit(X_trainR2, Y_trainR2)");
                            scope.Exec("tahminR2 = lrR2.predict(X_testR2)");
                            scope.Exec("Y_testR2['GunLineer'] = tahminR2");
                            scope.Exec("R2Lineer=mt.r2_score(Y_testR2['TAM_ODEME_VADEGUN'], Y_testR2['GunLineer'])");
                            dynamic vR2Lineer = scope.Eval("R2Lineer");

                            scope.Exec("regressorR2 = RandomForestRegressor(n_estimators=10, random_state=0)");//random_state=0 her çalıştığında aynı sonucu verir.. (Mod)
                            scope.Exec("regressorR2.fit(X_trainR2, Y_trainR2)");
                            scope.Exec("tahminR2 = regressorR2.predict(X_testR2)");
                            scope.Exec("Y_testR2['GunForest'] = tahminR2");
                            scope.Exec("R2Forest=mt.r2_score(Y_testR2['TAM_ODEME_VADEGUN'], Y_testR2['GunForest'])");
                            dynamic vR2Forest = scope.Eval("R2Forest");

                            // Selects the marker row and drops the same three columns as for
                            // training, so its feature columns match X_train.
                            scope.Exec("X_test = dfCari.loc[(dfCari['INC_KEY_NUMBER'] == -1)]");
                            // XSonuc refers to this same row frame, so the prediction columns
                            // added below land on the marker row.
                            scope.Exec("X_test_init = X_test");
                            scope.Exec("Y_test = X_test.loc[:, ['TAM_ODEME_VADEGUN']]");
                            scope.Exec("X_test = X_test.drop(columns = 'TAM_ODEME_VADEGUN')");
                            scope.Exec("X_test = X_test.drop(columns = 'INC_KEY_NUMBER')");
                            scope.Exec("X_test = X_test.drop(columns = 'BAKIYE')");
                           
                            scope.Exec("XSonuc= X_test_init");

                            // The linear model is chosen only on a strictly higher R² score; a tie
                            // goes to the forest. The winner is refitted on all cleared rows, not
                            // only the half used for scoring.
                            if (vR2Lineer > vR2Forest)
                            {
                                scope.Exec("lr = LinearRegression()");
                                scope.Exec("lr.fit(X_train, Y_train)");
                                scope.Exec("Y_test = lr.predict(X_test)");
                                scope.Exec("XSonuc['GunLineer']=Y_test");
                                // astype(int) truncates toward zero, so 12.8 days becomes 12 and
                                // -0.4 becomes 0.
                                scope.Exec("XSonuc['GunLineer'] = XSonuc['GunLineer'].astype(int)");                               
                                scope.Exec("XSonuc['Gun']=XSonuc['GunLineer']");
                            }
                            else
                            {
                                scope.Exec("regressor = RandomForestRegressor(n_estimators = 10, random_state = 0)");
                                scope.Exec("regressor.fit(X_train, Y_train)");
                                scope.Exec("XSonuc['GunForest'] = regressor.predict(X_test)");
                                scope.Exec("XSonuc['GunForest'] = XSonuc['GunForest'].astype(int)");                                
                                scope.Exec("XSonuc['Gun']=XSonuc['GunForest']");
                            }

                            dynamic pandaSonuc = scope.Eval("XSonuc");
                            // iterrows yields (index, row) pairs, and the Gun column is read from
                            // each row of XSonuc.
                            foreach (dynamic row in pandaSonuc.iterrows())
                            {
                                var vRowIndex = row[0];
                                var vResult = row[1]["Gun"];

                                fAIResult.fIsSuccess = true;
                                fAIResult.fResultObject = vResult;
                                // A value printed as 12.0 becomes '12' once '.0' is removed from
                                // its text.
                                fAIResult.fResultObject = fAIResult.fResultObject.ToString().Replace(".0", "");
                            }



                            return fAIResult;
                        }
                    }                  
                }
            }
            catch (Exception E)
            {
                // Keeps a more specific code set by an inner handler; only a failure that left no
                // message gets 6628.
                if (string.IsNullOrEmpty(fAIResult.fErrorMessage))
                {
                    fAIResult.fErrorCode = 6628;
                    fAIResult.fErrorMessage = E.Message;
                }
                throw;
            }
        }

        #region Implement IDisposable

        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization stops the finalizer from running a second cleanup after
            // explicit disposal.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
            }

            isDisposed = true;
        }

        #endregion

    }
    #endregion



}
