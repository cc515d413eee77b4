/*
 * Loads one page of the customers who visited between StartDate and EndDate into Customers, twenty
 * at a time. Changing either date resets to page 1 and reloads, and the page commands move one
 * page and reload. Every load replaces the list and TotalCount, then raises PageInfo, which is
 * computed rather than stored.
 */
namespace Prinozo.POS.Salon.ViewModels;

/// <summary>
/// Customers who visited in a date range (this month by default), a page at a time.
/// </summary>
public partial class CustomerReportViewModel : ObservableObject
{
    private readonly ICustomerService _customerService;
    private const int PageSize = 20;

    [ObservableProperty] private DateTime startDate;
    [ObservableProperty] private DateTime endDate;
    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string errorMessage = string.Empty;
    [ObservableProperty] private int currentPage = 1;
    [ObservableProperty] private int totalCount;

    public ObservableCollection<CustomerReportDto> Customers { get; } = new();

    /// <summary>
    /// Pages are rounded up: 45 customers give (45 + 19) / 20 = 3 pages, and 0 customers still show
    /// "Page 1 of 1".
    /// </summary>
    public string PageInfo => $"Page {CurrentPage} of {Math.Max(1, (TotalCount + PageSize - 1) / PageSize)} ({TotalCount} customers)";

    public CustomerReportViewModel(ICustomerService customerService)
    {
        _customerService = customerService;
        // Set before the page binds its date pickers, which would otherwise push their own dates in.
        Initialize();
    }

    /// <summary>Sets the range to this month the first time; later calls keep the chosen range.</summary>
    public void Initialize()
    {
        // A non-default StartDate means the range was already set, so a second call keeps the
        // user's dates.
        if (StartDate != default)
            return;
        StartDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        EndDate = DateTime.Today;
    }

    [RelayCommand]
    private async Task LoadDataAsync()
    {
        // A call made while a load is running returns at once without loading.
        if (IsBusy)
            return;
        IsBusy = true;
        ErrorMessage = string.Empty;
        try
        {
            var result = await _customerService.GetCustomerReportByDateRangeAsync(StartDate, EndDate, CurrentPage, PageSize);
            Customers.Clear();
            foreach (var customer in result?.Items ?? new List<CustomerReportDto>())
                Customers.Add(customer);
            TotalCount = result?.TotalCount ?? 0;
            OnPropertyChanged(nameof(PageInfo));
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    private Task StartDateChangedAsync(DateTime date)
    {
        StartDate = date;
        CurrentPage = 1;
        return LoadDataAsync();
    }

    [RelayCommand]
    private Task EndDateChangedAsync(DateTime date)
    {
        EndDate = date;
        CurrentPage = 1;
        return LoadDataAsync();
    }

    [RelayCommand]
    private Task NextPageAsync()
    {
        // There is no next page once this page reaches the total. On page 2 with 40 customers, 40
        // >= 40 stops; with 41 customers it moves to page 3.
        if (CurrentPage * PageSize >= TotalCount)
            return Task.CompletedTask;
        CurrentPage++;
        return LoadDataAsync();
    }

    [RelayCommand]
    private Task PreviousPageAsync()
    {
        if (CurrentPage <= 1)
            return Task.CompletedTask;
        CurrentPage--;
        return LoadDataAsync();
    }
}
