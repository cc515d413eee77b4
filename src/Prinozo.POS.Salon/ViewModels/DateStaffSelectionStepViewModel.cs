/*
 * Holds step 2 of the appointment wizard: the day, never earlier than today, and either one staff
 * member or any staff. Both choices are written into the shared AppointmentWizardData.
 * InitializeAsync loads the staff list once, and SelectStaffById looks members up in that list, so
 * the list must be loaded first.
 */
namespace Prinozo.POS.Salon.ViewModels;

/// <summary>Wizard step 2: the day and the staff member (or any).</summary>
public partial class DateStaffSelectionStepViewModel : ObservableObject
{
    private readonly IUserService _userService;
    private readonly IDialogService _dialogService;
    private readonly ITimeService _timeService;
    private readonly AppointmentWizardData _wizardData;

    [ObservableProperty] private DateTime selectedDate;
    [ObservableProperty] private bool anyStaffSelected = true;
    [ObservableProperty] private bool isLoading;

    public DateTime MinimumDate { get; }
    public ObservableCollection<UserDto> AvailableStaff { get; } = new();
    public string SelectedServicesText => _wizardData.ServicesText;
    public string TotalDurationText => _wizardData.DurationText;
    public string TotalPriceText => _wizardData.PriceText;

    public DateStaffSelectionStepViewModel(IUserService userService, IDialogService dialogService, ITimeService timeService, AppointmentWizardData wizardData)
    {
        _userService = userService;
        _dialogService = dialogService;
        _timeService = timeService;
        _wizardData = wizardData;
        // The earliest date that can be picked is the start of the local day, as given by the time
        // service.
        MinimumDate = _timeService.GetStartOfDay(_timeService.GetLocalNow());
        // The backing field is set here instead of the property, so no change hook runs and the
        // wizard data is not written until the date changes. A stored date earlier than today is
        // raised to today.
        selectedDate = wizardData.SelectedDate < MinimumDate ? MinimumDate : wizardData.SelectedDate;
    }

    /// <summary>
    /// Only the date part is kept, so a value with a time becomes midnight of that day.
    /// </summary>
    partial void OnSelectedDateChanged(DateTime value) => _wizardData.SelectedDate = value.Date;

    public async Task InitializeAsync()
    {
        // Returns when the list is already filled or a load is running, so staff are added only
        // once.
        if (AvailableStaff.Count > 0 || IsLoading)
            return;
        IsLoading = true;
        try
        {
            foreach (var staff in await _userService.GetAllActiveStaffAsync())
                AvailableStaff.Add(staff);
        }
        catch (Exception ex)
        {
            await _dialogService.ShowAlertAsync($"The staff could not be loaded: {ex.Message}", "Staff");
        }
        finally
        {
            IsLoading = false;
        }
    }

    public void ApplyExistingSelections()
    {
        SelectedDate = _wizardData.SelectedDate < MinimumDate ? MinimumDate : _wizardData.SelectedDate;
        AnyStaffSelected = _wizardData.SelectedStaff == null;
    }

    [RelayCommand]
    private void SelectAnyStaff()
    {
        _wizardData.SelectedStaff = null;
        AnyStaffSelected = true;
    }

    [RelayCommand]
    private void SelectStaffById(int staffId)
    {
        // An id that is not in the loaded list gives null, which counts as any staff.
        _wizardData.SelectedStaff = AvailableStaff.FirstOrDefault(s => s.Id == staffId);
        AnyStaffSelected = _wizardData.SelectedStaff == null;
    }
}
