using System.Text.Json.Nodes;
using TalroVia.Models;
using TalroVia.Repositories;
using Xunit;
using static TalroVia.Tests.TalroViaHost;

namespace TalroVia.Tests;

/// <summary>
/// The data jobs as the mobile app calls them, in a session of DORLEVELTEST branch 0, against the
/// sample rows of 012_TalroVia/sql.
/// </summary>
[Collection("TalroVia")]
public class DataJobsTests
{
    private readonly TalroViaHost _host;
    private readonly string _token;

    public DataJobsTests(TalroViaHost host)
    {
        _host = host;
        _token = host.OpenSession().Login.Token;
    }

    private JsonNode Get(string path) => _host.Get(path, _token);

    private JsonNode Post(string path, object body) => _host.Post(path, body, _token);

    private static string[] Ids(JsonNode answer) => answer["data"].AsArray().Select(d => (string)d["id"]).ToArray();

    [Fact]
    public void Customers_AreListedFilteredPagedAndSorted()
    {
        var all = Get("api/v1/Customers?count=true");
        Assert.Equal(new[] { "120.001", "120.002", "320.001" }, Ids(all));
        Assert.Equal(3, (int)all["count"]);
        Assert.Equal(10000m, (decimal)all["data"][0]["debt"]);

        Assert.Equal(new[] { "120.002" }, Ids(Get("api/v1/Customers?filter=contains(title,'Ege')")));
        Assert.Equal(new[] { "120.002", "320.001" }, Ids(Get("api/v1/Customers?limit=2&offset=1")));
        Assert.Equal(new[] { "320.001", "120.002" }, Ids(Get("api/v1/Customers?limit=2&orderby=title%20desc")));
        // A sort on a field the list lacks is passed over, and the rows still come.
        Assert.Equal(new[] { "120.001", "120.002", "320.001" }, Ids(Get("api/v1/Customers?orderby=balance")).Order());
    }

    [Fact]
    public void Customer_DetailCarriesItsRiskAndTransactionsFollowThePeriod()
    {
        var detail = Get("api/v1/Customers/120.001")["data"][0];
        Assert.Equal(10000m, (decimal)detail["balance"]);
        // Limit 50000 + guarantee 10000; used: open balance 10000 and open orders 2400.
        Assert.Equal(60000m, (decimal)detail["risk"]["assignedLimit"]);
        Assert.Equal(12400m, (decimal)detail["risk"]["activelyUsedLimit"]);
        Assert.Empty(Get("api/v1/Customers/999")["data"].AsArray());

        // Movements 40, 10, 3 and 0 days ago.
        Assert.Equal(4, Get("api/v1/Customers/120.001/transactions/Last10")["data"].AsArray().Count);
        Assert.Equal(3, Get("api/v1/Customers/120.001/transactions/Monthly")["data"].AsArray().Count);
        Assert.Equal(2, Get("api/v1/Customers/120.001/transactions/Weekly")["data"].AsArray().Count);
        Assert.Equal(4, Get("api/v1/Customers/120.001/transactions/Hourly")["data"].AsArray().Count);
    }

    [Fact]
    public void Stocks_AreListedWithDetailAndTransactions()
    {
        Assert.Equal(new[] { "HIZ001", "ST001", "ST002" }, Ids(Get("api/v1/Stocks")));

        var detail = Get("api/v1/Stocks/ST001")["data"][0];
        Assert.Equal(120m, (decimal)detail["quantity"]);
        Assert.Equal("TRY", (string)detail["currency"]["type"]);
        Assert.Equal(new[] { 100m, 20m }, detail["wareHouses"].AsArray().Select(w => (decimal)w["quantity"]));

        var weekly = Get("api/v1/Stocks/ST001/transactions/Weekly")["data"].AsArray();
        Assert.Equal(new[] { "F000002", "I000001" }, weekly.Select(t => (string)t["document"]["no"]));
        Assert.Empty(Get("api/v1/Stocks/YOK")["data"].AsArray());
    }

