/*
 * Loads per-staff revenue for the StartDate to EndDate range from IUserService and turns it into
 * bindable totals plus a list sorted by payout. LoadDataAsync should run after the dates are set.
 * It raises IsBusy around the call and fills TotalPayout, TotalStaff, AveragePayout,
 * TotalWorkingHours and StaffData from one materialised list. If the call fails, it sets
 * ErrorMessage and leaves the earlier figures in place. Close only forwards to CloseAction.
 */
namespace Prinozo.POS.Salon.ViewModels;

/// <summary>Staff payouts for a date range (this month unless set), largest first, with totals.</summary>
public partial class StaffPerformanceGraphViewModel : ObservableObject
{
    private readonly IUserService _userService;

    [ObservableProperty] private string title = "Staff Performance";
    [ObservableProperty] private List<StaffPayout> staffData = new();
    [ObservableProperty] private int totalStaff;
    [ObservableProperty] private decimal totalPayout;
    [ObservableProperty] private decimal averagePayout;
    [ObservableProperty] private double totalWorkingHours;
    [ObservableProperty] private string errorMessage = string.Empty;
    [ObservableProperty] private bool isBusy;

    /// <summary>
    /// These are plain properties that raise no change notification, so DateRangeText is refreshed
    /// only when LoadDataAsync finishes.
    /// </summary>
    public DateTime StartDate { get; set; } = new(DateTime.Today.Year, DateTime.Today.Month, 1);
    public DateTime EndDate { get; set; } = DateTime.Today;
    public string DateRangeText => $"{StartDate:d} - {EndDate:d}";

    /// <summary>Closes the popup showing this view model (the popup sets it).</summary>
    public Action? CloseAction { get; set; }

    public StaffPerformanceGraphViewModel(IUserService userService)
    {
        _userService = userService;
    }

    public async Task LoadDataAsync()
    {
        IsBusy = true;
        ErrorMessage = string.Empty;
        try
        {
            // ToList takes one snapshot, so the sums, the count and the ordering all read the same
            // rows instead of enumerating the returned sequence several times.
            var revenue = (await _userService.GetUserRevenueAsync(StartDate, EndDate)).ToList();
            TotalPayout = revenue.Sum(r => r.TotalPayout);
            TotalStaff = revenue.Count;
            // The guard avoids dividing a decimal by zero when there are no rows. For example, a
            // payout of 100 over 3 staff gives 33.33.
            AveragePayout = TotalStaff == 0 ? 0 : Math.Round(TotalPayout / TotalStaff, 2);
            TotalWorkingHours = revenue.Sum(r => r.TotalWorkingHours);
            StaffData = revenue.OrderByDescending(r => r.TotalPayout)
                .Select(r => new StaffPayout { UserName = r.UserName, TotalPayout = r.TotalPayout, WorkingHours = r.TotalWorkingHours })
                .ToList();
        }
        catch (Exception ex)
        {
            // The totals and StaffData are not cleared here, so they keep whatever the previous
            // successful load set.
            ErrorMessage = ex.Message;
        }
        finally
        {
            IsBusy = false;
            // DateRangeText is computed with no backing field, so its change must be raised by
            // hand. This runs on success and failure alike.
            OnPropertyChanged(nameof(DateRangeText));
        }
    }

    [RelayCommand]
    private void Close() => CloseAction?.Invoke();
}
