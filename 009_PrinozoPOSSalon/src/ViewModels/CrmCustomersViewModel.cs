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

    public CrmCustomersViewModel(ICustomerService customerService, IDialogService dialogService)
    {
        _customerService = customerService;
        _dialogService = dialogService;
    }

    partial void OnSortOptionChanged(string value) => _ = LoadAsync(1);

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
    private async Task ExportToCsv()
    {
        var csv = new StringBuilder("Name,Phone,Birthday,Last Visit,Visits,Points\n");
        foreach (var c in Customers)
            csv.AppendLine($"\"{c.FullName?.Replace("\"", "\"\"")}\",{c.Phone},{c.BirthInfo},{c.LastVisit:yyyy-MM-dd},{c.TotalVisits},{c.CurrentRewardPoints}");
        var path = Path.Combine(FileSystem.Current.AppDataDirectory, $"customers_{DateTime.Now:yyyyMMdd_HHmmss}.csv");
        await File.WriteAllTextAsync(path, csv.ToString());
        await _dialogService.ShowAlertAsync($"Saved {Customers.Count} customers to {path}", "Export");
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
            PaxValue = Customers.Count == 0 ? 0 : Math.Round((decimal)Customers.Average(c => c.TotalVisits), 1);
            AoVRevenue = Customers.Sum(c => c.CurrentRewardPoints);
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
