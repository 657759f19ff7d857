/*
 * Computes RFM (recency, frequency, monetary) customer segments by running pandas and scikit-learn
 * code through pythonnet, then writes the results back to SQL Server. RunCustomerSegmentation_RFM
 * decodes the Base64 JSON input and reads sales lines into a DataFrame through a SQLAlchemy
 * engine. It scores each customer into quintiles, maps the scores to segment codes, and replaces
 * the caller's earlier rows in TBLMUSTERISEGMENTASYONRESULT within one transaction. On failure,
 * fAIResult receives an error code and message before the exception is rethrown.
 */
using System;
using System.Data;
using System.Linq;
using Python.Runtime;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Text.RegularExpressions;


namespace MelvoVio
{
    public class CustomerSegmentationEngine : IDisposable
    {
        private bool isDisposed = false;
        /// <summary>
        /// Holds the code and message of a failed run so the caller can read them after catching
        /// the rethrown exception.
        /// </summary>
        public BriraRia.DorlevelAIResult fAIResult;

        ~CustomerSegmentationEngine()
        {
            Dispose(false);
        }

        public CustomerSegmentationEngine()
        {
            this.fAIResult = new BriraRia.DorlevelAIResult();
        }

        public void RunCustomerSegmentation_RFM(string pCustomerSegmentationInput, BriraRia.NetContextInfo cx)
        {

            try
            {
                // The Python runtime is initialized only once per process; BeginAllowThreads
                // releases the GIL, so every later Python call must run inside Py.GIL().
                if (!PythonEngine.IsInitialized)
                {
                    PythonEngine.Initialize();
                    PythonEngine.BeginAllowThreads();
                }

                PythonMusteriSegmentasyonuInput pPythonMusteriSegmentasyonuInput = BriraRia.JSonSerializer<PythonMusteriSegmentasyonuInput>.DeSerialize(BriraRia.UtiliyExtentions.Base64Decode(pCustomerSegmentationInput));

                using (Py.GIL())
                {
                    using (PyModule scope = Py.CreateScope())
                    {

                        using (BriraRia.NetDB db = new BriraRia.NetDB(cx, Utils.DorlevelDetails.ConnectionString))
                        {

                            try
                            {
                                scope.Exec("import pandas as pd");
                                scope.Exec("import numpy as np");
                                scope.Exec("import pyodbc as odbc");
                                scope.Exec("from sqlalchemy.engine.url import URL");
                                scope.Exec("from sqlalchemy import create_engine");
                                scope.Exec("import datetime as dt ");
                                scope.Exec("from sklearn import preprocessing");
                            }
                            catch (Exception ex)
                            {
                                fAIResult.fErrorCode = 6628;
                                fAIResult.fErrorMessage = ex.Message;
                                throw;
                            }


                            // Builds the Python base date from fBazTar's year, month and day;
                            // Recency is counted in days back from this date.
                            scope.Exec("today_date = dt.datetime(" + pPythonMusteriSegmentasyonuInput.fBazTar.Year + "," + pPythonMusteriSegmentasyonuInput.fBazTar.Month + ", " + pPythonMusteriSegmentasyonuInput.fBazTar.Day + ")");

                            try
                            {
                                // Swaps DATABASE=DORLEVEL or DATABASE=master in the connection
                                // string for cx.DbName, so the query runs against the context's
                                // own database.
                                scope.Exec("engine = create_engine(" + db.GetPythonConnectionString(Utils.DorlevelDetails.ConnectionString).Replace("DATABASE=DORLEVEL", "DATABASE=" + cx.DbName).Replace("DATABASE=master", "DATABASE=" + cx.DbName) + ")");
                            }
                            catch (Exception ex)
                            {
                                fAIResult.fErrorCode = 7222;
                                fAIResult.fErrorMessage = ex.Message;
                                throw;
                            }

                            // Limits the delete to this company, branch and user, so only that
                            // user's earlier results are replaced; quotes in the user name are
                            // doubled for the SQL literal.
                            string lDeleteClause = "DELETE FROM TBLMUSTERISEGMENTASYONRESULT WHERE ISLETME_KODU=" + cx.IsletmeKodu.ToString() + " AND SUBE_KODU=" + cx.BranchId.ToString() + " AND KAYITYAPANKUL='" + (cx.UserName ?? "").Replace("'", "''") + "'";

                            scope.Exec("pd.set_option('display.float_format', lambda x: '%.0f' % x)");

                            string lQuery = "SELECT FISNO,STOK_KODU,STHAR_GCMIK AS MIKTAR, STHAR_TARIH,STHAR_NF FIYAT,STHAR_ACIKLAMA CARI_KODU FROM TBLSTHAR ST ";
                            lQuery += "INNER JOIN TBLCASABIT CS ON CS.CARI_KOD=ST.STHAR_ACIKLAMA  ";
                            lQuery += "INNER JOIN TBLSUBELER SB ON (ST.SUBE_KODU = SB.SUBE_KODU) ";
                            lQuery += "WHERE " + db.DbNullKey() + "(FISNO," + db.DbNullValueStr() + ")<>" + db.DbNullValueStr() + " AND STHAR_ACIKLAMA IS NOT NULL AND STHAR_FTIRSIP='1' ";

                            // With branches excluded, only the current branch is read; with
                            // branches included but fMerkezIsletme false, every branch of the
                            // IsletmeKodu is read; with both true, no branch filter is added.
                            if (!pPythonMusteriSegmentasyonuInput.fSubelerDahil)
                            {
                                lQuery += " AND ST.SUBE_KODU=" + cx.BranchId.ToString();
                            }
                            else if (!pPythonMusteriSegmentasyonuInput.fMerkezIsletme)
                            {
                                lQuery += " AND SB.ISLETME_KODU=" + cx.IsletmeKodu.ToString();
                            }

                            PyList lParams = new PyList();

                            if (pPythonMusteriSegmentasyonuInput.fKisitlar != null && pPythonMusteriSegmentasyonuInput.fKisitlar.Length > 0)
                            {
                                // The restrictions are " AND <column> <operator> <value>" conditions; each value goes to
                                // the query as a parameter, and text of any other form is refused.
                                Match lKisit = Regex.Match(pPythonMusteriSegmentasyonuInput.fKisitlar, @"^(\s*AND\s+([A-Za-z_][\w.]*)\s*(=|<>|<=|>=|<|>|LIKE)\s*('(?:[^']|'')*'|-?\d+(?:\.\d+)?))+\s*$", RegexOptions.IgnoreCase);
                                if (!lKisit.Success) throw new ArgumentException("fKisitlar");
                                // The repeated regex group keeps one capture per condition, with
                                // column, operator and value in groups 2, 3 and 4 at the same
                                // index. For example, " AND STOK_KODU = 'A''B' AND MIKTAR > 5"
                                // becomes "AND STOK_KODU = ?" with the parameter A'B and "AND
                                // MIKTAR > ?" with 5.0.
                                for (int i = 0; i < lKisit.Groups[2].Captures.Count; i++)
                                {
                                    string lDeger = lKisit.Groups[4].Captures[i].Value;
                                    lQuery += " AND " + lKisit.Groups[2].Captures[i].Value + " " + lKisit.Groups[3].Captures[i].Value + " ?";
                                    // Quoted values are unwrapped and their doubled quotes
                                    // restored; numbers are parsed with the invariant culture, so
                                    // "1.5" always uses a dot as the decimal separator.
                                    lParams.Append(lDeger.StartsWith("'") ? (PyObject)new PyString(lDeger.Substring(1, lDeger.Length - 2).Replace("''", "'")) : new PyFloat(double.Parse(lDeger, System.Globalization.CultureInfo.InvariantCulture)));
                                }
                            }

                            lQuery += " ORDER BY FISNO";

                            // The query and its parameter list are handed to Python as variables
                            // and bound as ? placeholders in read_sql.
                            scope.Set("lQuery", lQuery);
                            scope.Set("lParams", lParams);
                            scope.Exec("df=pd.read_sql(lQuery, engine, params=lParams)");

                            scope.Exec("df['TUTAR'] = df['MIKTAR'] * df['FIYAT']");

                            scope.Exec("labelencoder_X = preprocessing.LabelEncoder()");
                            // LabelEncoder gives each distinct CARI_KODU an integer from 0 upward
                            // in sorted order; dfCariKod keeps one pair per code so the code can
                            // be joined back after grouping.
                            scope.Exec("df['CARI_KODU_INT'] = labelencoder_X.fit_transform(df['CARI_KODU'])");

                            scope.Exec("dfCariKod = df[['CARI_KODU_INT', 'CARI_KODU']]");
                            scope.Exec("dfCariKod = dfCariKod.drop_duplicates(subset =['CARI_KODU_INT', 'CARI_KODU'])");

                            // Takes each customer's latest sale date and subtracts it from the
                            // base date; a last sale 30 days earlier gives Recency 30.
                            scope.Exec("temp_df = (today_date - df.groupby('CARI_KODU_INT').agg({ 'STHAR_TARIH':'max'}))");
                            scope.Exec("temp_df.rename(columns ={ 'STHAR_TARIH': 'Recency'}, inplace = True)");
                            scope.Exec("recency_df = temp_df['Recency'].apply(lambda x: x.days)");

                            // Counts rows per customer and receipt, then sums those counts per
                            // customer, so two receipts with 3 and 2 lines give a Frequency of 5.
                            scope.Exec("temp_df = df.groupby(['CARI_KODU_INT', 'FISNO']).agg({ 'FISNO':'count'})");
                            scope.Exec("freq_df = temp_df.groupby('CARI_KODU_INT').agg({ 'FISNO':'sum'})");
                            scope.Exec("freq_df.rename(columns ={ 'FISNO': 'Frequency'}, inplace = True)");

                            scope.Exec("monetary_df = df.groupby('CARI_KODU_INT').agg({ 'TUTAR':'sum'})");
                            scope.Exec("monetary_df.rename(columns ={ 'TUTAR': 'Monetary'}, inplace = True)");

                            // The three series are all indexed by CARI_KODU_INT, so concat on axis
                            // 1 lines them up per customer.
                            scope.Exec("rfm = pd.concat([recency_df, freq_df, monetary_df],  axis = 1)");

                            try
                            {
                                // Recency labels run in reverse, so the most recent fifth of
                                // customers scores 5. Frequency is ranked with method first so
                                // tied values get distinct ranks before cutting. pd.qcut raises
                                // when quantile edges repeat, for example when many customers
                                // share one Recency or Monetary value.
                                scope.Exec("rfm['RecencyScore'] = pd.qcut(rfm['Recency'], 5, labels = [5, 4, 3, 2, 1])");
                                scope.Exec("rfm['FrequencyScore'] = pd.qcut(rfm['Frequency'].rank(method = 'first'), 5, labels =[1, 2, 3, 4, 5])");
                                scope.Exec("rfm['MonetaryScore'] = pd.qcut(rfm['Monetary'], 5, labels = [1, 2, 3, 4, 5])");
                            }
                            catch (Exception ex)
                            {
                                fAIResult.fErrorCode = 7224;
                                fAIResult.fErrorMessage = ex.Message;
                                throw;
                            }

                            scope.Exec("rfm['RFM_SCORE'] = rfm['RecencyScore'].astype(str) + rfm['FrequencyScore'].astype(str) + rfm['MonetaryScore'].astype(str)");
                            // Patterns are matched against the two-character Recency+Frequency
                            // string; for example, "52" is matched only by [4-5][2-3] and becomes
                            // S0002.
                            scope.Exec("seg_map = {    '[1-2][1-2]': 'S0010',    '[1-2][3-4]': 'S0009',    '[1-2]5': 'S0008',    '3[1-2]': 'S0007',    '33': 'S0006',    '[3-4][4-5]': 'S0005',    '41': 'S0004',    '51': 'S0003',    '[4-5][2-3]': 'S0002',    '5[4-5]': 'S0001'}");
                            scope.Exec("rfm['Segment'] = rfm['RecencyScore'].astype(str) + rfm['FrequencyScore'].astype(str)");
                            scope.Exec("rfm['Segment'] = rfm['Segment'].replace(seg_map, regex = True)");
                            // Brings the original CARI_KODU back onto each RFM row through its
                            // encoded integer.
                            scope.Exec("rfm = pd.merge(rfm, dfCariKod, on = 'CARI_KODU_INT')");

                            dynamic rfm = scope.Eval("rfm"); // Result

                            // XACT_ABORT makes any failing statement roll back the whole batch, so
                            // the delete and the inserts take effect together or not at all.
                            string lInsertClause="SET XACT_ABORT ON; BEGIN TRANSACTION; BEGIN ";
                            lInsertClause += Environment.NewLine;
                            lInsertClause += lDeleteClause + " ;";

                            // iterrows yields pairs of index label and row: col[0] goes to
                            // SATIR_NO and col[1] supplies the column values by name.
                            foreach (dynamic col in rfm.iterrows())
                            {
                                lInsertClause += Environment.NewLine;
                                lInsertClause += "INSERT INTO TBLMUSTERISEGMENTASYONRESULT(ISLETME_KODU, SUBE_KODU, SATIR_NO, CARI_KODU_SIRA, CARI_KODU,RECENCY, FREQUENCY, MONETARY, RECENCYSCORE, FREQUENCYSCORE, MONETARYSCORE, RFM_SCORE, SEGMENTKOD, KAYITYAPANKUL, KAYITTARIHI)";
                                lInsertClause += " VALUES(" + cx.IsletmeKodu.ToString() + "," + cx.BranchId.ToString() + "," + col[0] + "," + col[1]["CARI_KODU_INT"] + ",'" + Convert.ToString((object)col[1]["CARI_KODU"]).Replace("'", "''") + "'," + col[1]["Recency"] + "," + col[1]["Frequency"] + "," + col[1]["Monetary"] + "," + col[1]["RecencyScore"] + "," + col[1]["FrequencyScore"] + "," + col[1]["MonetaryScore"] + "," + col[1]["RFM_SCORE"] + ",'" + Convert.ToString((object)col[1]["Segment"]).Replace("'", "''") + "','" + (cx.UserName ?? "").Replace("'", "''") + "',GETDATE()) ;";
                            }

                            lInsertClause += Environment.NewLine;
                            lInsertClause +="END; COMMIT TRANSACTION;";

                            // Runs the delete and all the inserts as one batch; if no customers
                            // were scored, the batch only deletes.
                            db.QueryExecute(lInsertClause,CommandType.Text,null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An inner catch may already have set a specific code; 6635 is applied only when
                // no message has been recorded, so the first failure's code is kept.
                if (String.IsNullOrEmpty(fAIResult.fErrorMessage))
                {
                    fAIResult.fErrorCode = 6635;
                    fAIResult.fErrorMessage = ex.Message;
                }
                throw;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Stops the finalizer from calling Dispose(false) again after an explicit Dispose.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only sets isDisposed; both the finalizer and Dispose() come through here.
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
