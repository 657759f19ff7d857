using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using BriraRia;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MelvoVio.Tests
{
    /// <summary>
    /// The AI controller's database jobs (Python over SQLAlchemy and FreeTDS) on the sample rows of
    /// 002_MelvoVio/sql/DORLEVELTEST.sql, in branch 0 of company DORLEVELTEST as user DEMO.
    /// </summary>
    [Collection("Service")]
    public class DatabaseJobTests
    {
        private readonly ServiceFixture _service;

        public DatabaseJobTests(ServiceFixture service) => _service = service;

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
