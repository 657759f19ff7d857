/*
 * Runs several time-series forecasting models over one input series and collects each model's
 * fitted and forecast values by forecast type. Some models run in embedded Python through
 * pythonnet and others in an embedded R session through R.NET. RunForecast decodes the input,
 * loads the series into the R symbol ts and into a Python list, runs the Python models while
 * holding the GIL, and then runs the R models. Each model method is switched on by its own input
 * flag and builds its script as strings. In its finally block it passes whatever lists it obtained
 * to PrepareOutputData, which stores one result per type in fForecastResults.
 */
using Newtonsoft.Json;
using Python.Runtime;
using RDotNet;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Web;

namespace MelvoVio
{
    /// <summary>
    /// Keeps state between the steps of one RunForecast call: the decoded input, the Python copy of
    /// the series and the result dictionary. The R side keeps its state as named symbols in the
    /// shared Utils._REngine session instead.
    /// </summary>
    public class PythonForecastEngine : IDisposable
    {
        private bool isDisposed;
        /// <summary>
        /// Filled with Dictionary.Add, so each ForecastType can be stored once per instance. A
        /// repeated type makes Add throw from a model method's finally block, and that exception
        /// leaves RunForecast. Dispose(true) sets this to null.
        /// </summary>
        public Dictionary<ForecastType, PythonForecastResult> fForecastResults;
        /// <summary>
        /// Built inside the GIL in RunForecast. Python model methods paste its str() text, such as
        /// [1.0, 2.5, 3.0], straight into pandas.DataFrame(...) scripts, so they depend on
        /// RunForecast having filled it first.
        /// </summary>
        PyList mydata;
        PythonForecastInput ForecastInputData;

        /// <summary>
        /// The finalizer path passes false, so only isDisposed is set and the dictionary is left to
        /// the garbage collector.
        /// </summary>
        ~PythonForecastEngine()
        {
            this.Dispose(false);
        }
        public PythonForecastEngine()
        {
            this.fForecastResults = new Dictionary<ForecastType, PythonForecastResult>();
        }

