using System.Text.Json.Nodes;
using BackendApi;
using CommunityToolkit.Maui.Views;
using MauiHost;
using Microcharts;
using Microcharts.Maui;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Prinozo.Mobile.Shared;
using Prinozo.POS.Salon.Pages;
using Prinozo.POS.Salon.Popups;
using Prinozo.POS.Salon.Services;
using Prinozo.POS.Salon.ViewModels;
using Xunit;

namespace Salon.Tests;

/// <summary>S13-S15 (sales analytics, AI dashboard, staff graph) in the host stand-in against the API stand-in.</summary>
public class AnalyticsTests
{
    private static readonly DateTime ThisMonth = new(DateTime.Today.Year, DateTime.Today.Month, 1);
    private static readonly DateTime LastMonth = ThisMonth.AddMonths(-1);
    private static readonly DateTime MonthBefore = ThisMonth.AddMonths(-2);

    /// <summary>The salon against a backend whose only orders are those given: (time, total, staff member).</summary>
    private sealed class Salon : IDisposable
    {
        public WebApplicationFactory<Program> Api { get; }
        public Screen Screen { get; } = new() { Quiet = TimeSpan.FromMilliseconds(150) };

        public Salon(params (DateTime Time, decimal Total, string Staff)[] orders)
        {
            var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")))!.AsObject();
            seed["orders"] = new JsonArray(orders.Select((o, i) => (JsonNode)new JsonObject
            {
                ["id"] = i + 1, ["orderNumber"] = $"R{i + 1}", ["customerId"] = 1, ["customerName"] = "Ann Carter", ["status"] = "Paid",
                ["paid"] = true, ["time"] = o.Time.ToString("yyyy-MM-ddTHH:mm:ss"), ["subtotal"] = o.Total, ["tips"] = 0, ["grandTotal"] = o.Total,
                ["saleOrderItems"] = new JsonArray(new JsonObject
                {
                    ["productName"] = "Haircut", ["techUserName"] = o.Staff, ["quantity"] = 1, ["price"] = o.Total, ["subtotal"] = o.Total, ["tip"] = 0
                }),
                ["payments"] = new JsonArray()
            }).ToArray());
            seed.Remove("adminAppVersion"); // no update offer (S18) over the pages
            var seedFile = Path.GetTempFileName();
            File.WriteAllText(seedFile, seed.ToJsonString());
            Api = new WebApplicationFactory<Program>().WithWebHostBuilder(web => web
                .UseSetting("seed", seedFile).ConfigureLogging(logging => logging.ClearProviders()));
            PopupExtensions.OpenPopups.Clear();
            Directory.Delete(new TempFileSystem().AppDataDirectory, true); // a fresh device: no cached months, no exports
            Screen.Preferences.Set("ApiBaseUrl", "http://localhost/");
            Screen.Start(Prinozo.POS.Salon.MauiProgram.CreateMauiApp, services => services
                .AddHttpClient(SharedConstants.HttpClientName).ConfigurePrimaryHttpMessageHandler(() => Api.Server.CreateHandler()));
        }

        public void Do(params string[] lines)
        {
            foreach (var line in lines) Assert.Null(Screen.Do(line));
        }

        public T Page<T>() => Assert.IsType<T>(Screen.CurrentPage);

        public static string Pdf(string pattern) =>
            File.ReadAllText(Assert.Single(Directory.GetFiles(FileSystem.Current.AppDataDirectory, pattern)))[..4];

        public void Dispose() => Api.Dispose();
    }

    private static (DateTime, decimal, string)[] TwoMonths(decimal before, decimal last) =>
        new[] { (MonthBefore.AddDays(3).AddHours(11), before, "Anna Berg"), (LastMonth.AddDays(2).AddHours(10), last * 0.4m, "Anna Berg"),
                (LastMonth.AddDays(9).AddHours(14), last * 0.6m, "Ben Carter") };

    private static string[] DashboardFor(DateTime start, DateTime end) =>
        new[] { "go AIAnalyticsDashboardPage", $"date 1 = {start:yyyy-MM-dd}", $"date 2 = {end:yyyy-MM-dd}", "tap OK" };

