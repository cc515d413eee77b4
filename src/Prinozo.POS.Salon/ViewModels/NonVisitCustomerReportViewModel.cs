/*
 * Loads one page of customers who have not visited within the chosen period into _loaded, sorted
 * on the server by the current column and direction. The search text then filters only that loaded
 * page into Customers, which is what the list and the CSV export use. Changing the period or the
 * sort goes back to page 1 and reloads, and the page commands move one page and reload. The totals
 * and the average absence come from the loaded page, before any search filter.
 */
namespace Prinozo.POS.Salon.ViewModels;

/// <summary>
/// Customers who have not come back within a period (30 to 365 days), longest absence first, a
/// page at a time; the shown page can be searched and exported as CSV.
/// </summary>
public partial class NonVisitCustomerReportViewModel : ObservableObject
{
    /// <summary>
    /// SelectedPeriodIndex points into this array, so index 2 means 90 days; PeriodOptions is built
    /// from it in the same order.
    /// </summary>
    private static readonly int[] Periods = { 30, 60, 90, 180, 365 };
    private const int PageSize = 20;
    private string _sortBy = "DaysSinceLastVisit";
    /// <summary>
    /// Starts false, so the first load shows the longest absence first.
    /// </summary>
    private bool _sortAscending;
    private readonly ICustomerService _customerService;
    private readonly IDialogService _dialogService;
    private List<CustomerReportDto> _loaded = new();

    [ObservableProperty] private string errorMessage = string.Empty;
    [ObservableProperty] private int selectedPeriodIndex;
    [ObservableProperty] private string searchText = string.Empty;
    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private int totalCustomers;
    [ObservableProperty] private double averageDaysSinceLastVisit;
    [ObservableProperty] private decimal totalPurchaseAmount;
    [ObservableProperty] private int currentPage = 1;

    public List<string> PeriodOptions { get; } = Periods.Select(d => $"{d} days").ToList();

    public ObservableCollection<CustomerReportDto> Customers { get; } = new();

    /// <summary>The arrow shown on a column header: first by days away, longest first; tapping a header sorts by it.</summary>
    public SortFlags SortedAscending => new(_sortAscending ? _sortBy : string.Empty);
    /// <summary>
    /// Each flag holds the sort column only in its own direction and an empty string otherwise. For
    /// a descending sort by DaysSinceLastVisit, SortedDescending["DaysSinceLastVisit"] is true and
    /// SortedAscending is false for every named column.
    /// </summary>
    public SortFlags SortedDescending => new(_sortAscending ? string.Empty : _sortBy);

    public bool CanExport => Customers.Count > 0;
    public bool HasPreviousPage => CurrentPage > 1;
    public bool HasNextPage => CurrentPage * PageSize < TotalCustomers;
    /// <summary>
    /// Pages are rounded up: 45 customers give 3 pages, and none still shows "Page 1 of 1".
    /// </summary>
    public string PageInfo => $"Page {CurrentPage} of {Math.Max(1, (TotalCustomers + PageSize - 1) / PageSize)}";

    public NonVisitCustomerReportViewModel(ICustomerService customerService, IDialogService dialogService)
    {
        _customerService = customerService;
        _dialogService = dialogService;
    }

    /// <summary>
    /// A new period starts again at page 1 before loading.
    /// </summary>
    partial void OnSelectedPeriodIndexChanged(int value)
    {
        CurrentPage = 1;
        LoadDataCommand.Execute(null);
    }