        /// <summary>
        /// The argument passes through BriraRia's Base64Decode and then
        /// JSonSerializer&lt;PythonForecastInput&gt;.DeSerialize, so it must be text those helpers
        /// accept; everything afterwards reads the resulting ForecastInputData.
        /// </summary>
        public void RunForecast(string pForecastInputData)
        {
            try
            {

                // The engine is initialized only once per process. BeginAllowThreads then releases
                // the GIL held by the initializing thread, so later Py.GIL() blocks can acquire
                // it, including from other threads.
                if (!PythonEngine.IsInitialized)
                {
                    PythonEngine.Initialize();
                    PythonEngine.BeginAllowThreads();
                }

                this.ForecastInputData = BriraRia.JSonSerializer<PythonForecastInput>.DeSerialize(BriraRia.UtiliyExtentions.Base64Decode(pForecastInputData));

                // Must follow deserialization because it reads ForecastInputData. It loads the R
                // libraries and defines the R symbol ts that every R model method reads; the R
                // models themselves run only after the Python block.
                this.PrepareTimeSeriesForRPlatform();
                using (Py.GIL())
                {
                    // The list is a Python object too: it is made while the GIL is held.
                    mydata = new PyList();
                    // The same values feed both engines: this PyList serves the Python models, and
                    // fActualList is copied again into R above.
                    foreach (double dd in ForecastInputData.fActualList)
                        this.mydata.Append(new PyFloat(dd));

                    // These calls sit inside the GIL block, so their PrepareOutputData calls,
                    // which iterate Python lists, also hold the lock. A model whose script raises
                    // records the error in its own result, and the next model still runs.
                    this.RunArima_Python();
                    this.RunTBATS_Python();
                    this.RunProphet_Python();
                    this.RunmSSA_Python();
                }
                // These run outside the GIL. Both read ts and overwrite shared R symbols such as
                // forecast, old_data and new_data, so they run strictly one after the other.
                this.RunNNAR_RPlatform();
                this.RunATA_RPlatform();

            }
            catch
            {
                // Rethrows unchanged. Errors from decoding, R setup or result storage reach the
                // caller, while script errors inside a model were already caught in that model's
                // method.
                throw;
            }
        }
        /// <summary>
        /// Fits a seasonal ARIMA with pmdarima.auto_arima on the Python list, producing in-sample
        /// fits and fForecastPeriod future values.
        /// </summary>
        private void RunArima_Python()
        {
            if (!this.ForecastInputData.fRunARIMA) return;

            int fMaxRound = 5;
            int fMaxIter = 10;

            //fMaxRound and fMaxIter esitleri değiştirilebilir.Modelin bulunma sayısı artırılır, verinin çok sayıda olduğu ve datanın değişkenlik gösterdiği durumlardan, 
            //değişiklik, optimizasyon amaçlı kullanılabilir.

            var lSeasonalPeriod = this.GetSeasonelPeriod(ForecastInputData.fPeriodType);

            int dataCount = this.mydata.Count<PyObject>();
            // The search limits shrink for longer series. With 150 points the six maximum orders
            // are 5 and maxiter is 10; with 250 points they are 3 and 2, so the stepwise search
            // covers fewer models.
            if (dataCount < 200)
            {
                fMaxRound = 5; fMaxIter = 10;
            }
            else
            {
                fMaxRound = 3; fMaxIter = 2;
            }

            PythonForecastResult fForecastResult = new PythonForecastResult();
            fForecastResult.fForecastType = ForecastType.ftyARIMA;
            // These start as empty strings so PrepareOutputData always receives a value, even when
            // the try block fails before they are assigned.
            dynamic fitted_values = "";
            dynamic predicted_values = "";

            try
            {
                using (PyModule scope = Py.CreateScope())
                {
                    scope.Exec("import pandas as pd");

                    scope.Exec("import pmdarima as pm");

                    // Builds a one-column DataFrame from the list literal that mydata prints as.
                    scope.Exec("data=pd.DataFrame(" + this.mydata.ToString() + ")");

                    // The single value fMaxRound caps all six orders p, d, q, P, D and Q, and the
                    // 'ch' test decides the seasonal differencing.
                    scope.Exec("arima = pm.auto_arima(data, start_p = 0, start_q = 0, max_p = " + fMaxRound + ", max_d = " + fMaxRound + ", max_q =" + fMaxRound + ", start_P = 0, start_Q = 0, max_P =" + fMaxRound + ", max_D = " + fMaxRound + ", max_Q =" + fMaxRound + ", seasonal = True, error_action = 'ignore', trace = True, seasonal_test = 'ch', supress_warnings = True, stepwise = True, maxiter = " + fMaxIter + ")");

                    scope.Exec("fitted_values=arima.predict_in_sample()");
                    scope.Exec("predicted_values = arima.predict(n_periods=" + this.ForecastInputData.fForecastPeriod + ")");

                    fitted_values = scope.Eval("fitted_values.tolist()");
                    // tolist() turns the results into plain Python lists, so the C# side can
                    // iterate them as dynamic values.
                    predicted_values = scope.Eval("predicted_values.tolist()");
                }
            }
            catch (Exception ex)
            {
                // The exception is not rethrown: the message and model code go into the result,
                // and the finally block still stores that result.
                fForecastResult.fErrorMessage = ex.Message;
                fForecastResult.fErrorCode = (int)DorlevelAIErrorCodes.eARIMAFC;
            }
            finally
            {
                // Runs on both success and failure, so an enabled model gets exactly one
                // dictionary entry per run.
                this.PrepareOutputData(fForecastResult, fitted_values, predicted_values);
            }
        }

