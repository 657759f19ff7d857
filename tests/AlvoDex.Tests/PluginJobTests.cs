using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using AlvoDex.Model;
using AlvoDex.Settings;
using AlvoDex.Shared.Enums;
using LogoHost;
using NetOpenX50;
using Newtonsoft.Json.Linq;
using UnityObjects;
using Xunit;

namespace AlvoDex.Tests
{
    /// <summary>
    /// Each test sends the plug-in a request through the host stand-in, as the collection client
    /// would, and checks the answer, what the ERP stand-ins kept and what the collection API got.
    /// </summary>
    public class PluginJobTests : IClassFixture<HostFixture>
    {
        private readonly HostFixture _fixture;

        public PluginJobTests(HostFixture fixture)
        {
            _fixture = fixture;
        }

        private JObject[] AfterIntegrationOrders(params int[] orderIds) => _fixture.Api.Received
            .Where(r => r.Path.EndsWith("/integration/afterIntegrationOrder"))
            .Select(r => JObject.Parse(r.Body))
            .Where(b => orderIds.Contains((int)b["Orderid"]))
            .OrderBy(b => (int)b["Orderid"]).ToArray();

        [Fact]
        public void Tiger_integration_posts_a_card_voucher_per_collection_and_reports_each()
        {
            var host = _fixture.Host("tiger");
            var answer = _fixture.Send(host, 12, new object[]
            {
                new { orderId = 201, Ordercode = "SP_000201", OrderDate = "2024-03-04T10:15:30", Lastamount = "1500", installment = 1, ErpSyncType = 3,
                      customerCode = "120.01.001", Customername = "Deniz Gıda Ltd.", ErpBankCode = "BNK.POS.01", cardMask = "555555******1111" },
                new { orderId = 202, Ordercode = "SP_000202", OrderDate = "2024-03-04T11:00:00", Lastamount = "3000,75", installment = 3, ErpSyncType = 3,
                      customerCode = "120.01.002", Customername = "Kaya İnşaat A.Ş.", ErpBankCode = "BNK.POS.01", cardMask = "444444******2222" }
            }, 1);

            Assert.True((bool)answer["isSuccess"], (string)answer["message"]);
            var results = JArray.Parse((string)answer["data"]);
            Assert.All(results, r => Assert.True((bool)r["IsSuccess"], (string)r["ErrorDesc"]));
            var vouchers = UnityApplication.Posted.Where(v => v.DataFields.FieldByName("NOTES1").Value.ToString().EndsWith("/Sanal Pos Ödeme")).ToList();
            var instalments = vouchers.Single(v => (string)v.DataFields.FieldByName("ARP_CODE").Value == "120.01.002");
            Assert.Equal("70", (string)instalments.DataFields.FieldByName("TYPE").Value);
            Assert.Equal("3 Taksit Ödeme", (string)instalments.DataFields.FieldByName("NOTES2").Value);
            Assert.Equal("120.01", (string)instalments.DataFields.FieldByName("GL_CODE").Value);
            var line = instalments.DataFields.FieldByName("TRANSACTIONS").Lines[0];
            Assert.Equal("3000.75", (string)line.FieldByName("CREDIT").Value);
            Assert.Equal("3000.75", (string)JArray.Parse((string)line.FieldByName("PAYMENT_LIST").Value).Single()["TOTAL"]);
            Assert.Equal("102.01", (string)line.FieldByName("BANK_GL_CODE").Value);

            var reports = AfterIntegrationOrders(201, 202);
            Assert.Equal(2, reports.Length);
            Assert.All(reports, r => Assert.True((bool)r["IsSuccessful"]));
            Assert.Equal((string)instalments.DataFields.FieldByName("NUMBER").Value, (string)reports[1]["ErpFisNo"]);
            Assert.Equal(((int)instalments.DataFields.FieldByName("INTERNAL_REFERENCE").Value).ToString(), (string)reports[1]["ReturnResult"]);
        }

