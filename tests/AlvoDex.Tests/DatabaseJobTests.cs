using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AlvoDex.Tests
{
    /// <summary>
    /// The jobs that read the ERP's database through the SQL Server stand-in (001_AlvoDex/sql).
    /// </summary>
    public class DatabaseJobTests : IClassFixture<HostFixture>
    {
        private readonly HostFixture _fixture;

        public DatabaseJobTests(HostFixture fixture)
        {
            _fixture = fixture;
        }

        private JArray Rows(JObject answer)
        {
            Assert.True((bool)answer["isSuccess"], (string)answer["message"] + (string)answer["data"]);
            return JArray.Parse((string)answer["data"]);
        }

        [Fact]
        public void Tiger_customer_list_gives_the_debtors_of_the_special_code_and_the_overdue_debts()
        {
            var rows = Rows(_fixture.Send(_fixture.Host("tiger"), 5, new { selectedAmountType = 1, code1 = "IST" }));
            Assert.NotEmpty(rows);
            Assert.All(rows, r => Assert.Equal(("120.01.001", 1000.0), ((string)r["customercode"], (double)r["toplam_borc"])));
            // Any other amount type ages the overdue debts (TOP 100 PERCENT subquery): 1500 due 2024-02-10 less 500 paid.
            var aging = Rows(_fixture.Send(_fixture.Host("tiger"), 5, new { selectedAmountType = 2, code1 = "" }));
            Assert.Equal(new[] { ("120.01.001", 1000.0, (DateTime.Today - new DateTime(2024, 2, 10)).TotalDays), ("120.01.002", 3000.0, (DateTime.Today - new DateTime(2024, 3, 20)).TotalDays) },
                aging.Select(r => ((string)r["customercode"], (double)r["amount"], (double)r["GUN"])).OrderBy(r => r.Item1));
        }

        [Fact]
        public void Dorlevel_customer_list_by_filter_gives_balances_overdue_debts_and_invoices_of_the_group()
        {
            var rows = Rows(_fixture.Send(_fixture.Host("dorlevel"), 5, new { selectedAmountType = 1, dorlevelGroupCode = "TOPTAN", code1 = "", companyNr = "0", firmNumber = "1" }));
            Assert.Equal(new[] { ("M001", 1000.0), ("M003", 3200.0) }, rows.Select(r => ((string)r["customercode"], (double)r["amount"])).OrderBy(r => r.Item1));
            var aging = Rows(_fixture.Send(_fixture.Host("dorlevel"), 5, new { selectedAmountType = 2, dorlevelGroupCode = "TOPTAN", code1 = "", companyNr = "0", firmNumber = "1" }));
            Assert.Equal(new[] { ("M001", 1000.0, (DateTime.Today - new DateTime(2024, 2, 10)).TotalDays), ("M003", 3200.0, (DateTime.Today - new DateTime(2024, 3, 15)).TotalDays) },
                aging.Select(r => ((string)r["customercode"], (double)r["amount"], (double)r["gun"])).OrderBy(r => r.Item1));
            var invoices = Rows(_fixture.Send(_fixture.Host("dorlevel"), 5, new { selectedAmountType = 3, dorlevelGroupCode = "TOPTAN", code1 = "", companyNr = "0", firmNumber = "1", invoiceNumber = "0002" }));
            Assert.Equal(("M003", "ORN2024000000002", 3200.0), invoices.Select(r => ((string)r["customercode"], (string)r["gibinvoicenumber"], (double)r["amount"])).Single());
        }

        [Fact]
        public void Customer_info_reads_the_customer_picked_in_the_host()
        {
            var tiger = JObject.Parse((string)_fixture.Send(_fixture.Host("tiger"), 8)["data"]);
            Assert.Equal(("120.01.002", "11111111110", "3124440002"), ((string)tiger["code"], (string)tiger["tckn"], (string)tiger["phone"]));
            var dorlevel = JObject.Parse((string)_fixture.Send(_fixture.Host("dorlevel"), 8)["data"]);
            Assert.Equal(("M002", "Kaya İnşaat A.Ş.", "11111111110"), ((string)dorlevel["code"], (string)dorlevel["description"], (string)dorlevel["tckn"]));
        }

        [Fact]
        public void Group_codes_list_each_special_code_slot()
        {
            var codes = JObject.Parse((string)_fixture.Send(_fixture.Host("tiger"), 2)["data"]);
            Assert.Equal(new[] { "ANK", "IST", "IZM" }, JArray.Parse((string)codes["code1List"]).Select(r => (string)r["value"]).OrderBy(v => v));
            Assert.Equal("BAYI - Bayi", (string)JArray.Parse((string)codes["code2List"]).Single()["label"]);
            Assert.Equal(JTokenType.Null, codes["dorlevelGroupCodes"].Type);
        }

        [Fact]
        public void Erp_parameter_lists_follow_the_erp()
        {
            var tiger = JObject.Parse((string)_fixture.Send(_fixture.Host("tiger"), 16)["data"]);
            Assert.Contains("PRJ02 - ", JArray.Parse((string)tiger["ProjectCodes"]).Select(r => (string)r["label"]));
            Assert.Equal("TAHSILAT", (string)JArray.Parse((string)tiger["AuthCodes"]).Single()["value"]);
            var dorlevel = JObject.Parse((string)_fixture.Send(_fixture.Host("dorlevel"), 16)["data"]);
            Assert.Equal("KK", (string)JArray.Parse((string)dorlevel["DekontSerialCodes"]).Single()["value"]);
            Assert.Equal(JTokenType.Null, dorlevel["SpecialCodes"].Type);
        }

        [Fact]
        public void Sql_generator_runs_the_sql_the_service_generates()
        {
            var rows = Rows(_fixture.Send(_fixture.Host("dorlevel"), 18, new { Type = "dorlevelCustomerBalance", Parameters = new { customerCode = "M001" } }));
            Assert.Equal(1000.0, (double)rows.Single()["BAKIYE"]);
            Assert.Contains(_fixture.Api.Received, r => r.Path.EndsWith("/sqlgenerator/generate-sql-from-type") && r.Body.Contains("M001"));
            Assert.Equal("", (string)_fixture.Send(_fixture.Host("dorlevel"), 18, new { Type = "unknown" })["data"]);
        }
    }
}