        /// <summary>
        /// The R-side ARIMA runs auto.arima on ts. The fitted and mean series become numeric
        /// vectors, and AsNumeric().ToList() copies them into .NET lists.
        /// </summary>
        private void RunArima_RPlatform()
        {
            if (!this.ForecastInputData.fRunARIMA) return;

            PythonForecastResult fForecastResult = new PythonForecastResult();
            fForecastResult.fForecastType = ForecastType.ftyARIMA;
            dynamic old_data = "";
            dynamic new_data = "";
            try
            {
                Utils._REngine.Evaluate("model=auto.arima(ts)");
                Utils._REngine.Evaluate("forecast=forecast(model, h = " + this.ForecastInputData.fForecastPeriod + ")");

                Utils._REngine.Evaluate("old_data <- as.numeric(forecast$fitted)");
                Utils._REngine.Evaluate("new_data <- as.numeric(forecast$mean)");

                old_data = Utils._REngine.GetSymbol("old_data").AsNumeric().ToList();
                new_data = Utils._REngine.GetSymbol("new_data").AsNumeric().ToList();
            }
            catch (Exception ex)
            {
                fForecastResult.fErrorMessage = ex.Message;
                fForecastResult.fErrorCode = (int)DorlevelAIErrorCodes.eARIMAFC;
            }
            finally
            {
                this.PrepareOutputData(fForecastResult, old_data, new_data);
            }
        }

        /// <summary>
        /// The R-side TBATS runs tbats on ts converted with as.ts and stores its result under
        /// ftyBATS, reading the same fitted and mean fields as the ARIMA variant.
        /// </summary>
        private void RunTBATS_RPlatform()
        {
            if (!this.ForecastInputData.fRunBATS) return;
            var lSeasonalPeriod = this.GetSeasonelPeriod(ForecastInputData.fPeriodType);

            PythonForecastResult fForecastResult = new PythonForecastResult();
            fForecastResult.fForecastType = ForecastType.ftyBATS;

            dynamic old_data = "";
            dynamic new_data = "";

            try
            {

                Utils._REngine.Evaluate("model=tbats(as.ts(ts))");

                Utils._REngine.Evaluate("forecast=forecast(model, h = " + this.ForecastInputData.fForecastPeriod + ")");

                Utils._REngine.Evaluate("old_data <- as.numeric(forecast$fitted)");

                Utils._REngine.Evaluate("new_data <- as.numeric(forecast$mean)");

                old_data = Utils._REngine.GetSymbol("old_data").AsNumeric().ToList();
                new_data = Utils._REngine.GetSymbol("new_data").AsNumeric().ToList();
            }
            catch (Exception ex)
            {
                fForecastResult.fErrorMessage = ex.Message;
                fForecastResult.fErrorCode = (int)DorlevelAIErrorCodes.eNNARFC;
            }
            finally
            {
                this.PrepareOutputData(fForecastResult, old_data, new_data);
            }
        }

        /// <summary>
        /// Python TBATS from the tbats package, with a single seasonal period taken from
        /// GetSeasonelPeriod; for example, monthly type 2 gives seasonal_periods=[12]. It runs on
        /// one job, without ARMA errors and without a Box-Cox transform.
        /// </summary>
        private void RunTBATS_Python()
        {
            if (!this.ForecastInputData.fRunBATS) return;

            //tseries paketindeki ts tipi ile girilen verinin aldığı seasonal seçeneğinin aynısı seçilmelidir (yıllık veri gelecek yıla dönük ise 1, quarterlyden 4; aylıktan 12, haftalık ise 52 verilir)

            int Seasonalperiod = 1;
            Seasonalperiod = this.GetSeasonelPeriod(ForecastInputData.fPeriodType);


            PythonForecastResult fForecastResult = new PythonForecastResult();
            fForecastResult.fForecastType = ForecastType.ftyBATS;
            dynamic fitted_values = "";
            dynamic predicted_values = "";
            try
            {
                using (PyModule scope = Py.CreateScope())
                {
                    scope.Exec("import pandas as pd");

                    scope.Exec("import tbats as tb");

                    scope.Exec("data=pd.DataFrame(" + this.mydata.ToString() + ")");

                    scope.Exec("estimator = tb.TBATS(seasonal_periods =[" + Seasonalperiod + "],"
                                                    + " n_jobs = 1,"
                                                    + " use_arma_errors = False,"
                                                    + " use_box_cox = False)");
                    // The fitted model is bound to the Python name fitted_values. Its y_hat
                    // attribute holds the in-sample values, and forecast(steps=...) produces the
                    // horizon.
                    scope.Exec("fitted_values = estimator.fit(data)");
                    scope.Exec("predicted_values = fitted_values.forecast(steps= " + this.ForecastInputData.fForecastPeriod + ")");

                    fitted_values = scope.Eval("fitted_values.y_hat.tolist()");
                    predicted_values = scope.Eval("predicted_values.tolist()");
                }
            }
            catch (Exception ex)
            {
                fForecastResult.fErrorMessage = ex.Message;
                fForecastResult.fErrorCode = (int)DorlevelAIErrorCodes.eTBATSFC;
            }
            finally
            {
                this.PrepareOutputData(fForecastResult, fitted_values, predicted_values);
            }
        }