    [Fact]
    public void Orders_AreListedWithDetailAndDetailReport()
    {
        var orders = Get("api/v1/Orders")["data"].AsArray();
        Assert.Equal(new[] { "A000009", "S000001", "S000002" }, orders.Select(o => (string)o["orderNumber"]));

        var id = Uri.EscapeDataString((string)orders[1]["id"]);
        var detail = Get($"api/v1/Orders/{id}")["data"][0];
        Assert.Equal(2400m, (decimal)detail["price"]);
        Assert.Equal("Ahmet Yılmaz", (string)detail["salesRep"]["name"]);

        var report = PdfText(Get($"api/v1/Orders/{id}/detailReport"));
        Assert.Contains("S000001", report);
        Assert.Contains("ST001", report);
    }

    [Fact]
    public void Notifications_AreListedReportedAndChangeStatus()
    {
        var mine = Get("api/v1/Notifications");
        Assert.Contains("1", Ids(mine));
        Assert.DoesNotContain("3", Ids(mine));
        Assert.Equal("bildirim-1", (string)Get("api/v1/Notifications/1")["data"][0]["pdf_filename"]);
        Assert.Contains("Risk bildirimi", PdfText(Get("api/v1/Notifications/1/report")));
        Assert.Empty(Get("api/v1/Notifications/99")["data"].AsArray());

        Assert.True((bool)Post("api/v1/Notifications/changeStatus", new[] { new { id = "2", status = (int)NotificationStatus.Read } })["result"]);
        Assert.Equal((int)NotificationStatus.Read, (int)Get("api/v1/Notifications/2")["data"][0]["status"]);
    }

    [Fact]
    public void Subscription_LetsSendNotificationPushToTheDevice()
    {
        var notification = new { SSOUSERID = "1", COMPANY = "DORLEVELTEST", date = DateTime.Now, description = "Fatura onayı bekliyor", priority = 2, type = 5 };
        Assert.True((bool)Post("api/v1/subscribeDevice", new { device = new { id = "dev-1", model = "Pixel", version = "14", token = "tok-1", deviceOSType = "Android" } })["data"][0]);

        var sent = _host.Post("api/v1/Notifications/sendNotification", notification);
        Assert.True((bool)sent["data"][0]);
        Assert.Contains("Fatura onayı bekliyor", (string)Get("api/v1/Notifications?orderby=id%20desc&limit=1")["data"][0]["description"]);
        var pushed = JsonNode.Parse(File.ReadAllText(Path.Combine(_host.Root, "out", "push-record.json")))["Notifications"].AsArray().Last();
        Assert.Equal("tok-1", (string)pushed["Token"]);
        Assert.Equal("Fatura onayı bekliyor", (string)pushed["Content"]["body"]);

        // A device another user had subscribed moves to this user, whose own device stays subscribed.
        var owned = new Subscription { ID = "dev-9", TOKEN = "tok-9" };
        typeof(Subscription).GetProperty(nameof(Subscription.SSOUSERID)).SetValue(owned, 2);
        new SubscriptionRepository().Add(owned);
        Assert.True((bool)Post("api/v1/subscribeDevice", new { device = new { id = "dev-9", model = "Pixel", version = "14", token = "tok-9", deviceOSType = "Android" } })["data"][0]);
        var devices = JsonNode.Parse(File.ReadAllText(Path.Combine(_host.Root, "out", "push-record.json")), new JsonNodeOptions { PropertyNameCaseInsensitive = true })["Subscriptions"].AsArray();
        Assert.Equal(new[] { "dev-1", "dev-9" }, devices.Select(d => (string)d["DeviceId"]).Order());

        Assert.True((bool)Post("api/v1/unsubscribeDevice", new { device = new { id = "dev-1", token = "tok-1" } })["data"][0]);
        var notSent = _host.Post("api/v1/Notifications/sendNotification", notification);
        Assert.Equal("500", Code(notSent));
        Assert.Contains("has no subscribed device", (string)notSent["messages"][0]["message"]);
    }

