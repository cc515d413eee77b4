/*
 * Drives the salon app through scripted screen lines against a freshly seeded backend and checks
 * the customer list, the customer report and the non-visit report. Results are read from three
 * places: the rendered screen, the current page's view model, and the backend's stored data
 * fetched over HTTP. Each test gets its own started Salon, which is disposed afterwards, so edits
 * and exports never carry over between tests.
 */
using System.Net.Http.Json;
using Prinozo.DataModels.Dto;
using Prinozo.POS.Salon.ViewModels;
using Xunit;

namespace Salon.Tests;

/// <summary>Jobs S6-S8 (customer list, customer report, non-visit report) against the backend stand-in's seed.</summary>
public sealed class CustomerTests : IDisposable
{
    /// <summary>
    /// Started in the field initializer, and xUnit builds a new instance for each test, so every
    /// test begins with the seed data and an empty app data directory.
    /// </summary>
    private readonly Salon _salon = new Salon().Start();

    public void Dispose() => _salon.Dispose();

    private void Do(params string[] lines) => _salon.Do(lines);

    /// <summary>
    /// The GET runs through Salon.Off because the test thread is the app's UI thread. The
    /// null-forgiving operator assumes the endpoint always returns a body.
    /// </summary>
    private T Backend<T>(string url) => Salon.Off(() => _salon.Backend.GetFromJsonAsync<T>(url))!;

    [Fact]
    public void S6_customer_list_searches_edits_and_exports()
    {
        Do("go //CustomerListPage");
        // The failure message appends the rendered screen and its errors, so a wrong count shows
        // what was actually drawn. The seed has four customers.
        Assert.True(_salon.Shown.Contains("4\nTotal customers"), _salon.Shown + string.Join("\n", _salon.Screen.Errors));

        Do("type Search by name or phone = evans");
        Assert.Equal(new[] { "Cora Evans" }, _salon.Model<CrmCustomersViewModel>().Customers.Select(c => c.FullName));

        // Gives customer 3 a preference directly on the backend before the UI edit. The asserts
        // below then show that saving the edited last name keeps that preference and the 1,250
        // reward points.
        Salon.Off(() => _salon.Backend.PutAsJsonAsync("api/customer/update?id=3", new { preferences = new[] { new CustomerPreferencesDto { PreferenceValue = "Latex" } } }));
        Do("pick 2 1", "tap OK", "tap Edit Customer", "type Last Name = Evans-Hall", "tap Save Customer", "tap OK");
        // Each assert fetches the customer list again, so each one reads what the backend stored
        // after the save.
        Assert.Equal("Evans-Hall", Backend<List<CustomerDto>>("api/Customer/GetAll").Single(c => c.Id == 3).LastName);
        Assert.Equal("Latex", Backend<List<CustomerDto>>("api/Customer/GetAll").Single(c => c.Id == 3).Preferences!.Single().PreferenceValue);
        Assert.Equal(1250, Backend<List<CustomerDto>>("api/Customer/GetAll").Single(c => c.Id == 3).CurrentRewardPoints);

        Do("tap New Customer", "type First Name = Eve", "type Last Name = Grant", "type Phone Number = 5556667777", "tap Save Customer", "tap OK");
        Assert.Contains(Backend<List<CustomerDto>>("api/Customer/GetAll"), c => c.FirstName == "Eve" && c.Phone == "5556667777");

        Do("tap Export to CSV", "tap OK", "tap Export to PDF", "tap OK");
        // Saved searches the app data directory, which Start emptied, so each pattern should match
        // exactly the one file this test exported.
        Assert.Single(Salon.Saved("customers_*.csv"));
        // A PDF file begins with the "%PDF" header, so this checks that a real PDF was written
        // rather than some other content.
        Assert.StartsWith("%PDF", File.ReadAllText(Assert.Single(Salon.Saved("Customer_List_*.pdf"))));
        Assert.Empty(_salon.Screen.Errors);
    }

    [Fact]
    public void S7_customer_report_lists_who_came_in_the_range()
    {
        Do("go //CustomerReportPage");
        // The report's default range includes Ann Carter's visit but not Cora Evans's.
        Assert.Contains("Ann Carter", _salon.Shown);
        Assert.DoesNotContain("Cora Evans", _salon.Shown);

        // Moving the first date 120 days back widens the range enough to bring in Cora Evans,
        // which makes three customers in all.
        Do($"date 1 = {DateTime.Today.AddDays(-120):yyyy-MM-dd}");
        Assert.Contains("Cora Evans", _salon.Shown);
        Assert.Contains("(3 customers)", _salon.Shown);
    }

    [Fact]
    public void S8_non_visit_report_by_period_with_csv_export()
    {
        Do("go //NonVisitCustomerReportPage", "tap Load");
        var viewModel = _salon.Model<NonVisitCustomerReportViewModel>();
        // With the default period both customers appear, Cora Evans first.
        Assert.Equal(new[] { "Cora Evans", "Ben Doyle" }, viewModel.Customers.Select(c => c.FullName));

        // Choosing another period narrows the list to Cora Evans alone.
        Do("pick 1 3");
        Assert.Equal(new[] { "Cora Evans" }, viewModel.Customers.Select(c => c.FullName));

        Do("tap Export CSV", "tap OK");
        var lines = File.ReadAllLines(Assert.Single(Salon.Saved("non_visit_customers_*.csv")));
        Assert.Equal("Name,Phone,Birthday,Last Visit,Visits,Points", lines[0]);
        // The name field is quoted but the phone field is not.
        Assert.StartsWith("\"Cora Evans\",5552223333,", lines[1]);
    }

    [Fact]
    public void Non_visit_report_sorts_by_the_tapped_column_and_the_other_way_on_a_second_tap()
    {
        // The first tap on Name sorts ascending, which puts Ben before Cora. The second tap
        // reverses that order.
        Do("go //NonVisitCustomerReportPage", "tap Load", "tap Name");
        Assert.Equal(new[] { "Ben Doyle", "Cora Evans" }, _salon.Model<NonVisitCustomerReportViewModel>().Customers.Select(c => c.FullName));
        Do("tap Name");
        Assert.Equal(new[] { "Cora Evans", "Ben Doyle" }, _salon.Model<NonVisitCustomerReportViewModel>().Customers.Select(c => c.FullName));
    }

    [Fact]
    public void Csv_quotes_names_and_writes_one_line_per_shown_customer()
    {
        // A first name containing quotes and a comma exercises CSV escaping. Each quote is
        // doubled, and the whole "first last" field is wrapped in quotes.
        Salon.Off(() => _salon.Backend.PutAsJsonAsync("api/customer/update?id=4", new { firstName = "Dan \"D\", Jr." }));
        Do("go //CustomerListPage", "tap Export to CSV", "tap OK");

        var lines = File.ReadAllLines(Assert.Single(Salon.Saved("customers_*.csv")));
        // Five lines are the header plus the four seeded customers.
        Assert.Equal(5, lines.Length);
        // The rest of customer 4's row holds two empty fields and two zeros.
        Assert.Contains("\"Dan \"\"D\"\", Jr. Foster\",5554445555,,,0,0", lines);
    }
}
