/*
 * Runs market-basket analysis on sales lines and writes the mined association rules back to the
 * database. RunApriori decodes a Base64 JSON request and builds a provider-specific SELECT of
 * receipt and item pairs. Python.NET then runs that query through pandas, one-hot encodes the
 * baskets and mines frequent itemsets and rules with mlxtend. Each rule is turned into INSERT
 * statements, and those go out in one batch behind a DELETE of the same user's earlier results. On
 * any failure an error code and message are left in the public fAIResult field before the
 * exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BriraRia;
using Python.Runtime;

namespace MelvoVio
{
    /// <summary>
    /// Holds no unmanaged state of its own: the GIL, the Python scope and the database connection
    /// are all acquired and released inside RunApriori, so Dispose only flips a flag.
    /// </summary>
    public class PythonAprioriEngine : IDisposable
    {
        private bool isDisposed;        
        /// <summary>
        /// Read by the caller after RunApriori throws. The final catch in RunApriori treats an
        /// error code of 0 as "none set yet", so the first specific code written here wins.
        /// </summary>
        public DorlevelAIResult fAIResult;

        /// <summary>
        /// Calls the same Dispose(bool) path as the public Dispose, with false because no managed
        /// members need releasing from the finalizer thread.
        /// </summary>
        ~PythonAprioriEngine()
        {
            Dispose(false);
        }

        public PythonAprioriEngine()
        {
            fAIResult = new DorlevelAIResult();
        }

        /// <summary>
        /// pAprioriInputData is Base64-encoded JSON for PythonAprioriInput. cx supplies the branch,
        /// the business code, the user and the target database name. Nothing is returned: the
        /// results end up as rows in TBLAPRIORIRESULT, and every failure path sets fAIResult and
        /// rethrows.
        /// </summary>
        public void RunApriori(string pAprioriInputData, NetContextInfo cx)
        {
            try
            {
                // The runtime is started at most once per process and never shut down here.
                // BeginAllowThreads releases the GIL that Initialize holds, so that later Py.GIL()
                // calls, from this thread or others, can take it; without it other threads would
                // block on the GIL.
                if (!PythonEngine.IsInitialized)
                {
                    PythonEngine.Initialize();
                    PythonEngine.BeginAllowThreads();
                }

                PythonAprioriInput loAprioriInput = JSonSerializer<PythonAprioriInput>.DeSerialize(pAprioriInputData.Base64Decode());

                // The GIL is held for the whole run, including the SQL read through pandas and the
                // final batch execution, so concurrent callers run one at a time.
                using (Py.GIL())
                {
                    using (PyModule scope = Py.CreateScope())
                    using (NetDB db = new NetDB(cx, Utils.DorlevelDetails.ConnectionString))
                    {
                        // Indexed by fAnalizYontemi, whose valid values are 0 to 7 here. Index 0
                        // gives the item code, plus YAPKOD joined by the separator '**__**' when
                        // YAPKOD is not empty: for example, 'A100' with 'X1' gives 'A100**__**X1'
                        // and 'A100' with an empty YAPKOD gives 'A100'. Indexes 1 to 7 give a
                        // grouping column instead. Any other value throws
                        // IndexOutOfRangeException, which the final catch records as 6635.
                        string[] lfAnalizYontemi;

                        if (db.DbProvider == DorlevelDBProvider.MsSql)
                        {
                            lfAnalizYontemi = new string[] { @" STHAR.STOK_KODU + (CASE WHEN ISNULL(STHAR.YAPKOD,'')<>'' THEN '**__**' + ISNULL(STHAR.YAPKOD,'') ELSE '' END) ",
                                    @"STSABIT.GRUP_KODU ",
                                    @"STSABIT.KOD_1 ",
                                    @"STSABIT.KOD_2 ",
                                    @"STSABIT.KOD_3 ",
                                    @"STSABIT.KOD_4 ",
                                    @"STSABIT.KOD_5 ",
                                    @"B.GRUP_KODU "
                            };
                        }
                        else
                        {
                            // Same expressions in Oracle-style syntax (||, NVL, CHR(0)), kept in
                            // the same order so that the index means the same thing for both
                            // providers.
                            lfAnalizYontemi = new string[] { @" STHAR.STOK_KODU || (CASE WHEN NVL(STHAR.YAPKOD,CHR(0))<>CHR(0) THEN '**__**' || NVL(STHAR.YAPKOD,CHR(0)) ELSE '' END) ",
                                    @"STSABIT.GRUP_KODU ",
                                    @"STSABIT.KOD_1 ",
                                    @"STSABIT.KOD_2 ",
                                    @"STSABIT.KOD_3 ",
                                    @"STSABIT.KOD_4 ",
                                    @"STSABIT.KOD_5 ",
                                    @"B.GRUP_KODU "
                            };
                        }

                        string lSelectQuery = string.Empty;
                        // The write batch, which is assembled piece by piece and closed with END
                        // at the end of the rule loop. On MsSql, XACT_ABORT plus the explicit
                        // transaction make any failing statement roll back the whole batch,
                        // including the DELETE of earlier results.
                        string fCalistirilacakQuery = (db.DbProvider == DorlevelDBProvider.MsSql ? "SET XACT_ABORT ON; BEGIN TRAN; " : "") + @"BEGIN " ;

                        if (db.DbProvider == DorlevelDBProvider.MsSql)
                        {
                            // The branch code is prefixed so that receipt numbers repeated across
                            // branches stay separate baskets: branch 3, receipt 'F001' becomes
                            // '3_F001'. DISTINCT drops an item that appears twice on the same
                            // receipt, so each basket holds each value once.
                            lSelectQuery = @"SELECT DISTINCT CONVERT(varchar(5),STHAR.SUBE_KODU)+'_'+FISNO FISNO, ";
                        }
                        else
                        {
                            lSelectQuery = @"SELECT DISTINCT CAST(STHAR.SUBE_KODU AS VARCHAR2(5))||'_'||FISNO FISNO, ";
                        }

                        // Whatever expression is chosen, it is aliased STOK_YAPKOD, because the
                        // Python steps read that fixed column name.
                        lSelectQuery += lfAnalizYontemi[loAprioriInput.fAnalizYontemi] + " STOK_YAPKOD ";

                        lSelectQuery += @" FROM TBLSTHAR STHAR INNER JOIN TBLCASABIT CASABIT ON CASABIT.CARI_KOD = STHAR.STHAR_ACIKLAMA ";

                        // The STSABIT join is only needed for methods 1 to 7. Method 0 reads
                        // everything from STHAR, and leaving the join out keeps lines whose item
                        // has no STSABIT row.
                        if (loAprioriInput.fAnalizYontemi != 0)
                        {
                            lSelectQuery += @" INNER JOIN TBLSTSABIT STSABIT ON STSABIT.STOK_KODU = STHAR.STOK_KODU ";
                        }

                        lSelectQuery += @" INNER JOIN TBLSUBELER SB ON SB.SUBE_KODU = STHAR.SUBE_KODU";

                        // Method 7 reads B.GRUP_KODU, which only exists through these joins. They
                        // are outer joins, so items without a product group stay in the result
                        // with a null value.
                        if (loAprioriInput.fAnalizYontemi == 7)
                        {
                            lSelectQuery += " LEFT OUTER JOIN CONFIGURUNGRUPMAMULBAGLANTI A ON (A.STOKKODU = STHAR.STOK_KODU)";
                            lSelectQuery += " LEFT OUTER JOIN CONFIGURUNGRUP B ON (B.INCKEYNO = A.URUNGRUBU_ID)";
                        }

                        // Dates are embedded as string literals in
                        // UtiliyExtentions.DateFormatString format. The lower bound is applied
                        // here and the upper bound further down, so both ends of the range are
                        // inclusive.
                        lSelectQuery += " WHERE 1=1 " + @" AND STHAR_TARIH>='" + loAprioriInput.fBasTar.ToString(UtiliyExtentions.DateFormatString) + "'";
                        
                        // Branch scope has three cases: with fSubelerDahil false, only the current
                        // branch; with it true and fMerkezIsletme false, every branch of the
                        // current business; with both true, no branch filter at all.
                        if (!loAprioriInput.fSubelerDahil)
                        {
                            lSelectQuery += @" AND STHAR.SUBE_KODU=" + cx.BranchId ;
                        }
                        else if (!loAprioriInput.fMerkezIsletme)
                        {
                            lSelectQuery += @" AND SB.ISLETME_KODU=" + cx.IsletmeKodu;
                        }

                        lSelectQuery +=  @" AND STHAR_TARIH<='" + loAprioriInput.fBitTar.ToString(UtiliyExtentions.DateFormatString) + "' AND STHAR.STHAR_FTIRSIP = '1' AND STHAR_HTUR NOT IN('L','M')";                       

                        // Optional customer-code and customer-group filters are added only when
                        // they are non-empty. Single quotes are doubled before the value goes into
                        // the SQL literal.
                        if (loAprioriInput.fCariKodu != null && loAprioriInput.fCariKodu != string.Empty)
                        {
                            lSelectQuery += @" AND STHAR.STHAR_ACIKLAMA='" + loAprioriInput.fCariKodu.Replace("'", "''") + "'";
                        }

                        if (loAprioriInput.fCariGrup != null && loAprioriInput.fCariGrup != string.Empty)
                        {
                            lSelectQuery += @" AND CASABIT.GRUP_KODU ='" + loAprioriInput.fCariGrup.Replace("'", "''") + "'";
                        }

                        lSelectQuery += " ORDER BY FISNO";

                        // Dynamic because it holds a Python object. The comparison with 0 below
                        // goes through Python.NET's dynamic operators.
                        dynamic rowCount;

                        // Import failures, for example a missing package, get their own code 6628.
                        // Because it is non-zero, the final catch keeps it.
                        try
                        {
                            scope.Exec("from sqlalchemy import create_engine");
                            scope.Exec("import pyodbc");
                            scope.Exec("import pandas as pd");
                            scope.Exec("import numpy as np");
                            scope.Exec("from mlxtend.preprocessing import TransactionEncoder");
                            scope.Exec("from mlxtend.frequent_patterns import apriori");
                            scope.Exec("from mlxtend.frequent_patterns import association_rules");
                        }
                        catch (Exception Ex)
                        {
                            fAIResult.fErrorCode = 6628;
                            fAIResult.fErrorMessage = Ex.Message;
                            throw;
                        }

                        try
                        {
                            // The returned connection string is pasted directly into Python
                            // source, so it must already be a valid Python expression. Its
                            // DATABASE=DORLEVEL or DATABASE=master part is swapped for cx.DbName,
                            // so pandas reads from the caller's database and not the one in the
                            // configured string. Failure is recorded as 7222.
                            scope.Exec(@"engine = create_engine(" + db.GetPythonConnectionString(Utils.DorlevelDetails.ConnectionString).Replace(@"DATABASE=DORLEVEL", @"DATABASE=" + cx.DbName).Replace(@"DATABASE=master", @"DATABASE=" + cx.DbName) + ")");
                        }
                        catch (Exception Ex)
                        {
                            fAIResult.fErrorCode = 7222;
                            fAIResult.fErrorMessage = Ex.Message;
                            throw;
                        }

                        // The DELETE is only queued at this point. It runs together with the
                        // inserts, so earlier results for this business, branch and user are
                        // replaced only when rules are actually produced. When the data or the
                        // itemsets come out empty, the batch is never executed and the old rows
                        // stay.
                        fCalistirilacakQuery += Environment.NewLine + @"DELETE FROM TBLAPRIORIRESULT WHERE ISLETME_KODU=" + cx.IsletmeKodu + " AND SUBE_KODU=" + cx.BranchId + " AND KAYITYAPANKUL='" + cx.UserName?.Replace("'", "''") + "' ;";

                        // Passing the query as a Python variable, instead of splicing it into the
                        // Python source, avoids escaping its quotes for Python.
                        scope.Set("select_query", lSelectQuery);
                        scope.Exec(@"df=pd.read_sql(select_query, engine)");

                        rowCount = scope.Eval("len(df.index)");

                        if (rowCount > 0)
                        {

                            // Turns one row per receipt and item into one row per receipt, with
                            // each column aggregated into a list. For example, (3_F001,A),
                            // (3_F001,B) and (3_F002,A) become 3_F001:[A,B] and 3_F002:[A]. The
                            // reindex restores the original column order.
                            scope.Exec(@"new_df=(df.groupby(['FISNO'],as_index=False).agg(list).reindex(columns = df.columns))");

                            scope.Exec(@"sondf=new_df['STOK_YAPKOD']");

                            // TransactionEncoder builds a boolean matrix with one row per basket
                            // and one column per distinct STOK_YAPKOD value. This is the input
                            // format mlxtend's apriori expects.
                            scope.Exec("te = TransactionEncoder()");
                            scope.Exec("te_ary = te.fit(sondf).transform(sondf)");
                            scope.Exec("df1 = pd.DataFrame(te_ary, columns = te.columns_)");

                            double ldOranD;

                            string ldOran;

                            // The percentage is turned into a fraction (5 becomes 0.05) and
                            // formatted with the invariant culture. A culture such as Turkish
                            // would write 0,05, which breaks the Python expression it is pasted
                            // into.
                            ldOranD = loAprioriInput.fDestekOran / 100d;

                            ldOran = ldOranD.ToString(CultureInfo.InvariantCulture);

                            scope.Exec(@"frequent_itemsets = apriori(df1, min_support =" + ldOran + ", use_colnames = True)");

                            dynamic freqItems = scope.Eval("frequent_itemsets");

                            dynamic freqCount = scope.Eval("len(frequent_itemsets.index)");

                            // No itemset reached the minimum support. Code 7221 is set with an
                            // empty message, and the bare exception only unwinds to the final
                            // catch, which keeps that code.
                            if (freqCount == 0)
                            {
                                fAIResult.fErrorCode = 7221;
                                fAIResult.fErrorMessage = string.Empty;
                                throw new Exception();
                            }

                            // The confidence percentage goes through the same conversion, then
                            // serves as the min_threshold for the confidence metric in
                            // association_rules.
                            ldOranD = loAprioriInput.fGuvenOran / 100d;

                            ldOran = ldOranD.ToString(CultureInfo.InvariantCulture);

                            string fKuralDetay = string.Empty;

                            // Each resulting row is one rule: frozensets of antecedents and
                            // consequents, plus its support, confidence, lift and leverage.
                            scope.Exec(@"rules1 = association_rules(frequent_itemsets, metric= 'confidence', min_threshold= " + ldOran + ")");

                            dynamic rules1 = scope.Eval("rules1");

                            string loLHSVal = string.Empty;
                            string loRHSVal = string.Empty;

                            fCalistirilacakQuery += Environment.NewLine;

                            // Starts at -1, which no rule index matches, so the first rule always
                            // begins with empty LHS and RHS text. It is then set to the current
                            // rule index after each consequent. As a result, the second and later
                            // antecedents of the same rule append to the accumulated text instead
                            // of resetting it.
                            dynamic loLastFiscekno = -1;

                            // fiscekno is the DataFrame index label of the rule and is stored as
                            // ILISKI_NO. One INSERT is produced for each antecedent and consequent
                            // pair of the rule.
                            foreach (var row_ in rules1.iterrows())
                            {
                                // Both are reset for each rule. The rule's inserts are collected
                                // first and added to the batch only when at least one pair passes
                                // the restriction check.
                                bool ilkDegKnt = false;
                                List<string> loTransList = new List<string>();

                                dynamic fiscekno = row_[0];

                                dynamic consequents = row_[1]["consequents"];
                                dynamic antecedents = row_[1]["antecedents"];

                                dynamic support = row_[1]["support"];
                                dynamic confidence = row_[1]["confidence"];
                                dynamic lift = row_[1]["lift"];
                                dynamic leverage = row_[1]["leverage"];

                                string LHStemp = String.Empty;

                                string LHSYapkod = String.Empty;

                                foreach (var antecedent in antecedents)
                                {
                                    string antecedentlhs = antecedent;

                                    // A repeat visit within the same rule adds this item to
                                    // loLHSVal unless it is already there. The else branch starts
                                    // the text fresh for a new rule. Items with a YAPKOD are shown
                                    // as 'code (yapkod), ', and others as 'code, '.
                                    if (fiscekno == loLastFiscekno)
                                    {
                                        string lhstemp = antecedentlhs;

                                        lhstemp = lhstemp.Replace(@"frozenset({", "").Replace(@"})", "").Replace(@"'", "");

                                        // The check is > 0 and not >= 0, so a separator is only
                                        // split off when some code precedes it.
                                        if (lhstemp.IndexOf(@"**__**") > 0)
                                        {
                                            string loKod = lhstemp.Substring(0, lhstemp.IndexOf(@"**__**"));
                                            string loYapKod = lhstemp.Replace(loKod + @"**__**", "");

                                            if (loLHSVal.Length > 0)
                                            {
                                                if (!loLHSVal.Contains(loKod + " (" + loYapKod + "), "))
                                                {
                                                    loLHSVal = loLHSVal + loKod + " (" + loYapKod + "), ";
                                                }
                                            }
                                            else
                                            {
                                                loLHSVal = loKod + " (" + loYapKod + "), ";
                                            }
                                        }
                                        else
                                        {
                                            string loKod = lhstemp;

                                            if (loLHSVal.Length > 0)
                                            {
                                                if (!loLHSVal.Contains(loKod + ", "))
                                                {
                                                    loLHSVal = loLHSVal + loKod + ", ";
                                                }
                                            }
                                            else
                                            {
                                                loLHSVal = loKod + ", ";
                                            }
                                        }
                                    }
                                    else
                                    {
                                        loLHSVal = string.Empty;
                                        string lhstemp = antecedentlhs;

                                        lhstemp = lhstemp.Replace(@"frozenset({", "").Replace(@"})", "").Replace(@"'", "");

                                        if (lhstemp.IndexOf(@"**__**") > 0)
                                        {
                                            string loKod = lhstemp.Substring(0, lhstemp.IndexOf(@"**__**"));
                                            string loYapKod = lhstemp.Replace(loKod + @"**__**", "");

                                            if (loLHSVal.Length > 0)
                                            {
                                                if (!loLHSVal.Contains(loKod + " (" + loYapKod + "), "))
                                                {
                                                    loLHSVal = loLHSVal + loKod + " (" + loYapKod + "), ";
                                                }
                                            }
                                            else
                                            {
                                                loLHSVal = loKod + " (" + loYapKod + "), ";
                                            }
                                        }
                                        else
                                        {
                                            string loKod = lhstemp;

                                            if (loLHSVal.Length > 0)
                                            {
                                                if (!loLHSVal.Contains(loKod + ", "))
                                                {
                                                    loLHSVal = loLHSVal + loKod + ", ";
                                                }
                                            }
                                            else
                                            {
                                                loLHSVal = loKod + ", ";
                                            }
                                        }
                                    }

                                    string antecedenttemp = antecedent;

                                    // LHStemp and LHSYapkod feed the LHS and LHS_YAPKOD columns
                                    // and the restriction check. They hold the raw item split at
                                    // the separator, not the display text built above.
                                    if (!antecedenttemp.Contains(@"**__**"))
                                    {
                                        LHStemp = antecedent;
                                        LHSYapkod = String.Empty;
                                    }
                                    else
                                    {
                                        LHStemp = antecedenttemp.Substring(0, antecedenttemp.IndexOf(@"**__**"));
                                        LHSYapkod = antecedenttemp.Replace(LHStemp + @"**__**", "");
                                    }

                                    string RHStemp = String.Empty;

                                    string RHSYapkod = String.Empty;

                                    foreach (var consequent in consequents)
                                    {
                                        // Mirrors the antecedent handling for loRHSVal. On a later
                                        // antecedent of the same rule, the consequents are already
                                        // present, so the Contains check leaves the text
                                        // unchanged.
                                        if (fiscekno == loLastFiscekno)
                                        {
                                            string consequentrhs = consequent;

                                            consequentrhs = consequentrhs.Replace(@"frozenset({", "").Replace(@"})", "").Replace(@"'", "");

                                            if (consequentrhs.IndexOf(@"**__**") > 0)
                                            {
                                                string loKod = consequentrhs.Substring(0, consequentrhs.IndexOf(@"**__**"));
                                                string loYapKod = consequentrhs.Replace(loKod + @"**__**", "");

                                                if (loRHSVal.Length > 0)
                                                {
                                                    if (!loRHSVal.Contains(loKod + " (" + loYapKod + "), "))
                                                    {
                                                        loRHSVal = loRHSVal + loKod + " (" + loYapKod + "), ";
                                                    }
                                                }
                                                else
                                                {
                                                    loRHSVal = loKod + " (" + loYapKod + "), ";
                                                }
                                            }
                                            else
                                            {
                                                string loKod = consequentrhs;

                                                if (loRHSVal.Length > 0)
                                                {
                                                    if (!loRHSVal.Contains(loKod + ", "))
                                                    {
                                                        loRHSVal = loRHSVal + loKod + ", ";
                                                    }
                                                }
                                                else
                                                {
                                                    loRHSVal = loKod + ", ";
                                                }
                                            }
                                        }
                                        else
                                        {
                                            loRHSVal = string.Empty;
                                            string consequentrhs = consequent;

                                            consequentrhs = consequentrhs.Replace(@"frozenset({", "").Replace(@"})", "").Replace(@"'", "");

                                            if (consequentrhs.IndexOf(@"**__**") > 0)
                                            {
                                                string loKod = consequentrhs.Substring(0, consequentrhs.IndexOf(@"**__**"));
                                                string loYapKod = consequentrhs.Replace(loKod + @"**__**", "");

                                                if (loRHSVal.Length > 0)
                                                {
                                                    if (!loRHSVal.Contains(loKod + " (" + loYapKod + "), "))
                                                    {
                                                        loRHSVal = loRHSVal + loKod + " (" + loYapKod + "), ";
                                                    }
                                                }
                                                else
                                                {
                                                    loRHSVal = loKod + " (" + loYapKod + "), ";
                                                }
                                            }
                                            else
                                            {
                                                string loKod = consequentrhs;

                                                if (loRHSVal.Length > 0)
                                                {
                                                    if (!loRHSVal.Contains(loKod + ", "))
                                                    {
                                                        loRHSVal = loRHSVal + loKod + ", ";
                                                    }
                                                }
                                                else
                                                {
                                                    loRHSVal = loKod + ", ";
                                                }
                                            }
                                        }

                                        // The trailing ', ' is removed. For example, "A, B, "
                                        // (length 6) trims to "A, B," and Remove(4) leaves "A, B".
                                        // Each pair row stores the rule text accumulated so far,
                                        // so in a rule with antecedents A and B, the first row
                                        // holds "A => C" and the second holds "A, B => C".
                                        fKuralDetay = loLHSVal.Trim().Remove(loLHSVal.Length - 2) + @" => " + loRHSVal.Trim().Remove(loRHSVal.Length - 2);

                                        string consequenttemp = consequent;

                                        if (!consequenttemp.Contains(@"**__**"))
                                        {
                                            RHStemp = consequent;
                                            RHSYapkod = String.Empty;
                                        }
                                        else
                                        {
                                            RHStemp = consequenttemp.Substring(0, consequenttemp.IndexOf(@"**__**"));
                                            RHSYapkod = consequenttemp.Replace(RHStemp + @"**__**", "");
                                        }

                                        // With an empty fKisit, every rule is kept. Otherwise a
                                        // pair qualifies when its LHS item is in the list and
                                        // fKisitYonu is 0 or 2, or when its RHS item is in the
                                        // list and fKisitYonu is 1 or 2. One qualifying pair is
                                        // enough to keep every pair of the rule.
                                        if (loAprioriInput.fKisit.Count > 0)
                                        {
                                            if (((loAprioriInput.fKisit.Contains(LHStemp) && ((loAprioriInput.fKisitYonu == 0) || (loAprioriInput.fKisitYonu == 2))) || (loAprioriInput.fKisit.Contains(RHStemp) && ((loAprioriInput.fKisitYonu == 1) || (loAprioriInput.fKisitYonu == 2)))))
                                            {
                                                ilkDegKnt = true;
                                            }
                                        }
                                        else
                                        {
                                            ilkDegKnt = true;
                                        }

                                        String loQuery = "";

                                        loQuery += Environment.NewLine;
                                        loQuery += @"INSERT INTO TBLAPRIORIRESULT(ISLETME_KODU,SUBE_KODU,ILISKI_NO,LHS,LHS_YAPKOD,RHS,RHS_YAPKOD,SUPPORT,CONFIDENCE,LIFT,LEVERAGE,ANALIZ_TIPI,KURAL_DETAY,KAYITYAPANKUL,KAYITTARIHI)";
                                        // Support, confidence, lift and leverage are written
                                        // through their Python objects' string form. The text
                                        // values have their single quotes doubled before being
                                        // placed in literals.
                                        loQuery += @" VALUES(" + cx.IsletmeKodu.ToString() + "," + cx.BranchId.ToString() + ",'" + fiscekno.ToString() + "','" + LHStemp.Replace("'", "''") + @"','" + LHSYapkod.Replace("'", "''") + @"','" + RHStemp.Replace("'", "''") +
                                            @"','" + RHSYapkod.Replace("'", "''") + @"'," + support + @"," + confidence + "," + lift + "," + leverage + "," + loAprioriInput.fAnalizYontemi + ",'" + fKuralDetay.Replace("'", "''") + "','" + cx.UserName?.Replace("'", "''") + "',GETDATE()) ;";
                                        
                                        loTransList.Add(loQuery);

                                        loLastFiscekno = fiscekno;
                                    }
                                }

                                // All of a rule's inserts are kept or dropped together, so a rule
                                // is never stored only in part.
                                if (ilkDegKnt)
                                {
                                    foreach (string sqlLine in loTransList)
                                    {
                                        fCalistirilacakQuery += sqlLine;
                                    }
                                }
                            }

                            fCalistirilacakQuery += Environment.NewLine;
                            // Closes the BEGIN opened at the top and, on MsSql, commits the
                            // transaction. The DELETE and all inserts then run in this single
                            // call.
                            fCalistirilacakQuery += @"END;" + (db.DbProvider == DorlevelDBProvider.MsSql ? " COMMIT TRAN;" : "");
                            db.QueryExecute(fCalistirilacakQuery, System.Data.CommandType.Text);
                        }
                        else
                        {
                            // The SELECT returned no lines for the chosen filters. This reports
                            // the same code 7221 as the case where no itemsets are found.
                            fAIResult.fErrorCode = 7221;
                            fAIResult.fErrorMessage = string.Empty;
                            throw new Exception();
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                // A code set above (7221, no frequent itemsets, comes with an empty message) is kept.
                if (fAIResult.fErrorCode == 0)
                {
                    // Generic code for failures that set nothing earlier: a bad analysis index, a
                    // read_sql error, an error inside the rule loop, or a failing batch execution.
                    // The bare throw rethrows with the original stack.
                    fAIResult.fErrorCode = 6635;
                    fAIResult.fErrorMessage = Ex.Message;
                }

                throw;
            }
        }

        public void Dispose()
        {
            // SuppressFinalize stops the finalizer from running again after an explicit Dispose.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The flag is set on every call, whether disposing is true or false. The Python runtime is
        /// deliberately left initialized, so later engines in the same process skip Initialize.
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
