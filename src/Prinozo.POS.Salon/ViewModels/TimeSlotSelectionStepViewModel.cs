/*
 * Lists bookable start times for the day, staff member and total duration held in the shared
 * AppointmentWizardData, and writes the chosen time back into it. InitializeAsync rebuilds
 * TimeSlots from ITimeSlotService and keeps only available slots. It re-marks the slot matching
 * SelectedTime, so coming back to this step shows the earlier pick. A failed load shows an alert
 * instead of throwing.
 */
namespace Prinozo.POS.Salon.ViewModels;

/// <summary>Wizard step 3: a free start time on the chosen day for the chosen staff member.</summary>
public partial class TimeSlotSelectionStepViewModel : ObservableObject
{
    private readonly ITimeSlotService _timeSlotService;
    private readonly IDialogService _dialogService;
    private readonly AppointmentWizardData _wizardData;

    [ObservableProperty] private bool isLoading;

    public ObservableCollection<TimeSlotItem> TimeSlots { get; } = new();
    public string SelectedDateText => _wizardData.SelectedDate.ToString("D");
    public string SelectedStaffText => _wizardData.SelectedStaff?.FullName ?? "Any staff";
    public string TotalDurationText => _wizardData.DurationText;

    public TimeSlotSelectionStepViewModel(ITimeSlotService timeSlotService, IDialogService dialogService, AppointmentWizardData wizardData)
    {
        _timeSlotService = timeSlotService;
        _dialogService = dialogService;
        _wizardData = wizardData;
    }

    public async Task InitializeAsync()
    {
        IsLoading = true;
        try
        {
            // Clearing first means a repeated InitializeAsync replaces the list rather than
            // appending duplicates.
            TimeSlots.Clear();
            // A null Id is passed when no staff member is chosen, which matches the "Any staff"
            // header.
            foreach (var slot in await _timeSlotService.GetAvailableTimeSlotsAsync(_wizardData.SelectedDate, _wizardData.SelectedStaff?.Id, _wizardData.TotalDuration))
            {
                // The selection flag is set before filtering, but only available slots reach the
                // list.
                slot.IsSelected = slot.StartTime == _wizardData.SelectedTime;
                if (slot.IsAvailable)
                    TimeSlots.Add(slot);
            }
        }
        catch (Exception ex)
        {
            await _dialogService.ShowAlertAsync($"The free times could not be loaded: {ex.Message}", "Time");
        }
        finally
        {
            IsLoading = false;
        }
    }

    [RelayCommand]
    private void SelectTimeSlot(TimeSlotItem? slot)
    {
        if (slot == null)
            return;
        // Every other slot is cleared so that at most one item shows as selected.
        foreach (var other in TimeSlots)
            other.IsSelected = other == slot;
        // Only the start time is stored in the wizard data; the slot object itself stays in this
        // view model.
        _wizardData.SelectedTime = slot.StartTime;
    }
}
