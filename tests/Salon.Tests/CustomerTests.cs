using System.Net.Http.Json;
using MauiHost;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Storage;
using Prinozo.DataModels.Dto;
using Prinozo.POS.Salon.ViewModels;
using Xunit;

namespace Salon.Tests;

/// <summary>Jobs S6-S8 (customer list, customer report, non-visit report) against the backend stand-in's seed.</summary>
public sealed class CustomerTests : IDisposable
{
    private readonly WebApplicationFactory<Program> _api =
        new WebApplicationFactory<Program>().WithWebHostBuilder(web => web.ConfigureLogging(logging => logging.ClearProviders()));
    private readonly Screen _screen = new() { Quiet = TimeSpan.FromMilliseconds(150) };

    public CustomerTests()
    {
        _ = _api.Server; // started before the app's UI loop runs
        _screen.Preferences.Set("ApiBaseUrl", "http://localhost/");
        _screen.Start(Prinozo.POS.Salon.MauiProgram.CreateMauiApp, services =>
            services.ConfigureHttpClientDefaults(client => client.ConfigurePrimaryHttpMessageHandler(() => _api.Server.CreateHandler())));
        _screen.Loop.RunUntilQuiet(_screen.Quiet);
        if (_screen.Render().Contains("New Version Available")) Do("tap Cancel"); // the seed's newer version (S18)
    }

    public void Dispose() => _api.Dispose();

    private void Do(params string[] lines)
    {
        foreach (var line in lines)
        {
            Assert.Null(_screen.Do(line));
            _ = _screen.CurrentPage; // shown (given a handler) as the host's screen does, so it appears and loads
            _screen.Loop.RunUntilQuiet(_screen.Quiet);
        }
    }

    private T Backend<T>(string url) => Task.Run(() => _api.CreateClient().GetFromJsonAsync<T>(url)).GetAwaiter().GetResult()!;

    private readonly DateTime _started = DateTime.UtcNow.AddSeconds(-1);

    /// <summary>Files this test exported (the host's data folder may outlive one test).</summary>
    private string[] Exported(string pattern) =>
        Directory.GetFiles(FileSystem.Current.AppDataDirectory, pattern).Where(f => File.GetLastWriteTimeUtc(f) >= _started).ToArray();

    [Fact]
    public void S6_customer_list_searches_edits_and_exports()
    {
        Do("go //CustomerListPage");
        Assert.True(_screen.Render().Contains("4\nTotal customers"), _screen.Render() + string.Join("\n", _screen.Errors));

        Do("type Search by name or phone = evans");
        Assert.Equal(new[] { "Cora Evans" }, ((CrmCustomersViewModel)_screen.CurrentPage.BindingContext).Customers.Select(c => c.FullName));

        Do("pick 2 1", "tap OK", "tap Edit Customer", "type Last Name = Evans-Hall", "tap Save Customer", "tap OK");
        Assert.Equal("Evans-Hall", Backend<List<CustomerDto>>("api/Customer/GetAll").Single(c => c.Id == 3).LastName);
        Assert.Equal(1250, Backend<List<CustomerDto>>("api/Customer/GetAll").Single(c => c.Id == 3).CurrentRewardPoints);

        Do("tap New Customer", "type First Name = Eve", "type Last Name = Grant", "type Phone Number = 5556667777", "tap Save Customer", "tap OK");
        Assert.Contains(Backend<List<CustomerDto>>("api/Customer/GetAll"), c => c.FirstName == "Eve" && c.Phone == "5556667777");

        Do("tap Export to CSV", "tap OK", "tap Export to PDF", "tap OK");
        Assert.Single(Exported("customers_*.csv"));
        Assert.StartsWith("%PDF", File.ReadAllText(Assert.Single(Exported("Customer_List_*.pdf"))));
        Assert.Empty(_screen.Errors);
    }