    [RelayCommand]
    private async Task LoadDataAsync()
    {
        if (IsBusy)
            return;
        IsBusy = true;
        ErrorMessage = string.Empty;
        try
        {
            // The index is clamped into the array, so -1 loads 30 days and 9 loads 365 days.
            var period = Periods[Math.Clamp(SelectedPeriodIndex, 0, Periods.Length - 1)];
            var result = await _customerService.GetNonVisitCustomerReportAsync(period, CurrentPage, PageSize, _sortBy, _sortAscending);
            _loaded = result?.Items ?? new List<CustomerReportDto>();
            TotalCustomers = result?.TotalCount ?? 0;
            // The average covers only the customers on this page who have a last visit. Absences
            // of 40.2 and 61.9 days average 51.05, which is rounded to 51; a page with none shows
            // 0.
            var days = _loaded.Where(c => c.LastVisit.HasValue).Select(c => (DateTime.UtcNow - c.LastVisit!.Value).TotalDays).ToList();
            AverageDaysSinceLastVisit = days.Count == 0 ? 0 : Math.Round(days.Average());
            TotalPurchaseAmount = _loaded.Sum(c => c.TotalPurchaseAmount);
            // The current search text is applied again so the new page keeps the filter.
            FilterBySearchText(SearchText);
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
        finally
        {
            IsBusy = false;
            // These are computed from CurrentPage and TotalCustomers, so they are raised here,
            // after both may have changed, even when the load failed.
            OnPropertyChanged(nameof(HasPreviousPage));
            OnPropertyChanged(nameof(HasNextPage));
            OnPropertyChanged(nameof(PageInfo));
        }
    }

    /// <summary>Shows the loaded customers whose name or phone contains the text.</summary>
    [RelayCommand]
    private void FilterBySearchText(string text)
    {
        Customers.Clear();
        // Blank text shows every loaded customer. Otherwise the trimmed text is matched against
        // the name ignoring case, and against the phone exactly as typed, so "555" matches
        // "5551234567".
        foreach (var customer in _loaded.Where(c => string.IsNullOrWhiteSpace(text)
                     || (c.FullName ?? string.Empty).Contains(text.Trim(), StringComparison.OrdinalIgnoreCase)
                     || (c.Phone ?? string.Empty).Contains(text.Trim())))
            Customers.Add(customer);
        // Export is enabled only when the filter left at least one row.
        OnPropertyChanged(nameof(CanExport));
    }

    /// <summary>The shown column flips its direction; another column starts ascending, from page 1.</summary>
    [RelayCommand]
    private Task SortAsync(string key)
    {
        // Tapping the same key flips the direction, and a different key starts ascending.
        // Descending DaysSinceLastVisit tapped again becomes ascending, and tapping another key
        // then sorts by it ascending.
        _sortAscending = key != _sortBy || !_sortAscending;
        _sortBy = key;
        CurrentPage = 1;
        OnPropertyChanged(nameof(SortedAscending));
        OnPropertyChanged(nameof(SortedDescending));
        return LoadDataAsync();
    }

    [RelayCommand]
    private Task NextPageAsync()
    {
        if (!HasNextPage)
            return Task.CompletedTask;
        CurrentPage++;
        return LoadDataAsync();
    }

    [RelayCommand]
    private Task PreviousPageAsync()
    {
        if (!HasPreviousPage)
            return Task.CompletedTask;
        CurrentPage--;
        return LoadDataAsync();
    }

    /// <summary>Writes the shown customers to a CSV file in the app's data folder.</summary>
    [RelayCommand]
    private Task ExportCsvAsync() => CrmCustomersViewModel.WriteCsvAsync(Customers, "non_visit_customers", _dialogService);

    [RelayCommand]
    private Task ViewCustomerDetailsAsync(CustomerReportDto? customer)
    {
        if (customer == null)
            return Task.CompletedTask;
        // A null LastVisit prints as an empty date, and the title falls back to "Customer" when
        // there is no name.
        return _dialogService.ShowAlertAsync(
            $"Phone: {customer.Phone}\nLast visit: {customer.LastVisit:d}\nVisits: {customer.TotalVisits}\nReward points: {customer.CurrentRewardPoints}\n{customer.Remark}",
            customer.FullName ?? "Customer");
    }

    /// <summary>True for the one column key it holds, false for every other.</summary>
    public class SortFlags(string column)
    {
        public bool this[string key] => key == column;
    }
}