        /// <summary>
        /// Prophet in Python needs a date column, so the method builds dates starting at
        /// fStartDate, one per observation, before fitting.
        /// </summary>
        private void RunProphet_Python()
        {
            if (!this.ForecastInputData.fRunProphet) return;

            //Prophet ile daily ve weekly verilerin tahmininde  kötü sonuçlar alıyoruz.

            PythonForecastResult fForecastResult = new PythonForecastResult();
            fForecastResult.fForecastType = ForecastType.ftyProphet;
            dynamic fitted_values = "";
            dynamic predicted_values = "";

            try
            {
                using (PyModule scope = Py.CreateScope())
                {
                    // The period type is cast to ProphetFreqType, and its member name becomes the
                    // pandas frequency string. An int with no named member prints as its digits
                    // instead.
                    string Freq = ((ProphetFreqType)ForecastInputData.fPeriodType).ToString();
                    scope.Exec("import pandas as pd");

                    scope.Exec("import prophet as pr");
                    scope.Exec("mydata=pd.DataFrame(" + this.mydata.ToString() + ")");
                    scope.Exec("mydata.columns= ['y']");
                    // The date series has exactly as many entries as mydata, so the merge on index
                    // pairs each value with one date under the column names ds and y.
                    scope.Exec("data2=pd.Series(pd.date_range('" + this.ForecastInputData.fStartDate.ToString("yyyy-MM-dd") + "', freq='" + Freq + "', periods=" + this.mydata.Count<PyObject>().ToString() + "), name='ds')");
                    scope.Exec("data3 = pd.merge(data2, mydata, left_index= True, right_index= True)");
                    scope.Exec("m = pr.Prophet()");
                    scope.Exec("m.fit(data3)");
                    scope.Exec("future = m.make_future_dataframe(periods= " + this.ForecastInputData.fForecastPeriod + ", freq= '" + Freq + "')");
                    scope.Exec("forecast = m.predict(future)");

                    // Prophet's output covers the history plus the horizon. With 24 observations
                    // and fForecastPeriod 6 it has 30 rows, so fittedlen is 24: rows 0–23 are
                    // fitted and rows 24–29 are predicted.
                    scope.Exec("fittedlen = int(forecast[['yhat']].count()) - " + this.ForecastInputData.fForecastPeriod + "");
                    scope.Exec("fitted_values = forecast[['yhat']][:fittedlen]");
                    scope.Exec("predicted_values = forecast[['yhat']][fittedlen:]");

                    fitted_values = scope.Eval("fitted_values['yhat'].values.tolist()");
                    predicted_values = scope.Eval("predicted_values['yhat'].values.tolist()");
                }
            }
            catch (Exception ex)
            {
                fForecastResult.fErrorMessage = ex.Message;
                fForecastResult.fErrorCode = (int)DorlevelAIErrorCodes.eProphetFC;
            }
            finally
            {
                this.PrepareOutputData(fForecastResult, fitted_values, predicted_values);
            }
        }

