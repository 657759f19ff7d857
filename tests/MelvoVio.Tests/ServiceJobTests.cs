using System;
using System.Collections.Generic;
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
    /// the forecast models and the database.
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
            foreach (var exact in new[] { "ftyProphet", "ftyATA" })
                Assert.Equal(new[] { 58.0, 60.0, 62.0 }, models[exact]["fResultList"].Skip(24).Select(v => Math.Round((double)v)));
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
    }
}
