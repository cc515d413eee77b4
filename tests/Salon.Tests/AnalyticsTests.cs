/*
 * Tests sales analytics, the AI analytics dashboard, the staff payout graph and the monthly sales
 * cache. Start replaces the backend's orders with the given tuples, each becoming a paid order
 * with one Haircut line credited to a staff member, and then starts the salon. TwoMonths places
 * one total in the month before last and splits last month's total 40/60 between two staff
 * members. The tests then choose date ranges that take in one or both of those months. All dates
 * are derived from today, so the seeded orders fall in complete past months.
 */
using System.Text.Json.Nodes;
using CommunityToolkit.Maui.Views;
using Microcharts;
using Microcharts.Maui;
using Prinozo.POS.Salon.Popups;
using Prinozo.POS.Salon.Services;
using Prinozo.POS.Salon.ViewModels;
using Xunit;

namespace Salon.Tests;

/// <summary>S13-S15 (sales analytics, AI dashboard, staff graph) in the host stand-in against the API stand-in.</summary>
public class AnalyticsTests
{
    /// <summary>
    /// ThisMonth is midnight on the first of the current month. Ranges that end at
    /// ThisMonth.AddDays(-1) stop on the last day of last month.
    /// </summary>
    private static readonly DateTime ThisMonth = new(DateTime.Today.Year, DateTime.Today.Month, 1);
    private static readonly DateTime LastMonth = ThisMonth.AddMonths(-1);
    private static readonly DateTime MonthBefore = ThisMonth.AddMonths(-2);

    /// <summary>The salon against a backend whose only orders are those given: (time, total, staff member).</summary>
    private static Salon Start(params (DateTime Time, decimal Total, string Staff)[] orders)
    {
        var salon = new Salon();
        lock (salon.Store)
        {
            // Clearing first means the reports see only the orders passed in.
            salon.Store["orders"].Clear();
            // Tuple i becomes order i+1, numbered R1, R2 and so on. Its subtotal, grand total and
            // line price all equal the given total, with no tips and no payments.
            foreach (var order in orders.Select((o, i) => new JsonObject
            {
                ["id"] = i + 1, ["orderNumber"] = $"R{i + 1}", ["customerId"] = 1, ["customerName"] = "Ann Carter", ["status"] = "Paid",
                ["paid"] = true, ["time"] = o.Time.ToString("yyyy-MM-ddTHH:mm:ss"), ["subtotal"] = o.Total, ["tips"] = 0m, ["grandTotal"] = o.Total,
                ["saleOrderItems"] = new JsonArray(new JsonObject
                {
                    ["productName"] = "Haircut", ["techUserName"] = o.Staff, ["quantity"] = 1, ["price"] = o.Total, ["subtotal"] = o.Total, ["tip"] = 0m
                }),
                ["payments"] = new JsonArray()
            }))
                salon.Store["orders"].Add(order);
        }
        return salon.Start();
    }

    /// <summary>
    /// The pattern must match exactly one saved file. Its first four characters, which for a PDF
    /// are %PDF, are returned.
    /// </summary>
    private static string Pdf(string pattern) => File.ReadAllText(Assert.Single(Salon.Saved(pattern)))[..4];

    /// <summary>
    /// For example, TwoMonths(400, 500) gives 400 on day 4 of the month before last at 11:00, 200
    /// by Anna Berg on day 3 of last month at 10:00, and 300 by Ben Carter on day 10 at 14:00.
    /// </summary>
    private static (DateTime, decimal, string)[] TwoMonths(decimal before, decimal last) =>
        new[] { (MonthBefore.AddDays(3).AddHours(11), before, "Anna Berg"), (LastMonth.AddDays(2).AddHours(10), last * 0.4m, "Anna Berg"),
                (LastMonth.AddDays(9).AddHours(14), last * 0.6m, "Ben Carter") };

    private static string[] DashboardFor(DateTime start, DateTime end) =>
        new[] { "go AIAnalyticsDashboardPage", $"date 1 = {start:yyyy-MM-dd}", $"date 2 = {end:yyyy-MM-dd}", "tap OK" };

    [Fact]
    public void S13_sales_report_for_a_date_range_and_its_export()
    {
        using var salon = Start(TwoMonths(400, 500));
        salon.Do("go //SalesAnalyticsPage", $"date 1 = {LastMonth:yyyy-MM-dd}", $"date 2 = {ThisMonth.AddDays(-1):yyyy-MM-dd}", "tap Generate");

        var report = salon.Model<SalesAnalyticsViewModel>();
        Assert.False(report.HasError);
        // The range covers last month only, so revenue is 200 + 300 = 500. The 14:00 hour with 300
        // comes ahead of 10:00 with 200.
        Assert.Equal(500m, report.CurrentMonthRevenue);
        Assert.Equal(new[] { 14, 10 }, report.PeakHours.Select(p => p.Hour));
        Assert.Contains("2 PM | $300 | 1 orders", salon.Shown);

        salon.Do("tap Export");
        Assert.Contains("Saved Sales_Analytics_Report_", salon.Shown);
        Assert.Equal("%PDF", Pdf("Sales_Analytics_Report_*.pdf"));
    }