        /// <summary>
        /// The R-side Prophet builds a data frame from ts, adds dates from index(ts), names the
        /// columns y and ds, and splits yhat at length(ts).
        /// </summary>
        private void RunProphet_RPlatform()
        {
            if (!this.ForecastInputData.fRunProphet) return;

            //Prophet ile daily ve weekly verilerin tahmininde  kötü sonuçlar alıyoruz.

            PythonForecastResult fForecastResult = new PythonForecastResult();
            fForecastResult.fForecastType = ForecastType.ftyProphet;

            dynamic old_data = "";
            dynamic new_data = "";

            try
            {
                Utils._REngine.Evaluate("df=as.data.frame(ts)");
                Utils._REngine.Evaluate("df$d <- as.Date(index(ts))");
                Utils._REngine.Evaluate("colnames(df) <- c(\"y\", \"ds\")");
                Utils._REngine.Evaluate("m <- prophet(df)");
                Utils._REngine.Evaluate("future <- make_future_dataframe(m, periods = " + this.ForecastInputData.fForecastPeriod + ")");
                Utils._REngine.Evaluate("forecast <- predict(m, future)");

                // R indexing is 1-based. With length(ts) 24 and horizon 6, old_data takes
                // yhat[1:24] and new_data takes yhat[25:30].
                Utils._REngine.Evaluate("old_data <- as.numeric(forecast$yhat[1:(length(ts))])");
                Utils._REngine.Evaluate("new_data <- as.numeric(forecast$yhat[(length(ts) + 1):(length(forecast$yhat))])");

                old_data = Utils._REngine.GetSymbol("old_data").AsNumeric().ToList();
                new_data = Utils._REngine.GetSymbol("new_data").AsNumeric().ToList();
            }
            catch (Exception ex)
            {
                fForecastResult.fErrorMessage = ex.Message;
                fForecastResult.fErrorCode = (int)DorlevelAIErrorCodes.eProphetFC;
            }
            finally
            {
                this.PrepareOutputData(fForecastResult, old_data, new_data);
            }
        }

        /// <summary>
        /// A neural autoregression from nnetar on ts. Its fitted and mean outputs are copied the
        /// same way as in the other R methods.
        /// </summary>
        private void RunNNAR_RPlatform()
        {
            if (!this.ForecastInputData.fRunNNAR) return;

            PythonForecastResult fForecastResult = new PythonForecastResult();
            fForecastResult.fForecastType = ForecastType.ftyNNAR;
            dynamic old_data = "";
            dynamic new_data = "";


            try
            {

                Utils._REngine.Evaluate("model = nnetar(ts);");
                Utils._REngine.Evaluate("forecast=forecast(model, h = " + this.ForecastInputData.fForecastPeriod + ")");

                Utils._REngine.Evaluate("old_data <- as.numeric(forecast$fitted);");
                Utils._REngine.Evaluate("new_data <- as.numeric(forecast$mean);");

                old_data = Utils._REngine.GetSymbol("old_data").AsNumeric().ToList();
                new_data = Utils._REngine.GetSymbol("new_data").AsNumeric().ToList();

            }
            catch (Exception ex)
            {
                fForecastResult.fErrorMessage = ex.Message;
                fForecastResult.fErrorCode = (int)DorlevelAIErrorCodes.eNNARFC;
            }
            finally
            {
                this.PrepareOutputData(fForecastResult, old_data, new_data);
            }
        }
        /// <summary>
        /// Fits an mSSA model to the series as column y, then asks for one prediction range that
        /// covers both the history and the horizon.
        /// </summary>
        private void RunmSSA_Python()
        {

            if (!this.ForecastInputData.fRunmSSA) return;


            PythonForecastResult fForecastResult = new PythonForecastResult();
            fForecastResult.fForecastType = ForecastType.ftymSSA;
            dynamic fitted_values = "";
            dynamic predicted_values = "";


            try
            {
                using (PyModule scope = Py.CreateScope())
                {
                    scope.Exec("import mssa.mssa as ms");

                    scope.Exec("import pandas as pd");

                    scope.Exec("data=pd.DataFrame(" + this.mydata.ToString() + ")");
                    scope.Exec("data.columns= ['y']");

                    scope.Exec("model = ms.mSSA()");
                    scope.Exec("model.update_model(data)");
                    
                    scope.Exec("fittedlen = data.shape[0]");
                    // The end index is fittedlen + fForecastPeriod - 1. For example, 100 rows and
                    // 12 periods request indices 0 through 111, and the split below happens at row
                    // 100.
                    scope.Exec("AllPrediction = model.predict('y', 0, fittedlen + " + this.ForecastInputData.fForecastPeriod + " - 1)");
                  
                    scope.Exec("fitted_values = AllPrediction[['Mean Predictions']][:fittedlen]");
                    scope.Exec("predicted_values = AllPrediction[['Mean Predictions']][fittedlen:]");

                    fitted_values = scope.Eval("fitted_values['Mean Predictions'].values.tolist()");
                    predicted_values = scope.Eval("predicted_values['Mean Predictions'].values.tolist()");
                }
            }
            catch (Exception ex)
            {
                fForecastResult.fErrorMessage = ex.Message;
                fForecastResult.fErrorCode = (int)DorlevelAIErrorCodes.emSSAFC;
            }
            finally
            {
                this.PrepareOutputData(fForecastResult, fitted_values, predicted_values);
            }
        }
        /// <summary>
        /// ATA forecasting on ts converted to a data frame. Unlike the forecast-package models, its
        /// future values are read from forecast$forecast rather than forecast$mean.
        /// </summary>
        private void RunATA_RPlatform()
        {
            if (!this.ForecastInputData.fRunATA) return;

            PythonForecastResult fForecastResult = new PythonForecastResult();
            fForecastResult.fForecastType = ForecastType.ftyATA;
            dynamic old_data = "";
            dynamic new_data = "";

            try
            {

                Utils._REngine.Evaluate("df=as.data.frame(ts)");
                Utils._REngine.Evaluate("forecast=ATA(df, h = " + this.ForecastInputData.fForecastPeriod + ")");

                Utils._REngine.Evaluate("old_data <- as.numeric(forecast$fitted);");
                Utils._REngine.Evaluate("new_data <- as.numeric(forecast$forecast);");

                old_data = Utils._REngine.GetSymbol("old_data").AsNumeric().ToList();
                new_data = Utils._REngine.GetSymbol("new_data").AsNumeric().ToList();

            }
            catch (Exception ex)
            {
                fForecastResult.fErrorMessage = ex.Message;
                fForecastResult.fErrorCode = (int)DorlevelAIErrorCodes.eNNARFC;
            }
            finally
            {
                this.PrepareOutputData(fForecastResult, old_data, new_data);
            }
        }