        [Fact]
        public void Dorlevel_integration_splits_instalments_into_voucher_lines_and_posts_cash()
        {
            var host = _fixture.Host("dorlevel");
            var answer = _fixture.Send(host, 12, new object[]
            {
                new { orderId = 101, Ordercode = "SP_000101", OrderDate = "2024-03-04T10:15:00", Lastamount = "1200,00", installment = 3, isinstallmentrefraction = true,
                      ErpSyncType = 3, customerCode = "M001", Customername = "Deniz Gıda Ltd.", ErpBankCode = "BNK01", Erpdocumentserialcode = "KK", Erpprojectcode = "PRJ01" },
                new { orderId = 102, Ordercode = "SP_000102", OrderDate = "2024-03-04T11:00:00", Lastamount = "250.50", installment = 1, ErpSyncType = 1,
                      customerCode = "M002", Customername = "Kaya İnşaat A.Ş.", ErpBankCode = "KASA01" }
            }, 1);

            Assert.True((bool)answer["isSuccess"], (string)answer["message"]);
            var results = JArray.Parse((string)answer["data"]);
            Assert.All(results, r => Assert.True((bool)r["IsSuccess"], (string)r["ErrorDesc"]));
            var voucher = PostedRecords.Dekontlar.Last(d => d.Kalemler.Any(k => k.Fisno == "SP_000101"));
            var customerLines = voucher.Kalemler.Where(k => k.B_A == "A").ToList();
            Assert.Equal(new[] { 30, 60, 90 }, customerLines.Select(k => k.ValorGun));
            Assert.All(customerLines, k => Assert.Equal(400, k.Tutar, 6));
            var bankLine = voucher.Kalemler.Single(k => k.B_A == "B");
            Assert.Equal(("BNK01", "B", 1200.0), (bankLine.Kod, bankLine.C_M, bankLine.Tutar));
            Assert.Equal(voucher.Dekont_No.ToString(), (string)results[0]["ReturnResult"]);
            var cash = PostedRecords.KasaHareketleri.Last(k => k.Yedek9 == 102);
            Assert.Equal(("M002", "KASA01", 250.5), (cash.Kod, cash.KsMas_Kod, cash.Tutar));

            var reports = AfterIntegrationOrders(101, 102);
            Assert.Equal(2, reports.Length);
            Assert.All(reports, r => Assert.True((bool)r["IsSuccessful"]));
            Assert.Equal(cash.Sira.ToString(), (string)reports[1]["ReturnResult"]);
            Assert.Contains(_fixture.Api.Received, r => r.Authorization == "Bearer token-1");
        }

        [Fact]
        public void Failed_collections_are_reported_as_failed_while_the_others_post()
        {
            var dorlevel = _fixture.Send(_fixture.Host("dorlevel"), 12, new object[]
            {
                new { orderId = 111, Ordercode = "SP_000111", OrderDate = "2024-03-05T09:00:00", Lastamount = "1.250,75", installment = 1, ErpSyncType = 3,
                      customerCode = "M001", Customername = "Deniz Gıda Ltd.", ErpBankCode = "BNK01", Erpdocumentserialcode = "KK" },
                new { orderId = 112, Ordercode = "SP_000112", OrderDate = "2024-03-05T09:30:00", Lastamount = "99.90", installment = 2, ErpSyncType = 4,
                      customerCode = "M003", Customername = "Bulut Yazılım", ErpBankCode = "KASA01", erpcontractcode = "SZL01" }
            }, 1);
            var results = JArray.Parse((string)dorlevel["data"]);
            Assert.Equal(new[] { false, true }, results.Select(r => (bool)r["IsSuccess"]));
            var quick = PostedRecords.HizliTahsilatlar.Last(h => h.BelgeNo == "SP_000112");
            Assert.Equal(("M003", 2, "SZL01"), (quick.CariKod, quick.Tahsilatlar.Single().TaksitSay, quick.Tahsilatlar.Single().SozKodu));

            var tiger = _fixture.Send(_fixture.Host("tiger"), 12, new object[]
            {
                new { orderId = 211, Ordercode = "SP_000211", OrderDate = "2024-03-05T10:00:00", Lastamount = "10", installment = 1, ErpSyncType = 3,
                      customerCode = "120.01.003", Customername = "Bulut Yazılım" }
            }, 1);
            Assert.False((bool)JArray.Parse((string)tiger["data"]).Single()["IsSuccess"]);

            var reports = AfterIntegrationOrders(111, 112, 211);
            Assert.Equal(new[] { false, true, false }, reports.Select(r => (bool)r["IsSuccessful"]));
            Assert.False(string.IsNullOrWhiteSpace((string)reports[0]["ErrorDesc"]));
            Assert.Contains("banka hesap kodu", (string)reports[2]["ErrorDesc"]);
        }