    [Fact]
    public void WorkFlows_AreListedReportedAndApprovedThroughThe64BitHelper()
    {
        Assert.Contains("1", Ids(Get("api/v1/WorkFlows")));
        Assert.Equal("Customer", (string)Get("api/v1/WorkFlows/1")["data"][0]["document"]["type"]);
        Assert.Contains("Is akisi onayi", PdfText(Get("api/v1/WorkFlows/2/report")));

        var changed = Post("api/v1/WorkFlows/changeStatus", new { id = 3, status = 1, message = "Uygun" });
        Assert.Equal(1, (int)changed["data"][0]["status"]);
        Assert.Equal(1, (int)Get("api/v1/WorkFlows/3")["data"][0]["approvalStatus"]);
    }

    [Fact]
    public void Reports_AreListedSortedAndEachRendersItsPdf()
    {
        Assert.Equal(new[] { "1", "4", "3", "2" }, Ids(Get("api/v1/Reports?orderby=name%20asc")));

        var today = DateTime.Today;
        string Report(int id, string of = null) =>
            PdfText(Post($"api/v1/Reports/{id}", new { startDate = today.AddMonths(-2), endDate = today, id = of }));
        Assert.Contains("Tahsilat", Report(1, "120.001"));
        Assert.Contains("A000001", Report(2, "ST001"));
        Assert.Contains("S000002", Report(3));
        Assert.Contains("A000009", Report(4));

        // The dates bound the rows, DateTime.MinValue being no bound.
        Assert.DoesNotContain("F000001", PdfText(Post("api/v1/Reports/1", new { startDate = today.AddDays(-15), endDate = today, id = "120.001" })));
        Assert.Contains("F000001", PdfText(Post("api/v1/Reports/1", new { startDate = DateTime.MinValue, id = "120.001" })));

        // Without a customer or dates the report covers every customer.
        Assert.Contains("Tahsilat", PdfText(Post("api/v1/Reports/1", new { })));

        Assert.Equal("Invalid ReportId", (string)Post("api/v1/Reports/-1", new { })["messages"][0]["message"]);
        Assert.Equal("Invalid ReportId", (string)Post("api/v1/Reports/abc", new { })["messages"][0]["message"]);
    }

    [Fact]
    public void Dashboard_AnswersEachReportTypeForItsPeriod()
    {
        foreach (var type in Enum.GetNames<DashboardType>())
            Assert.True((bool)Get($"api/v1/Dashboard/{type}/Monthly")["result"], type);

        var sales = Get("api/v1/Dashboard/HighestSalesPrice/Monthly")["data"].AsArray();
        Assert.Equal(new[] { "ST002", "ST001" }, sales.Select(b => (string)b["name"]));
        Assert.Contains("Sales Amount: 9000", (string)sales[0]["description"]);

        // The credit card collection of ten days ago is in the month, not in the day.
        string CreditCard(string period) => (string)Get($"api/v1/Dashboard/Collections/{period}")["data"][0]["items"][1]["value"];
        Assert.StartsWith("1 pcs (700", CreditCard("Monthly"));
        Assert.Equal("0 pcs", CreditCard("Daily"));
        Assert.Equal("Invalid ReportId", (string)Get("api/v1/Dashboard/Nothing/Monthly")["messages"][0]["message"]);
    }

    [Fact]
    public void Summary_CountsAndTotalsTodaysOrdersAndInvoices()
    {
        var order = Get("api/v1/Summary/daily/order")["data"][0];
        Assert.Equal((1m, 2400m, 1m, 600m), ((decimal)order["sale"]["quantity"], (decimal)order["sale"]["price"], (decimal)order["purchasing"]["quantity"], (decimal)order["purchasing"]["price"]));
        var invoice = Get("api/v1/Summary/daily/invoice")["data"][0];
        Assert.Equal((1m, 9600m, 0m), ((decimal)invoice["sale"]["quantity"], (decimal)invoice["sale"]["price"], (decimal)invoice["purchasing"]["quantity"]));
    }

    [Fact]
    public void UserAuth_ListsTheUsersRightsPerModule()
    {
        var rights = Get("api/v1/UserAuth")["data"].AsArray();
        var customer = rights.Single(r => (string)r["moduleName"] == "Customer");
        Assert.True((bool)customer["create"]);
        Assert.False((bool)customer["delete"]);
    }
}