        /// <summary>
        /// Loads the R libraries on every call, copies fActualList into the R symbol input, and
        /// builds ts from it according to fPeriodType.
        /// </summary>
        private void PrepareTimeSeriesForRPlatform()
        {

            Utils._REngine.Evaluate("library(tseries);");
            Utils._REngine.Evaluate("library(zoo);");
            Utils._REngine.Evaluate("library(forecast);");
            Utils._REngine.Evaluate("library(prophet)");
            Utils._REngine.Evaluate("library(ATAforecasting)");

            int i = 0;
            // The vector has the same length as fActualList and is filled through its indexer, so
            // positions match the input order.
            RDotNet.NumericVector vector = Utils._REngine.CreateNumericVector(ForecastInputData.fActualList.Length);
            foreach (var item in ForecastInputData.fActualList)
            {
                vector[i] = item;
                i++;
            }

            Utils._REngine.SetSymbol("input", vector);


            //Frequency type: 0: Yearly, 1: Quarterly, 2: Monthly, 3: Weekly, 4: Daily
            if (ForecastInputData.fPeriodType == 0)
                Utils._REngine.Evaluate("ts <- ts(input,start = c(" + ForecastInputData.fStartYear + "),frequency = 1)");
            else if (ForecastInputData.fPeriodType == 1)
                Utils._REngine.Evaluate("ts <- ts(input,start = c(" + ForecastInputData.fStartYear + "," + ForecastInputData.fStartPeriod + "),frequency = 4)");
            else if (ForecastInputData.fPeriodType == 2)
                Utils._REngine.Evaluate("ts <- ts(input,start = c(" + ForecastInputData.fStartYear + "," + ForecastInputData.fStartPeriod + "),frequency = 12)");

            //zoo library olmadan deltat parametresi tanınmıyor- require(zoo); car durumunda kullanmak icin. zoo kullanıldığı (veya)R içinde as.Date failed hatası aliniyor. bu nedenle ts2 olarak tanimlanip degistirilip yeniden denense de sorun devam ediyor.

            if (ForecastInputData.fPeriodType == 3)
                Utils._REngine.Evaluate("ts <- zooreg(input,start = as.Date('" + ForecastInputData.fStartDate.ToString("yyyy-MM-dd") + "'),deltat = 7)");
            // Daily data (type 4) uses zooreg with a one-day step from fStartDate, and weekly data
            // (type 3) uses a seven-day step. Types 0–2 use ts: yearly data starts at the year
            // with frequency 1, while quarterly (4) and monthly (12) data also pass fStartPeriod.
            // A type outside 0–4 leaves ts as it was.
            if (ForecastInputData.fPeriodType == 4)
                Utils._REngine.Evaluate("ts <- zooreg(input,start = as.Date(\"" + ForecastInputData.fStartDate.ToString("yyyy-MM-dd") + "\"),deltat = 1)");
        }

