using System.Globalization;
using System.Text;

namespace Prinozo.POS.Salon.ViewModels;

/// <summary>
/// The customer database: every customer with visits and points, searchable by name or phone and
/// sortable, a page at a time (Back/Forward move between pages).
/// </summary>
public partial class CrmCustomersViewModel : ObservableObject
{
    private const int PageSize = 50;
    private static readonly Dictionary<string, string> SortColumns = new()
    {
        ["Name"] = "FullName", ["Phone"] = "Phone", ["Visits"] = "TotalVisits", ["Last visit"] = "LastVisit", ["Points"] = "CurrentRewardPoints"
    };
    private readonly ICustomerService _customerService;
    private readonly IDialogService _dialogService;
    private readonly IPdfExportService _pdfExportService;
    private int _page = 1;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasSearchText))]
    private string searchText = string.Empty;

    [ObservableProperty] private string sortOption = "Name";
    [ObservableProperty] private bool sortAscending = true;
    [ObservableProperty] private int totalCustomers;
    [ObservableProperty] private decimal paxValue;
    [ObservableProperty] private decimal aoVRevenue;
    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private CustomerReportDto? selectedCustomer;

    public List<string> SortOptions { get; } = SortColumns.Keys.ToList();

    public ObservableCollection<CustomerReportDto> Customers { get; } = new();

    public bool HasSearchText => !string.IsNullOrEmpty(SearchText);

    /// <summary>The add/edit form's state: editing SelectedCustomerId, or adding a new customer.</summary>
    public bool IsEditing { get; set; }
    public int SelectedCustomerId { get; set; }
    public ICustomerService CustomerService => _customerService;
    public ObservableCollection<ComboBoxItem> Months { get; } = new();
    public ObservableCollection<ComboBoxItem> Preferences { get; } = new(
        new[] { "Latex", "Acetone", "Fragrance", "Nickel" }.Select(a => new ComboBoxItem { ValueMember = a, DisplayMember = a }));

    public CrmCustomersViewModel(ICustomerService customerService, IDialogService dialogService, IPdfExportService pdfExportService)
    {
        _customerService = customerService;
        _dialogService = dialogService;
        _pdfExportService = pdfExportService;
    }

    partial void OnSortOptionChanged(string value) => _ = LoadAsync(1);

    partial void OnSearchTextChanged(string value) => _ = LoadAsync(1);

    /// <summary>An empty first entry, then the twelve months, so a month's number is its index.</summary>
    public ObservableCollection<ComboBoxItem> InitializeMonths()
    {
        Months.Clear();
        Months.Add(new ComboBoxItem { ValueMember = null, DisplayMember = "" });
        for (int month = 1; month <= 12; month++)
            Months.Add(new ComboBoxItem { ValueMember = month, DisplayMember = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(month) });
        return Months;
    }

    public Task ExecuteLoadCustomersCommand() => LoadAsync(_page);

    [RelayCommand]
    private Task SearchFocused() => LoadAsync(1);

    [RelayCommand]
    private Task ToggleSortOrder()
    {
        SortAscending = !SortAscending;
        return LoadAsync(1);
    }

    [RelayCommand]
    private Task ClearText()
    {
        SearchText = string.Empty;
        return LoadAsync(1);
    }

    [RelayCommand]
    private Task Back() => _page > 1 ? LoadAsync(_page - 1) : Task.CompletedTask;

    /// <summary>Shows the selected customer's details, or the next page when none is selected.</summary>
    [RelayCommand]
    private Task Forward()
    {
        if (SelectedCustomer is { } customer)
            return _dialogService.ShowAlertAsync(
                $"Phone: {customer.Phone}\nBirthday: {customer.BirthInfo}\nLast visit: {customer.LastVisit:d}\nVisits: {customer.TotalVisits}\nReward points: {customer.CurrentRewardPoints}\n{customer.Remark}",
                customer.FullName ?? "Customer");
        return _page * PageSize < TotalCustomers ? LoadAsync(_page + 1) : Task.CompletedTask;
    }

    [RelayCommand]
    private Task ExportToCsv() => WriteCsvAsync(Customers, "customers", _dialogService);

    /// <summary>Writes the customers to a CSV file in the app's data folder (the non-visit report's export too).</summary>
    internal static async Task WriteCsvAsync(ICollection<CustomerReportDto> customers, string name, IDialogService dialogService)
    {
        var csv = new StringBuilder("Name,Phone,Birthday,Last Visit,Visits,Points\n");
        foreach (var c in customers)
            csv.AppendLine($"\"{c.FullName?.Replace("\"", "\"\"")}\",{c.Phone},{c.BirthInfo},{c.LastVisit:yyyy-MM-dd},{c.TotalVisits},{c.CurrentRewardPoints}");
        var path = Path.Combine(FileSystem.Current.AppDataDirectory, $"{name}_{DateTime.Now:yyyyMMdd_HHmmss}.csv");
        await File.WriteAllTextAsync(path, csv.ToString());
        await dialogService.ShowAlertAsync($"Saved {customers.Count} customers to {path}", "Export");
    }

    [RelayCommand]
    private async Task ExportToPdf()
    {
        try
        {
            var fileName = await _pdfExportService.ExportCustomerListToPdfAsync(Customers);
            var path = Path.Combine(await _pdfExportService.GetDownloadsFolderPathAsync(), fileName);
            await _dialogService.ShowAlertAsync($"Saved {Customers.Count} customers to {path}", "Export");
        }
        catch (Exception ex)
        {
            await _dialogService.ShowAlertAsync(ex.Message, "Export");
        }
    }

    /// <summary>Loads one page with the current search and sort; the stat cards sum up that page.</summary>
    public async Task LoadAsync(int page)
    {
        if (IsBusy)
            return;
        IsBusy = true;
        try
        {
            var result = await _customerService.GetAllCustomerReportAsync(page, PageSize, SortColumns[SortOption], SortAscending, SearchText ?? string.Empty);
            _page = page;
            Customers.Clear();
            foreach (var customer in result?.Items ?? new List<CustomerReportDto>())
                Customers.Add(customer);
            TotalCustomers = result?.TotalCount ?? 0;
            // Average spend per customer and per visit on this page.
            PaxValue = Customers.Count == 0 ? 0 : Customers.Average(c => c.TotalPurchaseAmount);
            var visits = Customers.Sum(c => c.TotalVisits);
            AoVRevenue = visits == 0 ? 0 : Math.Round(Customers.Sum(c => c.TotalPurchaseAmount) / visits, 2);
        }
        catch (Exception ex)
        {
            await _dialogService.ShowAlertAsync(ex.Message, "Customers");
        }
        finally
        {
            IsBusy = false;
        }
    }
}
