/*
 * Exposes Web API actions that run analytics jobs over HTTP: a database probe, Python and R
 * forecasting tests, and endpoints that pass a string body to a per-request engine object and wrap
 * the outcome in a result object. Each engine-backed action builds its engine, logs the caller's
 * IP, runs the engine with the request's context info, and disposes the engine in a finally block
 * whether or not the run threw. The Python runtime is initialized once per process and shared,
 * with the GIL taken only around each piece of Python work. The R action uses a single engine held
 * on Utils. Failures are mostly turned into result values or strings rather than thrown to the
 * client.
 */
using BriraRia;
using Python.Runtime;
using RDotNet;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Web.Http;

namespace MelvoVio
{
    public class AIController : ApiController
    {
        [NetContext]
        [DorlevelTrusted]
        [HttpGet]
        public string TestDB()
        {
            Utils.Log(Utils.GetUserIP(Request.GetOwinContext().Request) + " > AIController > TestDB", LogType.MethodLog);
            try
            {
                // The connection object lives for this request only and is disposed on leaving the
                // using block, including when a query throws into the outer catch.
                using (var _NetDB = new NetDB(Request.GetNetContextInfo(), Utils.DorlevelDetails.ConnectionString))
                {
                    DBResult _Result;
                    // The single-row syntax depends on the provider: MsSql gets TOP 1, and any
                    // other provider gets the ROWNUM = 1 form.
                    if (_NetDB.DbProvider == DorlevelDBProvider.MsSql)
                    {
                        _Result = _NetDB.QueryScalar("SELECT TOP 1 STOK_KODU FROM STSABIT");
                    }
                    else
                    {
                        _Result = _NetDB.QueryScalar("SELECT STOK_KODU FROM STSABIT WHERE ROWNUM = 1");
                    }

                    // A failed query comes back as a DBResult with IsSuccess false rather than as
                    // an exception. Only thrown errors reach the catch below, and both paths use
                    // the same "Query1 Error:" prefix, so callers see one format.
                    if (_Result.IsSuccess)
                    {
                        return "Query1 Stok Kodu: " + _Result.ScalarValue;
                    }
                    else
                    {
                        return "Query1 Error: " + _Result.ErrorMessage;
                    }
                }
            }
            catch (Exception _Ex)
            {
                return "Query1 Error: " + _Ex.Message;
            }
        }

        [NetContext]
        [DorlevelTrusted]
        [HttpPost]
        public string TestPython(string pCsvFileName)
        {
            Utils.Log(Utils.GetUserIP(Request.GetOwinContext().Request) + " > AIController > TestPython", LogType.MethodLog);
            // Released after start-up and left running, as the engines do: a GIL left held here
            // would block every later Python request on another thread.
            if (!PythonEngine.IsInitialized)
            {
                PythonEngine.Initialize();
                PythonEngine.BeginAllowThreads();
            }

            try
            {
                // Py.GIL() takes the interpreter lock for this thread until the using block ends;
                // every PyList, PyFloat and dynamic call below must stay inside it.
                using (Py.GIL())
                {
                    // The name is resolved by GetBaseDirectoryFilePath, which throws for any path
                    // that leaves the application directory; one number is expected per line.
                    var _CsvInputs = File.ReadAllLines(GetBaseDirectoryFilePath(pCsvFileName));

                    var _Features = new PyList();
                    foreach (string _Str in _CsvInputs)
                    {
                        double _Out;
                        // A line that does not parse leaves _Out at 0, so a blank or malformed
                        // line becomes a 0.0 point in the series rather than an error.
                        double.TryParse(_Str, NumberStyles.Any, CultureInfo.InvariantCulture, out _Out);
                        _Features.Append(new PyFloat(_Out));
                    }

                    Py.Import("pandas");
                    dynamic _Arima = Py.Import("statsmodels.tsa.arima.model");

                    // Order (7, 0, 1) sets seven autoregressive lags, no differencing and one
                    // moving-average term.
                    dynamic _Past = _Arima.ARIMA(_Features, order: new List<int>() { 7, 0, 1 });
                    dynamic _PastFit = _Past.fit();

                    // Forecasts 100 steps beyond the end of the input series.
                    dynamic _PreFit = _PastFit.forecast(steps: 100);

                    string _Output = "";
                    foreach (var item in _PreFit)
                    {
                        double _ItemDouble = (double)item;
                        // InvariantCulture keeps '.' as the decimal mark. Each value is followed
                        // by a comma, so forecasts 1.5 and 2.25 produce "1.5,2.25," with a
                        // trailing comma.
                        _Output += Convert.ToString(_ItemDouble, CultureInfo.InvariantCulture) + ",";
                    }

                    return _Output;
                }
            }
            finally
            {
                // The engine is shared by other callers and stays initialized for later runs.
            }
        }