    [Fact]
    public void S7_customer_report_lists_who_came_in_the_range()
    {
        Do("go //CustomerReportPage");
        Assert.Contains("Ann Carter", _screen.Render());
        Assert.DoesNotContain("Cora Evans", _screen.Render());

        Do($"date 1 = {DateTime.Today.AddDays(-120):yyyy-MM-dd}");
        Assert.Contains("Cora Evans", _screen.Render());
        Assert.Contains("(3 customers)", _screen.Render());
    }

    [Fact]
    public void S8_non_visit_report_by_period_with_csv_export()
    {
        Do("go //NonVisitCustomerReportPage", "tap Load");
        var viewModel = (NonVisitCustomerReportViewModel)_screen.CurrentPage.BindingContext;
        Assert.Equal(new[] { "Cora Evans", "Ben Doyle" }, viewModel.Customers.Select(c => c.FullName));

        Do("pick 1 3");
        Assert.Equal(new[] { "Cora Evans" }, viewModel.Customers.Select(c => c.FullName));

        Do("tap Export CSV", "tap OK");
        var lines = File.ReadAllLines(Assert.Single(Exported("non_visit_customers_*.csv")));
        Assert.Equal("Name,Phone,Birthday,Last Visit,Visits,Points", lines[0]);
        Assert.StartsWith("\"Cora Evans\",5552223333,", lines[1]);
    }

    [Fact]
    public void Reports_sort_by_the_column_asked_and_days_away_runs_against_last_visit()
    {
        var byVisits = Backend<PagedResult<CustomerReportDto>>("api/customer/GetAllCustomerReport?sortBy=TotalVisits&sortAscending=False");
        Assert.Equal("Cora Evans", byVisits.Items[0].FullName);
        var longestAway = Backend<PagedResult<CustomerReportDto>>("api/customer/GetNonVisitCustomerReport?periodInDays=30&sortBy=DaysSinceLastVisit&sortAscending=False");
        Assert.Equal(new[] { 100, 45 }, longestAway.Items.Select(c => c.DaysSinceLastVisit!.Value));

        Do("go //NonVisitCustomerReportPage", "tap Load", "tap Name");
        Assert.Equal(new[] { "Ben Doyle", "Cora Evans" }, ((NonVisitCustomerReportViewModel)_screen.CurrentPage.BindingContext).Customers.Select(c => c.FullName));
        Do("tap Name");
        Assert.Equal(new[] { "Cora Evans", "Ben Doyle" }, ((NonVisitCustomerReportViewModel)_screen.CurrentPage.BindingContext).Customers.Select(c => c.FullName));
    }

    [Fact]
    public void Reports_page_and_count_every_match()
    {
        var page2 = Backend<PagedResult<CustomerReportDto>>("api/customer/GetAllCustomerReport?page=2&pageSize=3&sortBy=FullName&sortAscending=True");
        Assert.Equal(4, page2.TotalCount);
        Assert.Equal(new[] { "Dan Foster" }, page2.Items.Select(c => c.FullName));
    }

    [Fact]
    public void Non_visit_period_keeps_only_customers_away_longer_and_never_the_ones_who_never_came()
    {
        var names = (int days) => Backend<PagedResult<CustomerReportDto>>($"api/customer/GetNonVisitCustomerReport?periodInDays={days}").Items.Select(c => c.FullName);
        Assert.Equal(new[] { "Cora Evans", "Ben Doyle", "Ann Carter" }, names(1));
        Assert.Equal(new[] { "Cora Evans" }, names(60));
        Assert.Empty(names(365));
    }

    [Fact]
    public void Csv_quotes_names_and_writes_one_line_per_shown_customer()
    {
        Task.Run(() => _api.CreateClient().PutAsJsonAsync("api/customer/update?id=4", new { firstName = "Dan \"D\", Jr." })).GetAwaiter().GetResult();
        Do("go //CustomerListPage", "tap Export to CSV", "tap OK");

        var lines = File.ReadAllLines(Assert.Single(Exported("customers_*.csv")));
        Assert.Equal(5, lines.Length);
        Assert.Contains("\"Dan \"\"D\"\", Jr. Foster\",5554445555,,,0,0", lines);
    }
}
