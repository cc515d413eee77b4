namespace Prinozo.POS.Salon.ViewModels;

/// <summary>
/// The appointment list: appointments of a date range (today, this week, next week, this month),
/// filtered by status, team (staff member) and customer; an appointment's status can be changed.
/// The calendar: the chosen day's appointments in staff columns from 8 AM, one staff member's own
/// column (staff view), the day's week and, in the month view, its month; it reloads itself while shown.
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
    [ObservableProperty] private DateTime selectedDate = DateTime.Today;
    [ObservableProperty] private bool isStaffView;
    [ObservableProperty] private bool isMonthView;
    private List<AppointmentDto> _day = new();
    private IDispatcherTimer? _refreshTimer;

    public List<string> StatusOptions { get; } = new() { All, "Pending", "Confirmed", "Reminded", "Completed", "Cancelled" };
    public List<string> DateIntervalOptions { get; } = new() { "Today", "This week", "Next week", "This month" };
    public ObservableCollection<Team> LandingTeams { get; } = new();
    public ObservableCollection<LandingCustomer> LandingCustomers { get; } = new();
    public ObservableCollection<TimeBlock> Appointments { get; } = new();
    public ObservableCollection<AppointmentLayout> AppointmentLayouts { get; } = new();
    public ObservableCollection<StaffAppointmentLayout> StaffAppointments { get; } = new();
    public ObservableCollection<CalendarDay> WeekDays { get; } = new();
    public ObservableCollection<CalendarDay> MonthDays { get; } = new();
    public List<AppointmentSlot> TimeSlots { get; } = Enumerable.Range(8, 15)
        .Select(hour => new AppointmentSlot { HourDisplay = DateTime.Today.AddHours(hour).ToString("h tt") }).ToList();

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
    private Task Filter() => LoadAsync();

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
            var customer = SelectedCustomer?.FullName; // clearing the picker's list clears its choice
            LandingCustomers.Clear();
            foreach (var name in _loaded.Select(a => a.CustomerName).Where(n => !string.IsNullOrEmpty(n)).Distinct())
                LandingCustomers.Add(new LandingCustomer { FullName = name!, Phone = _loaded.First(a => a.CustomerName == name).CustomerPhone });
            SelectedCustomer = LandingCustomers.FirstOrDefault(c => c.FullName == customer);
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
                     .Where(a => string.IsNullOrEmpty(StatusFilter) || StatusFilter == All || string.Equals(a.Status, StatusFilter, StringComparison.OrdinalIgnoreCase))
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
        if (block != null)
            await EditAppointment(block.Appointment);
    }

    /// <summary>Loads the list (when empty) and the calendar of the chosen day.</summary>
    [RelayCommand]
    private async Task LoadCalendar(object? page)
    {
        if (_loaded.Count == 0)
            await LoadAsync();
        try
        {
            _day = await _appointmentService.GetAppointmentsByDateAsync(SelectedDate);
            var teams = LandingTeams.ToList();
            AppointmentLayouts.Clear();
            foreach (var appointment in _day.OrderBy(a => a.StartTime))
            {
                var column = teams.FindIndex(t => t.Id == appointment.TechId);
                AppointmentLayouts.Add(new AppointmentLayout
                {
                    Appointment = appointment,
                    Column = column < 0 ? teams.Count : column,
                    TotalColumns = teams.Count + (_day.Any(a => teams.All(t => t.Id != a.TechId)) ? 1 : 0)
                });
            }
            RefreshStaffView();
            await ShowDaysAsync(WeekDays, StartOfWeek(SelectedDate), 7);
            var first = new DateTime(SelectedDate.Year, SelectedDate.Month, 1);
            await ShowDaysAsync(MonthDays, StartOfWeek(first), IsMonthView ? ((first.AddMonths(1) - StartOfWeek(first)).Days + 6) / 7 * 7 : 0);
        }
        catch (Exception ex)
        {
            await _dialogService.ShowAlertAsync(ex.Message, "Appointments");
        }
    }

    /// <summary>Day cells from <paramref name="from"/>, each with its appointments; days of other months than the chosen date's are dimmed.</summary>
    private async Task ShowDaysAsync(ObservableCollection<CalendarDay> days, DateTime from, int count)
    {
        days.Clear();
        for (var date = from; date < from.AddDays(count); date = date.AddDays(1))
            days.Add(new CalendarDay
            {
                Date = date,
                IsCurrentMonth = date.Month == SelectedDate.Month,
                Appointments = (await _appointmentService.GetAppointmentsByDateAsync(date))
                    .OrderBy(a => a.StartTime).Select(a => $"{a.StartTime:HH:mm} {a.CustomerName}").ToList()
            });
    }

    /// <summary>Shows or hides the month view: the chosen date's month in whole weeks from Monday.</summary>
    [RelayCommand]
    private Task NewMonthlyView()
    {
        IsMonthView = !IsMonthView;
        return LoadCalendarCommand.ExecuteAsync(null);
    }

    public Task OnDateSelectedAsync(DateTime? date)
    {
        SelectedDate = (date ?? DateTime.Today).Date;
        return LoadCalendarCommand.ExecuteAsync(null);
    }

    /// <summary>The staff view: the chosen team's (else the first staff member's) appointments of the day in one column.</summary>
    public void RefreshStaffView()
    {
        var staff = SelectedTeam ?? LandingTeams.FirstOrDefault();
        StaffAppointments.Clear();
        foreach (var appointment in _day.Where(a => a.TechId == staff?.Id && a.StartTime.HasValue))
            StaffAppointments.Add(new StaffAppointmentLayout
            {
                Appointment = appointment,
                TopPosition = Math.Max(0, (appointment.StartTime!.Value.TimeOfDay - TimeSpan.FromHours(8)).TotalHours * 80),
                HeightRequest = Math.Max(40, appointment.Duration.TotalHours * 80)
            });
    }

    [RelayCommand]
    private void NewPersonalAdminView()
    {
        IsStaffView = !IsStaffView;
        RefreshStaffView();
    }

    /// <summary>Every 30 seconds the shown day is fetched again (not from the cache).</summary>
    public void StartAutoRefresh()
    {
        if (_refreshTimer == null && Application.Current?.Dispatcher.CreateTimer() is { } timer)
        {
            timer.Interval = TimeSpan.FromSeconds(30);
            timer.Tick += async (_, _) =>
            {
                await _appointmentService.InvalidateAppointmentCacheAsync(SelectedDate);
                await LoadCalendarCommand.ExecuteAsync(null);
            };
            _refreshTimer = timer;
        }
        _refreshTimer?.Start();
    }

    public void StopAutoRefresh() => _refreshTimer?.Stop();

    /// <summary>A tapped appointment: its status is changed and saved, then list and calendar show it.</summary>
    [RelayCommand]
    private async Task EditAppointment(AppointmentDto appointment)
    {
        var status = await _dialogService.ShowSelectOption("Appointment", $"{appointment.CustomerName} {appointment.StartTime:g}", "Cancel", StatusOptions.Skip(1).ToArray());
        if (string.IsNullOrEmpty(status) || status == "Cancel")
            return;
        if (await _appointmentService.UpdateAppointmentStatusAsync(appointment.Id, status))
        {
            appointment.Status = status;
            await _appointmentService.InvalidateAppointmentCacheAsync(appointment);
            await LoadCalendarCommand.ExecuteAsync(null);
            ApplyFilters();
        }
        else
            await _dialogService.ShowAlertAsync("The status could not be changed.", "Appointment");
    }
}
