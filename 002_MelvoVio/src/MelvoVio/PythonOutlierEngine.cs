/*
 * Reads a Base64-encoded JSON request, builds a SQL query over TBLMUHFIS rows joined to
 * TBLSUBELER, and runs it through an embedded Python interpreter that loads the rows into a pandas
 * DataFrame and flags TUTAR values outside each group's interquartile fences. RunOutlierDetection
 * drives the work: it starts Python if needed, gets the query from CreateQryString, runs the
 * grouping script, and passes the flagged rows to PrepareOutputData, which fills the list exposed
 * through fOutlierResult. Step-specific error codes are stored before rethrowing, and the outer
 * handler adds a generic code only when no message was recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BriraRia;
using Python.Runtime;
using static MelvoVio.Utils;

namespace MelvoVio
{
  public class PythonOutlierEngine : IDisposable
  {
    /// <summary>
    /// Set by the first Dispose call, so later calls skip clearing the fields.
    /// </summary>
    private bool isDisposed;
    private PythonOutlierInput fOutlierInputData;
    private List<PythonOutlierResult> fOutlierResultList;

    /// <summary>
    /// Callers read success, error code, message and result list from here. It becomes null after
    /// Dispose(true).
    /// </summary>
    public DorlevelAIResult fOutlierResult;
    ~PythonOutlierEngine()
    {
      Dispose(false);
    }

    public PythonOutlierEngine()
    {
      fOutlierResult = new DorlevelAIResult();
      fOutlierResultList = new List<PythonOutlierResult>();
    }

    public void RunOutlierDetection(string pOutlierInputData, NetContextInfo cx)
    {
      string sqlStr = string.Empty;

      try
      {
        // Python is started once per process. BeginAllowThreads releases the lock held by the
        // starting thread, so the later Py.GIL() calls can acquire it.
        if (!PythonEngine.IsInitialized)
        {
          PythonEngine.Initialize();
          PythonEngine.BeginAllowThreads();
        }

        // Convert External Data
        this.fOutlierInputData = JSonSerializer<PythonOutlierInput>.DeSerialize(UtiliyExtentions.Base64Decode(pOutlierInputData));
        
              
        // Every Python call must hold the GIL. The scope keeps engine, df and result_df between
        // Exec calls, so each statement relies on the ones run before it.
        using (Py.GIL())
        {
          using (PyModule scope = Py.CreateScope())
          {
            using (NetDB db = new NetDB(cx, DorlevelDetails.ConnectionString))
            {
              // Import Libraries                        
              try
              {
                scope.Exec("from sqlalchemy import create_engine");
                scope.Exec("import pyodbc");
                scope.Exec("import pandas as pd");
                scope.Exec("import numpy as np");
              }
              catch (Exception e)
              {
                // The outer catch keeps this code because the message is already set, unless the
                // exception message is empty.
                this.fOutlierResult.fErrorCode = 6628;
                this.fOutlierResult.fErrorMessage = e.Message;
                throw;
              }
                          
              // Create SqlAlchemy Engine
              try
              {

                // Both database-name placeholders are rewritten to cx.DbName, so the engine
                // queries the caller's database. The returned string is pasted in as Python
                // source, so it must already be a valid create_engine argument.
                scope.Exec("engine = create_engine(" + db.GetPythonConnectionString(DorlevelDetails.ConnectionString).Replace("DATABASE=DORLEVEL", "DATABASE=" + cx.DbName).Replace("DATABASE=master", "DATABASE=" + cx.DbName) + ")");
              }
              catch (Exception e)
              {
                this.fOutlierResult.fErrorCode = 7222;
                this.fOutlierResult.fErrorMessage = e.Message;
                throw;
              }
              scope.Eval("engine");

              // Read Data Frome Sql
              sqlStr = CreateQryString(db, cx);
              // The query sits inside a double-quoted Python literal, so it must contain no double
              // quotes; CreateQryString uses only single quotes.
              scope.Exec("df=pd.read_sql(\"" + sqlStr + "\", engine)");
              dynamic countRow = scope.Eval("len(df.index)");
              // With no rows the list stays empty and the run still reports success.
              if (countRow > 0)
              {
                scope.Exec("result_df = pd.DataFrame()");
                scope.Exec("list_of_GroupID = df['HES_KOD_ID'].unique()");
                // Limits are computed per group from that group's TUTAR values. Example: Q1 = 10,
                // Q3 = 20 gives IQR = 10, so rows above 35 and below -5 are flagged; rows exactly
                // on a limit don't count. When IQR is 0, only rows other than Q1 (= Q3) are flagged.
                string pythonCode = "for GroupID in list_of_GroupID:" + Environment.NewLine
                                  + "\tfiltered_df = df[df['HES_KOD_ID'] == GroupID]" + Environment.NewLine
                                  + "\tQ1 = np.percentile(filtered_df['TUTAR'], 25, interpolation = 'midpoint')" + Environment.NewLine
                                  + "\tQ3 = np.percentile(filtered_df['TUTAR'], 75, interpolation = 'midpoint')" + Environment.NewLine
                                  + "\tIQR = Q3 - Q1" + Environment.NewLine
                                  + "\tupper = filtered_df[filtered_df['TUTAR'] > (Q3 + 1.5 * IQR)]" + Environment.NewLine
                                  + "\tresult_df = result_df.append(upper, ignore_index = True)" + Environment.NewLine
                                  + "\tlower = filtered_df[filtered_df['TUTAR'] < (Q1 - 1.5 * IQR)]" + Environment.NewLine
                                  + "\tresult_df = result_df.append(lower, ignore_index = True)";
                scope.Exec(pythonCode);
                // Row fields follow the SELECT order: 0 AY_KODU, 1 YIL_KODU, 2 FISNO, 3 SIRA, 4
                // HES_KOD_ID, 5 TUTAR, 6 HES_KOD, 7 REF_KOD, 8 PROJE_KODU. Within each group, the
                // high outliers come before the low ones.
                dynamic resultDataFrame = scope.Eval("result_df.values.tolist()");
                this.PrepareOutputData(resultDataFrame);                
              }                             
            }
          }
        }

        this.fOutlierResult.fIsSuccess = true;
        this.fOutlierResult.fResultObject = fOutlierResultList; 
      }
      catch (Exception e)
      {
        if (string.IsNullOrEmpty(this.fOutlierResult.fErrorMessage))
        {
          this.fOutlierResult.fErrorCode = 6635;
          this.fOutlierResult.fErrorMessage = e.Message;
        }

        this.fOutlierResult.fIsSuccess = false;
        throw;
      }      
    }

    /// <summary>
    /// The group key starts as HES_KOD. Each flag appends '$##$' and the column wrapped in the db
    /// null helpers. With both flags set the key is HES_KOD, REF_KOD and PROJE_KODU joined by the
    /// separator, so outliers are judged separately for each combination.
    /// </summary>
    private string CreateQryString(NetDB db, NetContextInfo cx)
    {
      string sqlStr;
      string seperator = "$##$";
      string grpStr = "HES_KOD";
      if (fOutlierInputData.fRefKodBazinda)
      {
        grpStr = grpStr + "+'" + seperator + "'+ " + db.DbNullKey() + "(REF_KOD," + db.DbNullValueStr() + ")";
      }
      if (fOutlierInputData.fProjeKodBazinda)
      {
        grpStr = grpStr + "+'" + seperator + "'+ " + db.DbNullKey() + "(PROJE_KODU," + db.DbNullValueStr() + ")";
      }

      sqlStr = "SELECT ";
      sqlStr = sqlStr + "AY_KODU, YIL_KODU, FISNO, SIRA, ";
      sqlStr = sqlStr + grpStr + " HES_KOD_ID, TUTAR, ";      
      sqlStr = sqlStr + " HES_KOD, REF_KOD, PROJE_KODU ";
      sqlStr = sqlStr + " FROM TBLMUHFIS A ";
      sqlStr = sqlStr + " INNER JOIN TBLSUBELER SB ON (SB.SUBE_KODU = A.SUBE_KODU)";
      // Both date bounds are inclusive and use the shared date format.
      sqlStr = sqlStr + " WHERE A.TARIH >= '" + fOutlierInputData.fBastar.ToString(BriraRia.UtiliyExtentions.DateFormatString) + "'";
      sqlStr = sqlStr + " AND A.TARIH <= '" + fOutlierInputData.fBittar.ToString(BriraRia.UtiliyExtentions.DateFormatString) + "'";
      // fSubelerDahil false limits rows to cx.BranchId. When it is true and fMerkezIsletme is
      // false, rows are limited to cx.IsletmeKodu. When both are true, no branch filter is added.
      if (!fOutlierInputData.fSubelerDahil)
      {
        sqlStr = sqlStr + " AND A.SUBE_KODU=" + cx.BranchId.ToString();
      }
      else
      {
        if (!fOutlierInputData.fMerkezIsletme)
        {
          sqlStr = sqlStr + " AND SB.ISLETME_KODU=" + cx.IsletmeKodu.ToString();
        }
      }

      return sqlStr;
    }
    
    /// <summary>
    /// Fields are cast by position, so the SELECT column order must stay in step; index 4, the
    /// group key, is not copied.
    /// </summary>
    private void PrepareOutputData(dynamic pResultList)
    {
      foreach (dynamic resultRow in pResultList)
      {
        PythonOutlierResult outlierResult = new PythonOutlierResult();
        outlierResult.fAY_KODU = (int)resultRow[0];
        outlierResult.fYIL_KODU = (int)resultRow[1];
        outlierResult.fFISNO = (string)resultRow[2];
        outlierResult.fSIRA = (int)resultRow[3];
        outlierResult.fHES_KOD = (string)resultRow[6];
        outlierResult.fREF_KOD = (string)resultRow[7];
        outlierResult.fPROJE_KODU = (string)resultRow[8];
        outlierResult.fTUTAR = (double)resultRow[5];
        this.fOutlierResultList.Add(outlierResult);
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// When called from the finalizer, nothing is touched because this class holds no unmanaged
    /// resources directly.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!this.isDisposed)
      {
        if (disposing)
        {
          this.fOutlierInputData = null;
          this.fOutlierResult = null;
          this.fOutlierResultList = null;
        }
      }

      this.isDisposed = true;
    }

  }
}