        [HttpGet]
        public List<double> TestR()
        {
            Utils.Log(Utils.GetUserIP(Request.GetOwinContext().Request) + " > AIController > TestR", LogType.MethodLog);
            // The libraries are loaded into the shared engine on every call; zoo supplies zooreg,
            // and forecast supplies nnetar and forecast().
            Utils._REngine.Evaluate("library(tseries);");
            Utils._REngine.Evaluate("library(zoo);");
            Utils._REngine.Evaluate("library(forecast);");

            // Unlike TestPython, the input file name is fixed and is read from the application
            // directory.
            var _Inputs = File.ReadAllLines(AppDomain.CurrentDomain.BaseDirectory + "\\arima_input.csv");
            double _Number;
            int _Counter = 0;

            // The vector is sized to the line count, and _Counter fills it in file order; lines
            // that do not parse store 0.
            NumericVector _Input = Utils._REngine.CreateNumericVector(_Inputs.Count());
            foreach (string _InputValue in _Inputs)
            {
                double.TryParse(_InputValue, NumberStyles.Any, CultureInfo.InvariantCulture, out _Number);
                _Input[_Counter] = _Number;
                _Counter++;
            }

            // Symbols are set in the shared engine's global environment, so input, ts, model and
            // forecast are overwritten by each call and are seen by any other code using
            // Utils._REngine.
            Utils._REngine.SetSymbol("input", _Input);

            // deltat = 1 spaces the observations one unit apart on a Date index, that is, one per
            // day.
            Utils._REngine.Evaluate("ts <- zooreg(input, start = as.Date('2007-12-10'), deltat = 1);");

            Utils._REngine.Evaluate("model = nnetar(ts);");
            // h=20 asks for 20 points past the end of the series. forecast$mean holds those
            // points, and forecast$fitted holds the in-sample fit.
            Utils._REngine.Evaluate("forecast = forecast(model, h=20);");

            Utils._REngine.Evaluate("old_data <- forecast$fitted;");
            Utils._REngine.Evaluate("new_data <- forecast$mean;");

            var _OldData = Utils._REngine.GetSymbol("old_data").AsNumeric().ToList();
            // AsNumeric converts the R vector; only the 20 forecast means are returned.
            var _ForecastResults = Utils._REngine.GetSymbol("new_data").AsNumeric().ToList();

            return _ForecastResults;
        }

        /// <summary>
        /// Unlike the other engine actions, this one fills fResultObject with the engine's
        /// fForecastResults and reports the exception's own message on failure. It does not read
        /// the request's context info.
        /// </summary>
        [DorlevelTrusted]
        [HttpPost]
        public DorlevelAIResult RunForecast([FromBody] string pForecastInputData)
        {
            var _DorlevelAIResult = new DorlevelAIResult();
            var _ForecastEngine = new PythonForecastEngine();

            try
            {
                // Logging sits inside the try, so a failure while logging is also returned as an
                // unsuccessful result.
                Utils.Log(Utils.GetUserIP(Request.GetOwinContext().Request) + " > AIController > RunForecast", LogType.MethodLog);
                _ForecastEngine.RunForecast(pForecastInputData);

                _DorlevelAIResult.fIsSuccess = true;
                _DorlevelAIResult.fResultObject = _ForecastEngine.fForecastResults;
                return _DorlevelAIResult;
            }
            catch (Exception Ex)
            {
                _DorlevelAIResult.fIsSuccess = false;
                _DorlevelAIResult.fErrorMessage = Ex.Message;
                return _DorlevelAIResult;
            }
            finally
            {
                // Runs in both the success and failure paths, so the engine is released even when
                // RunForecast throws.
                _ForecastEngine.Dispose();
            }
        }

