using Microsoft.AspNetCore.Http;
using TalroVia.Helpers;
using TalroVia.Models;
using Xunit;

namespace TalroVia.Tests;

/// <summary>The rules the data jobs rest on: periods, paging links and the app's filter syntax.</summary>
public class QueryRulesTests
{
    [Fact]
    public void Periods_StartWhereTheirNamesSay()
    {
        var march31 = new DateTime(2024, 3, 31);
        Assert.Equal(march31.AddDays(-7), march31.GetStartDateOfTransactionsPeriod(UtilityExtentions.GetTransactionsPeriodType("WEEKLY")));
        Assert.Equal(march31.AddDays(-15), march31.GetStartDateOfTransactionsPeriod(TransactionsPeriod.HalfMonth));
        Assert.Equal(new DateTime(2024, 2, 29), march31.GetStartDateOfTransactionsPeriod(TransactionsPeriod.Monthly));
        Assert.Equal(march31, march31.GetStartDateOfTransactionsPeriod(TransactionsPeriod.Today));
        Assert.Equal(TransactionsPeriod.Last10, UtilityExtentions.GetTransactionsPeriodType("fortnight"));

        Assert.Equal(DashboardPeriod.Daily, UtilityExtentions.GetDashboardPeriodType("hourly"));
        Assert.Equal(new DateTime(2023, 2, 28), new DateTime(2024, 2, 29).GetStartDateOfDashboardPeriod(UtilityExtentions.GetDashboardPeriodType("Yearly")));
        Assert.Equal(march31, march31.GetStartDateOfDashboardPeriod(DashboardPeriod.Daily));
    }

    private static RequestParamManager Params(string query)
    {
        var context = new DefaultHttpContext();
        context.Request.Scheme = "http";
        context.Request.Host = new HostString("127.0.0.1:5080");
        context.Request.Path = "/api/v1/Customers";
        context.Request.QueryString = new QueryString(query);
        return new RequestParamManager(context.Request);
    }

    [Fact]
    public void Paging_ReadsTheQueryAndLinksToTheNeighbouringPages()
    {
        var first = Params("?orderby=title%20desc,code&flag=1");
        Assert.Equal((10, 0), (first.Limit, first.Offset));
        Assert.Equal(new[] { "title DESC", "code ASC" }, first.Sort.Select(s => s.ToString()));
        Assert.Equal(string.Empty, first.GetNewFullUrl(isPrev: true));

        var page = Params("?limit=2&offset=2");
        Assert.Equal("http://127.0.0.1:5080/api/v1/Customers?limit=2&offset=4", page.GetNewFullUrl(isNext: true, totalCount: 5));
        Assert.Equal(string.Empty, page.GetNewFullUrl(isNext: true, totalCount: 4));
        Assert.Equal("http://127.0.0.1:5080/api/v1/Customers?limit=2&offset=0", page.GetNewFullUrl(isPrev: true));

        // The next page keeps the order and the filter.
        var next = Params(new Uri(Params("?orderby=code%20desc&filter=DEBT%20gt%200").GetNewFullUrl(isNext: true, totalCount: 20)).Query);
        Assert.Equal(("code DESC", "DEBT gt 0"), (next.Sort.Single().ToString(), next.Filter));
        Assert.Empty(next.CustomParam);

        // With no sort and no unique column the page still has an order to skip rows by.
        Assert.Contains("ORDER BY (SELECT NULL)", new QueryManager { qpm = Params("") }.GenerateSelectQuery(typeof(CustomerDetail), "T"));
    }

    [Fact]
    public void Filter_TurnsTheAppsODataIntoSqlServerConditions()
    {
        Assert.Equal("TITLE LIKE '%Ege%' and DEBT > 0", OdataHelper.ConvertODataFilterToMSSQLWhereClause("contains(TITLE,'Ege') and DEBT gt 0", typeof(Customer)));
        Assert.Equal("CODE LIKE '120%' or LOWER(CODE) <> 'x'", OdataHelper.ConvertODataFilterToMSSQLWhereClause("startswith(CODE,'120') or tolower(CODE) ne 'x'", typeof(Customer)));
        Assert.Equal("WHERE ( CODE LIKE '%Ege%' OR NAME LIKE '%Ege%')", Params("?search=Ege").GetWhereQuery(typeof(Stock)));
        // OData counts from 0 where SUBSTRING and CHARINDEX count from 1; words inside quotes stay.
        Assert.Equal("NAME = 'le' and substring(CODE, 2 + 1,LEN(CODE)) = '001' and (CHARINDEX('A',NAME)-1) >= 0",
            OdataHelper.ConvertODataFilterToMSSQLWhereClause("NAME eq 'le' and substring(CODE, 2) eq '001' and indexof(NAME,'A') ge 0", typeof(Stock)));
        // A value stays one SQL string whatever quotes and brackets it holds; a word that is no column is refused.
        Assert.Equal("WHERE (TITLE LIKE '%Ege (''Merkez'')%')", Params("?filter=" + Uri.EscapeDataString("contains(TITLE,'Ege (''Merkez'')')")).GetWhereQuery(typeof(Customer)));
        Assert.Throws<NtMblException>(() => Params("?filter=" + Uri.EscapeDataString("NOTE eq 'x'")).GetWhereQuery(typeof(Customer)));
    }
}
