namespace Prinozo.POS.Salon.ViewModels;

/// <summary>
/// The appointment list: appointments of a date range (today, this week, next week, this month),
/// filtered by status, team (staff member) and customer; an appointment's status can be changed.
/// </summary>
public partial class AppointmentViewModel : ObservableObject
{
    private const string All = "All";
    private readonly IAppointmentService _appointmentService;
    private readonly IDialogService _dialogService;
    private List<AppointmentDto> _loaded = new();
    private DateTime _from = DateTime.Today;
    private DateTime _to = DateTime.Today;

    [ObservableProperty] private string statusFilter = All;
    [ObservableProperty] private Team? selectedTeam;
    [ObservableProperty] private LandingCustomer? selectedCustomer;
    [ObservableProperty] private string dateRange = "Today";
    [ObservableProperty] private TimeBlock? selectedAppointment;
    [ObservableProperty] private bool isBusy;

    public List<string> StatusOptions { get; } = new() { All, "Pending", "Confirmed", "Reminded", "Completed", "Cancelled" };
    public List<string> DateIntervalOptions { get; } = new() { "Today", "This week", "Next week", "This month" };
    public ObservableCollection<Team> LandingTeams { get; } = new();
    public ObservableCollection<LandingCustomer> LandingCustomers { get; } = new();
    public ObservableCollection<TimeBlock> Appointments { get; } = new();

    public AppointmentViewModel(IAppointmentService appointmentService, IDialogService dialogService)
    {
        _appointmentService = appointmentService;
        _dialogService = dialogService;
    }

    private static DateTime StartOfWeek(DateTime day) => day.AddDays(-(((int)day.DayOfWeek + 6) % 7));

    partial void OnDateRangeChanged(string value)
    {
        (_from, _to) = value switch
        {
            "This week" => (StartOfWeek(DateTime.Today), StartOfWeek(DateTime.Today).AddDays(6)),
            "Next week" => (StartOfWeek(DateTime.Today).AddDays(7), StartOfWeek(DateTime.Today).AddDays(13)),
            "This month" => (new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1), new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(1).AddDays(-1)),
            _ => (DateTime.Today, DateTime.Today)
        };
    }

    [RelayCommand]
    private Task QuickFilterToday() => LoadRangeAsync("Today");

    [RelayCommand]
    private Task QuickFilterThisWeek() => LoadRangeAsync("This week");

    [RelayCommand]
    private Task QuickFilterNextWeek() => LoadRangeAsync("Next week");

    [RelayCommand]
    private Task QuickFilterThisMonth() => LoadRangeAsync("This month");

    private Task LoadRangeAsync(string range)
    {
        DateRange = range;
        return LoadAsync();
    }

    /// <summary>Loads the chosen range's appointments and staff, then applies the filters.</summary>
    [RelayCommand]
    private async Task Filter()
    {
        if (_loaded.Count == 0)
            await LoadAsync();
        else
            ApplyFilters();
    }

    public async Task LoadAsync()
    {
        if (IsBusy)
            return;
        IsBusy = true;
        try
        {
            _loaded = await _appointmentService.GetAppointmentsByDateRangeAsync(_from, _to) ?? new List<AppointmentDto>();
            if (LandingTeams.Count == 0)
                foreach (var staff in (await _appointmentService.GetStaffMembersAsync()).Where(s => s.IsActive))
                    LandingTeams.Add(new Team { Id = staff.Id, Name = staff.FullName });
            LandingCustomers.Clear();
            foreach (var name in _loaded.Select(a => a.CustomerName).Where(n => !string.IsNullOrEmpty(n)).Distinct())
                LandingCustomers.Add(new LandingCustomer { FullName = name!, Phone = _loaded.First(a => a.CustomerName == name).CustomerPhone });
            ApplyFilters();
        }
        catch (Exception ex)
        {
            await _dialogService.ShowAlertAsync(ex.Message, "Appointments");
        }
        finally
        {
            IsBusy = false;
        }
    }

    private void ApplyFilters()
    {
        var teams = LandingTeams.ToList();
        Appointments.Clear();
        foreach (var appointment in _loaded
                     .Where(a => StatusFilter == All || string.Equals(a.Status, StatusFilter, StringComparison.OrdinalIgnoreCase))
                     .Where(a => SelectedTeam == null || a.TechId == SelectedTeam.Id)
                     .Where(a => SelectedCustomer == null || a.CustomerName == SelectedCustomer.FullName)
                     .OrderBy(a => a.StartTime))
            Appointments.Add(new TimeBlock
            {
                Appointment = appointment,
                StartTime = appointment.StartTime ?? appointment.Time,
                CustomerName = appointment.CustomerName ?? string.Empty,
                TeamIndex = teams.FindIndex(t => t.Id == appointment.TechId)
            });
    }

    /// <summary>Changes the appointment's status to one the user picks.</summary>
    [RelayCommand]
    private async Task OpenEditPopup(TimeBlock? block)
    {
        block ??= SelectedAppointment;
        if (block == null)
            return;
        var status = await _dialogService.ShowSelectOption("Appointment", $"{block.CustomerName} {block.StartTime:g}", "Cancel", StatusOptions.Skip(1).ToArray());
        if (string.IsNullOrEmpty(status) || status == "Cancel")
            return;
        if (await _appointmentService.UpdateAppointmentStatusAsync(block.Appointment.Id, status))
        {
            block.Appointment.Status = status;
            ApplyFilters();
        }
        else
            await _dialogService.ShowAlertAsync("The status could not be changed.", "Appointment");
    }
}