        /// <summary>
        /// On success only fIsSuccess is set; no result object is attached to the reply.
        /// </summary>
        [NetContext]
        [DorlevelTrusted]
        [HttpPost]
        public DorlevelAIResult Apriori([FromBody] string pAprioriInputData)
        {
            var _DorlevelAIResult = new DorlevelAIResult();
            var _PythonAprioriEngine = new PythonAprioriEngine();

            try
            {
                Utils.Log(Utils.GetUserIP(Request.GetOwinContext().Request) + " > AIController > RunApriori", LogType.MethodLog);

                var _NetContextInfo = Request.GetNetContextInfo();

                _PythonAprioriEngine.RunApriori(pAprioriInputData, _NetContextInfo);

                _DorlevelAIResult.fIsSuccess = true;
                return _DorlevelAIResult;
            }
            catch (Exception)
            {
                // The exception itself is discarded. The message and code come from the engine's
                // fAIResult as it stands when the exception escapes.
                _DorlevelAIResult.fIsSuccess = false;
                _DorlevelAIResult.fErrorMessage = _PythonAprioriEngine.fAIResult.fErrorMessage;
                _DorlevelAIResult.fErrorCode = _PythonAprioriEngine.fAIResult.fErrorCode;
                return _DorlevelAIResult;
            }
            finally
            {
                _PythonAprioriEngine.Dispose();
            }
        }

        [NetContext]
        [DorlevelTrusted]
        [HttpPost]
        public DorlevelAIResult RunOutlierDetection([FromBody] string pOutlierInputData)
        {
            // No result object is built here. The engine's fOutlierResult is returned on both
            // success and failure, so the caller must read the outcome from that object.
            var _PythonOutlierEngine = new PythonOutlierEngine();

            try
            {
                Utils.Log(Utils.GetUserIP(Request.GetOwinContext().Request) + " > AIController > RunOutlierDetection", LogType.MethodLog);

                var _NetContextInfo = Request.GetNetContextInfo();

                _PythonOutlierEngine.RunOutlierDetection(pOutlierInputData, _NetContextInfo);

                return _PythonOutlierEngine.fOutlierResult;
            }
            catch
            {
                return _PythonOutlierEngine.fOutlierResult;
            }
            finally
            {
                _PythonOutlierEngine.Dispose();
            }
        }

        /// <summary>
        /// Follows the same pattern as Apriori and drives the engine's RunCustomerSegmentation_RFM.
        /// </summary>
        [NetContext]
        [DorlevelTrusted]
        [HttpPost]
        public DorlevelAIResult MusteriSegmentasyonu([FromBody] string pCustomerSegmentationInputData)
        {
            var _DorlevelAIResult = new DorlevelAIResult();
            var _CustomerSegmentationEngine = new CustomerSegmentationEngine();

            try
            {
                Utils.Log(Utils.GetUserIP(Request.GetOwinContext().Request) + " > AIController > RunCustomerSegmentation", LogType.MethodLog);

                var _NetContextInfo = Request.GetNetContextInfo();

                _CustomerSegmentationEngine.RunCustomerSegmentation_RFM(pCustomerSegmentationInputData, _NetContextInfo);

                _DorlevelAIResult.fIsSuccess = true;
                return _DorlevelAIResult;
            }
            catch (Exception)
            {
                _DorlevelAIResult.fIsSuccess = false;
                _DorlevelAIResult.fErrorMessage = _CustomerSegmentationEngine.fAIResult.fErrorMessage;
                _DorlevelAIResult.fErrorCode = _CustomerSegmentationEngine.fAIResult.fErrorCode;
                return _DorlevelAIResult;
            }
            finally
            {
                _CustomerSegmentationEngine.Dispose();
            }
        }

