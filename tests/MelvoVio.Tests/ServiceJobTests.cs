using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using BriraRia;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MelvoVio.Tests
{
    /// <summary>
    /// The AI controller's service jobs through the OWIN host: health, trust, CORS, R, Python,
    /// the forecast models and the database; then its database jobs (Python over SQLAlchemy and
    /// FreeTDS) on the sample rows of 002_MelvoVio/sql/DORLEVELTEST.sql, in branch 0 of company
    /// DORLEVELTEST as user DEMO.
    /// </summary>
    [Collection("Service")]
    public class ServiceJobTests
    {
        private readonly ServiceFixture _service;

        public ServiceJobTests(ServiceFixture service) => _service = service;

        [Fact]
        public void HealthCheckAnswersTrueWithCorsHeaders()
        {
            var response = _service.Client.GetAsync("HealthCheck").Result;
            Assert.Equal("true", response.Content.ReadAsStringAsync().Result);
            Assert.Equal("*", response.Headers.GetValues("Access-Control-Allow-Origin").Single());
            Assert.Equal("*", response.Headers.GetValues("Access-Control-Allow-Methods").Single());
        }

        [Fact]
        public void PreflightOptionsIsTurnedFrom405To200ButOtherMethodsStay405()
        {
            var options = _service.Client.SendAsync(new HttpRequestMessage(HttpMethod.Options, "HealthCheck")).Result;
            Assert.Equal(HttpStatusCode.OK, options.StatusCode);
            Assert.Equal("*", options.Headers.GetValues("Access-Control-Allow-Headers").Single());
            var post = _service.Client.PostAsync("HealthCheck", new StringContent("")).Result;
            Assert.Equal(HttpStatusCode.MethodNotAllowed, post.StatusCode);
        }

        [Fact]
        public void UntrustedCallersAreRefused()
        {
            var withoutKey = _service.Request(HttpMethod.Get, "TestDB");
            withoutKey.Headers.Remove(DorlevelTrustedAttribute.HeaderName);
            Assert.Equal(HttpStatusCode.Unauthorized, _service.Client.SendAsync(withoutKey).Result.StatusCode);
            var wrongKey = _service.Request(HttpMethod.Get, "TestDB");
            wrongKey.Headers.Remove(DorlevelTrustedAttribute.HeaderName);
            wrongKey.Headers.Add(DorlevelTrustedAttribute.HeaderName, "not-a-key");
            Assert.Equal(HttpStatusCode.Unauthorized, _service.Client.SendAsync(wrongKey).Result.StatusCode);
        }

        [Fact]
        public void TestRForecastsTwentyDaysWithNnar()
        {
            var forecast = _service.Send<List<double>>(_service.Request(HttpMethod.Get, "TestR"));
            var input = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "arima_input.csv")).Select(double.Parse).ToList();
            Assert.Equal(20, forecast.Count);
            Assert.All(forecast, v => Assert.InRange(v, input.Min() - 50, input.Max() + 50));
        }

        [Fact]
        public void TestPythonForecastsHundredStepsOfTheCsv()
        {
            File.WriteAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "python_input.csv"), Enumerable.Range(0, 40).Select(i => (i % 2 == 0 ? 5 : 15).ToString()));
            var text = _service.Send<string>(_service.Request(HttpMethod.Post, "TestPython?pCsvFileName=python_input.csv"));
            var values = text.TrimEnd(',').Split(',').Select(double.Parse).ToList();
            Assert.EndsWith(",", text);
            Assert.Equal(100, values.Count);
            Assert.InRange(values[0], 5, 15);
        }

        [Fact]
        public void TestPythonRefusesFilesOutsideTheServiceFolder()
        {
            var response = _service.Client.SendAsync(_service.Request(HttpMethod.Post, "TestPython?pCsvFileName=../../settings.json")).Result;
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Contains("inside the application directory", response.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void RunForecastRunsEveryModelOverTheSeries()
        {
            // A straight line, 10, 12, ... 56, monthly from January 2022: its continuation is 58, 60, 62.
            var series = Enumerable.Range(0, 24).Select(i => 10.0 + 2 * i).ToArray();
            var input = new PythonForecastInput
            {
                fActualList = series, fPeriodType = 2, fForecastPeriod = 3, fStartDate = new DateTime(2022, 1, 1), fStartPeriod = 1, fStartYear = 2022,
                fRunARIMA = true, fRunNNAR = true, fRunBATS = true, fRunProphet = true, fRunmSSA = true, fRunATA = true
            };
            var result = _service.Send<DorlevelAIResult>(_service.Request(HttpMethod.Post, "RunForecast", ServiceFixture.Base64Json(input)));
            Assert.True(result.fIsSuccess, result.fErrorMessage);
            var models = (JObject)result.fResultObject;
            Assert.Equal(new[] { "ftyARIMA", "ftyBATS", "ftyProphet", "ftymSSA", "ftyNNAR", "ftyATA" }, models.Properties().Select(p => p.Name));
            foreach (var model in models.Properties())
            {
                Assert.Equal(-1, (int)model.Value["fErrorCode"]);
                var values = model.Value["fResultList"].Select(v => (double)v).ToList();
                Assert.Equal(27, values.Count);
                Assert.InRange(values[25], 50, 70);
            }
            foreach (var exact in new[] { "ftyARIMA", "ftyBATS", "ftyProphet", "ftyATA" })
                Assert.Equal(new[] { 58.0, 60.0, 62.0 }, models[exact]["fResultList"].Skip(24).Select(v => Math.Round((double)v)));

            // The R models' series starts in the input's year and period, January 2022.
            Utils._REngine.Evaluate("ts_start <- start(ts)");
            Assert.Equal(new[] { 2022.0, 1.0 }, Utils._REngine.GetSymbol("ts_start").AsNumeric());
            // The first fitted value stands in period 0 for ARIMA; ATA has none there, its first is in period 1.
            Assert.Equal(0, (int)models["ftyARIMA"]["fActualResultFirstPeriod"]);
            Assert.Equal(1, (int)models["ftyATA"]["fActualResultFirstPeriod"]);
        }

        [Fact]
        public void RunForecastKeepsAFailingModelsErrorAndTheOthersResults()
        {
            // Two points: ATA forecasts them (one step of error cannot tell a trend: the level
            // 1.5 is the average of the two), NNAR cannot fit so few.
            var input = new PythonForecastInput { fActualList = new[] { 1.0, 2.0 }, fPeriodType = 0, fForecastPeriod = 2, fStartYear = 2020, fRunNNAR = true, fRunATA = true };
            var result = _service.Send<DorlevelAIResult>(_service.Request(HttpMethod.Post, "RunForecast", ServiceFixture.Base64Json(input)));
            var models = (JObject)result.fResultObject;
            Assert.Equal(3, (int)models["ftyNNAR"]["fErrorCode"]);
            Assert.Empty(models["ftyNNAR"]["fResultList"]);
            Assert.Equal(new[] { 1.5, 1.5 }, models["ftyATA"]["fResultList"].Skip(2).Select(v => Math.Round((double)v, 6)));
        }

        [Fact]
        public void TestDBReadsAStockCodeOfTheCompany()
        {
            Assert.Equal("Query1 Stok Kodu: HIZ001", _service.Send<string>(_service.Request(HttpMethod.Get, "TestDB")));
        }

        private T Post<T>(string action, object input) =>
            _service.Send<T>(_service.Request(HttpMethod.Post, action, ServiceFixture.Base64Json(input)));

        private static DataTable Query(string sql)
        {
            // Not in the test thread's ambient transaction, which would keep the first read's snapshot.
            var builder = new SqlConnectionStringBuilder(Utils.DorlevelDetails.ConnectionString) { InitialCatalog = "DORLEVELTEST", Enlist = false };
            using (var adapter = new SqlDataAdapter(sql, builder.ConnectionString))
            {
                var table = new DataTable();
                adapter.Fill(table);
                return table;
            }
        }

        [Fact]
        public void AprioriWritesTheRulesOfTheFrequentPair()
        {
            // November's five sales invoices: ST-A (KIRMIZI) and ST-B are together in 3 of 5 (support 0.6), each in 4 of 5;
            // ST-A => ST-B has confidence 0.6 / 0.8 = 0.75, lift 0.75 / 0.8 = 0.9375, leverage 0.6 - 0.64 = -0.04.
            var input = new PythonAprioriInput { fBasTar = new DateTime(2026, 11, 1), fBitTar = new DateTime(2026, 11, 30), fDestekOran = 50, fGuvenOran = 70, fKisit = new List<string>() };
            var result = Post<DorlevelAIResult>("Apriori", input);
            Assert.True(result.fIsSuccess, result.fErrorMessage);
            var rules = Query("SELECT LHS, LHS_YAPKOD, RHS, RHS_YAPKOD, SUPPORT, CONFIDENCE, LIFT, LEVERAGE, KURAL_DETAY FROM TBLAPRIORIRESULT WHERE KAYITYAPANKUL = 'DEMO' ORDER BY ILISKI_NO").Rows.Cast<DataRow>()
                .Select(r => string.Join("|", r.ItemArray.Select(v => v is double d ? Math.Round(d, 6).ToString(System.Globalization.CultureInfo.InvariantCulture) : v.ToString())));
            Assert.Equal(new[] { "ST-A|KIRMIZI|ST-B||0.6|0.75|0.9375|-0.04|ST-A (KIRMIZI) => ST-B", "ST-B||ST-A|KIRMIZI|0.6|0.75|0.9375|-0.04|ST-B => ST-A (KIRMIZI)" }, rules);

            // No itemset is in 90 % of the invoices: the code's 7221.
            input.fDestekOran = 90;
            result = Post<DorlevelAIResult>("Apriori", input);
            Assert.False(result.fIsSuccess);
            Assert.Equal(7221, result.fErrorCode);
        }

        [Fact]
        public void OutlierDetectionFindsTheLinesOutsideTheIqrFences()
        {
            var input = new PythonOutlierInput { fBastar = new DateTime(2026, 11, 1), fBittar = new DateTime(2026, 11, 30) };
            Func<JToken, string> line = o => $"{o["fFISNO"]}/{o["fSIRA"]} {o["fHES_KOD"]} {o["fREF_KOD"]} {o["fTUTAR"]}";

            // Per account: 600.01's 10 lies below 500 - 1.5 * 20; among all of 770.01's lines the 400 is ordinary.
            var result = Post<DorlevelAIResult>("RunOutlierDetection", input);
            Assert.True(result.fIsSuccess, result.fErrorMessage);
            Assert.Equal(new[] { "M003/1 600.01  10" }, ((JArray)result.fResultObject).Select(line));

            // Per account and reference: among R1's 100 to 130 the 400 lies above 130 + 1.5 * 20.
            input.fRefKodBazinda = true;
            result = Post<DorlevelAIResult>("RunOutlierDetection", input);
            Assert.Equal(new[] { "M003/1 600.01  10", "M005/2 770.01 R1 400" }, ((JArray)result.fResultObject).Select(line).OrderBy(s => s));

            // Per account and project: M003's 10 stands alone in project P01, so Q1 = Q3 = 10 and IQR is 0: no line lies outside.
            input.fRefKodBazinda = false;
            input.fProjeKodBazinda = true;
            result = Post<DorlevelAIResult>("RunOutlierDetection", input);
            Assert.True(result.fIsSuccess, result.fErrorMessage);
            Assert.Empty(((JArray)result.fResultObject).Select(line));
        }

        [Fact]
        public void CustomerSegmentationScoresRecencyFrequencyAndMonetaryValue()
        {
            // On 1 December: last sales 29, 26, 21, 16 and 11 days ago; 3, 5, 2, 2 and 2 lines; 350, 2700, 150, 3000 and 10.
            var result = Post<DorlevelAIResult>("MusteriSegmentasyonu", new PythonMusteriSegmentasyonuInput { fBazTar = new DateTime(2026, 12, 1) });
            Assert.True(result.fIsSuccess, result.fErrorMessage);
            var segments = Query("SELECT CARI_KODU, RECENCY, FREQUENCY, MONETARY, RFM_SCORE, SEGMENTKOD FROM TBLMUSTERISEGMENTASYONRESULT WHERE KAYITYAPANKUL = 'DEMO' ORDER BY CARI_KODU").Rows.Cast<DataRow>()
                .Select(r => string.Join(" ", r.ItemArray));
            Assert.Equal(new[] { "120.A01 29 3 350 143 S0009", "120.A02 26 5 2700 254 S0008", "120.A03 21 2 150 312 S0007", "120.A04 16 2 3000 425 S0002", "120.A05 11 2 10 531 S0002" }, segments);

            // One customer's values can't be cut into five score bands: the code's 7224.
            result = Post<DorlevelAIResult>("MusteriSegmentasyonu", new PythonMusteriSegmentasyonuInput { fBazTar = new DateTime(2026, 12, 1), fKisitlar = " AND STHAR_ACIKLAMA = '120.A01'" });
            Assert.False(result.fIsSuccess);
            Assert.Equal(7224, result.fErrorCode);
        }

        [Fact]
        public void InvoiceDueDayPredictionLearnsTheCustomersDelay()
        {
            // 120.A01 paid every invoice five days after its due day: one due in 40 days is paid in 45.
            var result = Post<FaturaVadeResult>("FaturaVadeGunuTahmini", new PythonFaturaVadeGunuTahminInput { fCariKodu = "120.A01", fBorc = 1500, fBelgeVadeGun = 40 });
            Assert.True(result.fIsSuccess, result.fErrorMessage);
            Assert.Equal("45", result.fResultObject);

            // A customer with no paid invoice leaves nothing to learn from.
            result = Post<FaturaVadeResult>("FaturaVadeGunuTahmini", new PythonFaturaVadeGunuTahminInput { fCariKodu = "120.A05", fBorc = 1500, fBelgeVadeGun = 40 });
            Assert.False(result.fIsSuccess);
            Assert.Equal(6628, result.fErrorCode);
        }

        [Fact]
        public void DueDayPredictionWritesTheOpenInvoicesOfCustomersWithHistory()
        {
            // 120.A01's open invoices are due in 40 and 90 days: paid in 45 and 95. 120.A02 has no paid invoice: no row.
            var result = Post<DorlevelAIResult>("VadeGunuTahmini", new PythonVadeGunuTahminInput());
            Assert.True(result.fIsSuccess, result.fErrorMessage);
            var days = Query("SELECT CARI_INCKEYNO, VADEGUN FROM TBLVADETAHMINRESULT WHERE KAYITYAPANKUL = 'DEMO' ORDER BY CARI_INCKEYNO").Rows.Cast<DataRow>()
                .Select(r => r[0] + " " + Math.Round(Convert.ToDouble(r[1]), 6));
            Assert.Equal(new[] { "5 45", "6 95" }, days);
        }
    }
}