    [Fact]
    public void S14_dashboard_figures_and_pdf_export()
    {
        using var salon = Start(TwoMonths(400, 500));
        salon.Do("go AIAnalyticsDashboardPage");
        // The dashboard raises its AI Data Analysis alert on opening, before the date range is
        // entered.
        Assert.Contains("--- alert: AI Data Analysis ---", salon.Shown);
        salon.Do($"date 1 = {MonthBefore:yyyy-MM-dd}", $"date 2 = {ThisMonth.AddDays(-1):yyyy-MM-dd}", "tap OK");

        var dashboard = salon.Model<AIAnalyticsDashboardViewModel>();
        // The range spans both months, so the total is 400 + 500 = $900, while last month alone
        // gives the $500 current-month figure.
        Assert.Equal("$900", dashboard.TotalRevenue);
        Assert.Equal("$500", dashboard.CurrentMonthRevenue);

        salon.Do("tap 📊");
        Assert.Contains("--- alert: Export Successful ---", salon.Shown);
        Assert.Equal("%PDF", Pdf("AI_Analytics_Dashboard_*.pdf"));
    }

    [Fact]
    public void S15_staff_payout_graph_for_the_report_range()
    {
        using var salon = Start(TwoMonths(400, 500));
        salon.Do("go //SalesAnalyticsPage", $"date 1 = {LastMonth:yyyy-MM-dd}", $"date 2 = {ThisMonth.AddDays(-1):yyyy-MM-dd}", "tap Staff Performance");

        var popup = Assert.IsType<StaffPerformanceGraphPopup>(Assert.Single(PopupExtensions.OpenPopups));
        var graph = (StaffPerformanceGraphViewModel)popup.BindingContext;
        // Payout is last month's 500. The pie entries are shares in percent, rounded: Ben Carter
        // 300/500 = 60 comes before Anna Berg 200/500 = 40.
        Assert.Equal(500m, graph.TotalPayout);
        Assert.Equal(new[] { ("Ben Carter", 60f), ("Anna Berg", 40f) },
            popup.FindByName<ChartView>("PieChart").Chart!.Entries.Select(e => (e.Label!, (float)Math.Round(e.Value!.Value))));

        salon.Do("tap Close");
        Assert.Empty(PopupExtensions.OpenPopups);
    }

    [Theory]
    [InlineData(400, 500, "+25.0%", "↗️ Growing")]
    [InlineData(500, 400, "-20.0%", "↘️ Declining")]
    [InlineData(500, 510, "+2.0%", "➡️ Stable")]
    public void Growth_is_last_month_against_the_one_before_and_names_the_trend(int before, int last, string growth, string trend)
    {
        using var salon = Start(TwoMonths(before, last));
        salon.Do(DashboardFor(MonthBefore, ThisMonth.AddDays(-1)));

        var dashboard = salon.Model<AIAnalyticsDashboardViewModel>();
        Assert.Equal(growth, dashboard.GrowthRate);
        Assert.Equal(trend, dashboard.GrowthTrend);
    }

    [Fact]
    public void Only_complete_months_are_cached_and_then_read_from_the_cache()
    {
        // One order falls in last month and one on the first of this month, so only last month is
        // complete.
        using var salon = Start((LastMonth.AddDays(4).AddHours(10), 120, "Anna Berg"), (ThisMonth.AddHours(10), 80, "Anna Berg"));
        var cache = salon.Service<IMonthlyCacheService>();
        Task.Run(() => cache.GetSalesDataForDateRangeAsync(LastMonth, DateTime.Today)).Wait();
        // Only last month is written to the cache. The current, unfinished month gets no file.
        Assert.Equal(new[] { $"sales_{LastMonth:yyyy-MM}.json" },
            Directory.GetFiles(Path.Combine(cache.GetCacheDirectory(), "sales")).Select(Path.GetFileName));

        lock (salon.Store) salon.Store["orders"].Clear();
        // With the backend emptied, the same range still yields last month's 120 from the cache
        // file, while this month's 80 is gone.
        var days = Task.Run(() => cache.GetSalesDataForDateRangeAsync(LastMonth, DateTime.Today)).Result;
        Assert.Equal(new[] { 120m }, days.Select(d => d.GrandTotal));
    }
}