        [NetContext]
        [DorlevelTrusted]
        [HttpPost]
        public FaturaVadeResult FaturaVadeGunuTahmini([FromBody] string pInvoicePaymentDayPredictionInputData)
        {
            // Starts as an empty FaturaVadeResult. If the engine throws before returning, this
            // initial object is the one that receives the error details in the catch.
            var _DorlevelAIResult = new FaturaVadeResult();
            var _InvoicePaymentDayPredictionEngine = new InvoicePaymentDayPredictionEngine();

            try
            {
                Utils.Log(Utils.GetUserIP(Request.GetOwinContext().Request) + " > AIController > RunInvoicePaymentDayPrediction", LogType.MethodLog);

                var _NetContextInfo = Request.GetNetContextInfo();

                // The engine's returned object replaces the initial one, and fIsSuccess is then
                // forced to true on it.
                _DorlevelAIResult = _InvoicePaymentDayPredictionEngine.RunInvoicePaymentDayPrediction(pInvoicePaymentDayPredictionInputData, _NetContextInfo);

                _DorlevelAIResult.fIsSuccess = true;
                return _DorlevelAIResult;
            }
            catch (Exception)
            {
                _DorlevelAIResult.fIsSuccess = false;
                _DorlevelAIResult.fErrorMessage = _InvoicePaymentDayPredictionEngine.fAIResult.fErrorMessage;
                _DorlevelAIResult.fErrorCode = _InvoicePaymentDayPredictionEngine.fAIResult.fErrorCode;
                return _DorlevelAIResult;
            }
            finally
            {
                _InvoicePaymentDayPredictionEngine.Dispose();
            }
        }

        [NetContext]
        [DorlevelTrusted]
        [HttpPost]
        public DorlevelAIResult VadeGunuTahmini([FromBody] string pPaymentDayPredictionInputData)
        {
            // Follows the same pattern as Apriori: no result object on success, and on failure the
            // error details are copied from the engine's fAIResult.
            var _DorlevelAIResult = new DorlevelAIResult();
            var _PaymentDayPredictionEngine = new PaymentDayPredictionEngine();

            try
            {
                Utils.Log(Utils.GetUserIP(Request.GetOwinContext().Request) + " > AIController > RunPaymentDayPrediction", LogType.MethodLog);

                var _NetContextInfo = Request.GetNetContextInfo();

                _PaymentDayPredictionEngine.RunPaymentDayPrediction(pPaymentDayPredictionInputData, _NetContextInfo);

                _DorlevelAIResult.fIsSuccess = true;
                return _DorlevelAIResult;
            }
            catch (Exception)
            {
                _DorlevelAIResult.fIsSuccess = false;
                _DorlevelAIResult.fErrorMessage = _PaymentDayPredictionEngine.fAIResult.fErrorMessage;
                _DorlevelAIResult.fErrorCode = _PaymentDayPredictionEngine.fAIResult.fErrorCode;
                return _DorlevelAIResult;
            }
            finally
            {
                _PaymentDayPredictionEngine.Dispose();
            }
        }

        /// <summary>
        /// Touches no database, file or engine, so a true reply shows only that the web host is
        /// answering.
        /// </summary>
        [HttpGet]
        public bool HealthCheck()
        {
            return true;
        }

        /// <summary>
        /// Joins a caller-supplied name onto the application directory and throws
        /// UnauthorizedAccessException when the resolved path falls outside it.
        /// </summary>
        private static string GetBaseDirectoryFilePath(string pFileName)
        {
            string _BaseDir = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
            // The trailing separator makes the prefix test below match only paths inside the
            // directory; without it, a base of C:\app would also accept C:\app2\file.csv.
            if (!_BaseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                _BaseDir += Path.DirectorySeparatorChar;
            }

            // GetFullPath collapses '..' segments before the check. With base C:\app\, the name
            // data.csv gives C:\app\data.csv and passes, while ..\x.csv gives C:\x.csv and throws.
            string _FullPath = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + "\\" + pFileName);
            if (!_FullPath.StartsWith(_BaseDir, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("The file must be inside the application directory.");
            }

            return _FullPath;
        }
    }

    /// <summary>
    /// Holds the settings for an apriori run as plain settable properties with no validation, so
    /// any value not supplied keeps its type default: null for fKisit and the strings, 0 for the
    /// integers, and false for the flags.
    /// </summary>
    public class PythonAprioriInput
    {
        public DateTime fBasTar { get; set; }
        public DateTime fBitTar { get; set; }
        public string fCariKodu { get; set; }
        public string fCariGrup { get; set; }
        public int fDestekOran { get; set; }
        public int fGuvenOran { get; set; }
        public int fAnalizYontemi { get; set; }
        public int fKisitYonu { get; set; }
        public List<string> fKisit { get; set; }
        public bool fMerkezIsletme { get; set; }
        public bool fMerkezSube { get; set; }
        public bool fSubelerDahil { get; set; }
    }
}