        [Fact]
        public void Licence_key_comes_from_the_tiger_user_form_file_or_the_dorlevel_host()
        {
            var tiger = _fixture.Send(_fixture.Host("tiger"), 9);
            Assert.Equal("ORNEK-LISANS-YOK", (string)tiger["data"]);
            var dorlevel = _fixture.Send(_fixture.Host("dorlevel"), 9);
            Assert.Equal("Örnek Ticaret A.Ş.", (string)JObject.Parse((string)dorlevel["data"])["customer"]);
        }

        [Fact]
        public void Client_info_names_the_erp_firm_and_user()
        {
            var answer = _fixture.Send(_fixture.Host("dorlevel"), 10);
            var info = JObject.Parse((string)answer["data"]);
            Assert.Equal(("DORLEVEL", 1, "ADMIN"), ((string)info["erpType"], (int)info["firmNr"], (string)info["userName"]));
        }

        [Fact]
        public void A_right_is_granted_only_when_the_host_lists_it_among_the_users_rights()
        {
            var data = JObject.Parse(File.ReadAllText(Path.Combine(HostFixture.Folder, "tiger.json")));
            data["config"]["userRights"] = new JArray(new JObject { ["tag"] = (int)AppRight.VerifyIban });
            var file = Path.GetTempFileName();
            File.WriteAllText(file, data.ToString());
            new PluginHost(file).Load(Path.Combine(HostFixture.Folder, "AlvoDex.dll"), "AlvoDex.AppInit");
            var logic = new Logic();
            var isAuthorized = typeof(Logic).GetMethod("IsAuthorized", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.True((bool)isAuthorized.Invoke(logic, new object[] { AppRight.VerifyIban }));
            Assert.False((bool)isAuthorized.Invoke(logic, new object[] { AppRight.ViewNotPostedPurchaseInvoices }));
            File.Delete(file);
        }

        [Fact]
        public void Settings_whose_firm_and_user_info_cannot_be_read_fail_and_are_not_kept()
        {
            var instance = typeof(AppSettings).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static);
            instance.SetValue(null, new AppSettings
            {
                DbInfo = new DbInfoModel { ServerName = "127.0.0.1,1433", Username = "sa", Password = "wrong", DatabaseName = "TIGER" },
                FirmInfo = new FirmInfoModel { FirmNumber = 1, CurrentPeriod = 1, UserNumber = 1 },
                UserInfo = new UserInfoModel()
            });
            var read = typeof(AppSettings).GetMethod("AssignFirmInfoAndUserInfoFromDb", BindingFlags.NonPublic | BindingFlags.Static);
            Assert.IsType<SqlException>(Assert.Throws<TargetInvocationException>(() => read.Invoke(null, null)).InnerException);
            Assert.Null(instance.GetValue(null));
        }

        [Fact]
        public void Unknown_type_and_empty_body_answer_unsuccessfully()
        {
            var host = _fixture.Host("tiger");
            var unknown = _fixture.Send(host, 99);
            Assert.False((bool)unknown["isSuccess"]);
            Assert.Equal(99, (int)unknown["requestType"]);
            Assert.Contains("99", (string)unknown["message"]);
            var empty = JObject.Parse(host.ExecuteAction(""));
            Assert.False((bool)empty["isSuccess"]);
            Assert.False(string.IsNullOrEmpty((string)empty["message"]));
        }
    }
}