        /// <summary>
        /// Maps the period type to a season length: 0→1, 1→4, 2→12, 3→52 and 4→7. Any other value
        /// falls back to 1, the same as yearly.
        /// </summary>
        private int GetSeasonelPeriod(int pForecastPeriodType)
        {
            int lSeasonalPeriod = 1;
            switch (pForecastPeriodType)
            {
                case 0:
                    lSeasonalPeriod = 1;
                    break;
                case 1:
                    lSeasonalPeriod = 4;
                    break;
                case 2:
                    lSeasonalPeriod = 12;
                    break;
                case 3:
                    lSeasonalPeriod = 52;
                    break;
                case 4:
                    lSeasonalPeriod = 7;
                    break;
                default:
                    lSeasonalPeriod = 1;
                    break;
            }
            return lSeasonalPeriod;
        }
        /// <summary>
        /// Turns the two dynamic sequences into one list of doubles, fitted values first and then
        /// predicted values, records where valid fitted data starts, and stores the result by type.
        /// </summary>
        private void PrepareOutputData(PythonForecastResult pForecastResult, dynamic fitted_values, dynamic predicted_values)
        {
            int fActualPeriod = 0;
            double n;
            List<double> Result = new List<double>();
           
            // The sequences are read only when fErrorCode equals eFail; for any other code,
            // fResultList stays an empty list.
            if (pForecastResult.fErrorCode == (int)DorlevelAIErrorCodes.eFail)
            {
                // Actual Data
                foreach (dynamic item in fitted_values)
                {
                    // An entry counts as valid when its text parses as an invariant-culture number
                    // and is not the current culture's NaN symbol. For example, if the first two
                    // entries fail this test and the next three pass, fActualResultFirstPeriod
                    // becomes 2 and fActualResultCount becomes 3.
                    if (Double.TryParse(item.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out n) && item.ToString() != System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NaNSymbol)
                    {
                        // Set once, at the first valid entry: the count is still zero only there.
                        if (pForecastResult.fActualResultCount == 0)
                            pForecastResult.fActualResultFirstPeriod = fActualPeriod;
                        pForecastResult.fActualResultCount++;
                    }
                    // Every fitted entry is added whether valid or not, so Result indices line up
                    // with input periods and fActualResultFirstPeriod points into Result directly.
                    Result.Add((double)item);
                    fActualPeriod++;
                }
                foreach (dynamic item in predicted_values)
                {
                    Result.Add((double)item);
                }
            }
            pForecastResult.fResultList = Result;
                // Add throws if this forecast type is already stored, and fails on a null
                // dictionary after Dispose(true).
                fForecastResults.Add(pForecastResult.fForecastType, pForecastResult);
        }
        /// <summary>
        /// Runs the managed cleanup and then suppresses the finalizer, since nothing is left for it
        /// to do.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This releases only the managed result dictionary; the Python engine stays running.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.isDisposed)
            {
                if (disposing)
                {
                    this.fForecastResults = null;
                }
            }
            // Later calls skip the cleanup because of the check above.
            this.isDisposed = true;
        }

    }
}