    [Fact]
    public void S13_sales_report_for_a_date_range_and_its_export()
    {
        using var salon = new Salon(TwoMonths(400, 500));
        salon.Do("go //SalesAnalyticsPage", $"date 1 = {LastMonth:yyyy-MM-dd}", $"date 2 = {ThisMonth.AddDays(-1):yyyy-MM-dd}", "tap Generate");

        var report = (SalesAnalyticsViewModel)salon.Page<SalesAnalyticsPage>().BindingContext;
        Assert.False(report.HasError);
        Assert.Equal(500m, report.CurrentMonthRevenue);
        Assert.Equal(new[] { 14, 10 }, report.PeakHours.Select(p => p.Hour));
        Assert.Contains("2 PM | $300 | 1 orders", salon.Screen.Render());

        salon.Do("tap Export");
        Assert.Contains("Saved Sales_Analytics_Report_", salon.Screen.Render());
        Assert.Equal("%PDF", Salon.Pdf("Sales_Analytics_Report_*.pdf"));
    }

    [Fact]
    public void S14_dashboard_figures_and_pdf_export()
    {
        using var salon = new Salon(TwoMonths(400, 500));
        salon.Do("go AIAnalyticsDashboardPage");
        Assert.Contains("--- alert: AI Data Analysis ---", salon.Screen.Render());
        salon.Do($"date 1 = {MonthBefore:yyyy-MM-dd}", $"date 2 = {ThisMonth.AddDays(-1):yyyy-MM-dd}", "tap OK");

        var dashboard = (AIAnalyticsDashboardViewModel)salon.Page<AIAnalyticsDashboardPage>().BindingContext;
        Assert.Equal("$900", dashboard.TotalRevenue);
        Assert.Equal("$500", dashboard.CurrentMonthRevenue);

        salon.Do("tap 📊");
        Assert.Contains("--- alert: Export Successful ---", salon.Screen.Render());
        Assert.Equal("%PDF", Salon.Pdf("AI_Analytics_Dashboard_*.pdf"));
    }

    [Fact]
    public void S15_staff_payout_graph_for_the_report_range()
    {
        using var salon = new Salon(TwoMonths(400, 500));
        salon.Do("go //SalesAnalyticsPage", $"date 1 = {LastMonth:yyyy-MM-dd}", $"date 2 = {ThisMonth.AddDays(-1):yyyy-MM-dd}", "tap Staff Performance");

        var popup = Assert.IsType<StaffPerformanceGraphPopup>(Assert.Single(PopupExtensions.OpenPopups));
        var graph = (StaffPerformanceGraphViewModel)popup.BindingContext;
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
        using var salon = new Salon(TwoMonths(before, last));
        salon.Do(DashboardFor(MonthBefore, ThisMonth.AddDays(-1)));

        var dashboard = (AIAnalyticsDashboardViewModel)salon.Page<AIAnalyticsDashboardPage>().BindingContext;
        Assert.Equal(growth, dashboard.GrowthRate);
        Assert.Equal(trend, dashboard.GrowthTrend);
    }

    [Fact]
    public void Only_complete_months_are_cached_and_then_read_from_the_cache()
    {
        using var salon = new Salon((LastMonth.AddDays(4).AddHours(10), 120, "Anna Berg"), (ThisMonth.AddHours(10), 80, "Anna Berg"));
        var cache = salon.Screen.Services.GetRequiredService<IMonthlyCacheService>();
        Task.Run(() => cache.GetSalesDataForDateRangeAsync(LastMonth, DateTime.Today)).Wait();
        Assert.Equal(new[] { $"sales_{LastMonth:yyyy-MM}.json" },
            Directory.GetFiles(Path.Combine(cache.GetCacheDirectory(), "sales")).Select(Path.GetFileName));

        lock (salon.Api.Services.GetRequiredService<Store>()) salon.Api.Services.GetRequiredService<Store>()["orders"].Clear();
        var days = Task.Run(() => cache.GetSalesDataForDateRangeAsync(LastMonth, DateTime.Today)).Result;
        Assert.Equal(new[] { 120m }, days.Select(d => d.GrandTotal));
    }
}
