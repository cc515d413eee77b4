namespace Prinozo.POS.Salon.ViewModels;

/// <summary>
/// The appointment wizard: four steps (services, day and staff, time, customer) sharing one
/// AppointmentWizardData; the last step books the appointment and, when asked, texts the customer
/// a confirmation.
/// </summary>
public partial class AppointmentWizardContainerViewModel : ObservableObject
{
    private const int StepCount = 4;
    private readonly IAppointmentService _appointmentService;
    private readonly IDialogService _dialogService;
    private readonly ISmsService _smsService;
    private readonly ISettingService _settingService;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ProgressValue), nameof(CanGoBack), nameof(NextButtonText))]
    private int currentStep = 1;

    [ObservableProperty] private bool isBusy;

    public AppointmentWizardData WizardData { get; } = new();
    public double ProgressValue => (double)CurrentStep / StepCount;
    public bool CanGoBack => CurrentStep > 1;
    public bool CanGoNext => !IsBusy;
    public string NextButtonText => CurrentStep == StepCount ? "Book" : "Next";

    public AppointmentWizardContainerViewModel(IAppointmentService appointmentService, IDialogService dialogService, ISmsService smsService, ISettingService settingService)
    {
        _appointmentService = appointmentService;
        _dialogService = dialogService;
        _smsService = smsService;
        _settingService = settingService;
    }

    partial void OnIsBusyChanged(bool value) => OnPropertyChanged(nameof(CanGoNext));

    /// <summary>What the current step still lacks, or null when it is complete.</summary>
    private string? MissingForStep() => CurrentStep switch
    {
        1 when WizardData.SelectedServices.Count == 0 => "Choose at least one service.",
        3 when WizardData.SelectedTime == null => "Choose a time.",
        4 when string.IsNullOrWhiteSpace(WizardData.CustomerName) || WizardData.CustomerPhone.Count(char.IsDigit) < 10
            => "Enter the customer's name and a 10-digit phone number.",
        _ => null
    };

    [RelayCommand]
    private async Task GoToNextStepAsync()
    {
        if (MissingForStep() is { } missing)
        {
            await _dialogService.ShowAlertAsync(missing, "Appointment");
            return;
        }
        if (CurrentStep < StepCount)
            CurrentStep++;
        else
            await BookAsync();
    }

    [RelayCommand]
    private void GoToPreviousStep()
    {
        if (CanGoBack)
            CurrentStep--;
    }

    [RelayCommand]
    private async Task CancelWizardAsync()
    {
        if (await _dialogService.ShowConfirmationAsync("Leave without booking?", "Appointment", "Leave", "Stay"))
            await Shell.Current.GoToAsync("..");
    }

    private async Task BookAsync()
    {
        IsBusy = true;
        try
        {
            var start = WizardData.SelectedDate.Date + WizardData.SelectedTime!.Value;
            var startUtc = DateTime.SpecifyKind(start, DateTimeKind.Local).ToUniversalTime();
            var staff = WizardData.SelectedStaff;
            var appointment = new AppointmentDto
            {
                CustomerName = WizardData.CustomerName,
                CustomerPhone = new string(WizardData.CustomerPhone.Where(char.IsDigit).ToArray()),
                TechId = staff?.Id,
                TechName = staff?.FullName,
                Status = "Confirmed",
                Time = startUtc,
                StartTime = startUtc,
                EndTime = startUtc + WizardData.TotalDuration,
                Duration = WizardData.TotalDuration,
                Services = WizardData.SelectedServices.Select(s => new AppointmentDto.AppointmentServiceDto
                {
                    Product = new AppointmentDto.ServiceProductDto { Name = s.Name },
                    Staff = new AppointmentDto.ServiceStaffDto { FullName = staff?.FullName ?? string.Empty }
                }).ToList()
            };
            await _appointmentService.AddAppointmentAsync(appointment);
            await _appointmentService.InvalidateAppointmentCacheAsync(start.Date);
            if (WizardData.SendConfirmationSms)
                await _smsService.SendAppointmentConfirmationAsync(appointment.CustomerPhone, WizardData.CustomerName, start,
                    WizardData.SelectedServices.Select(s => s.Name).ToList(), staff?.FullName ?? string.Empty,
                    (await _settingService.GetBusinessInfoAsync())?.BusinessName ?? "Our Salon");
            await _dialogService.ShowAlertAsync($"{WizardData.CustomerName} is booked for {start:g}.", "Appointment booked");
            await Shell.Current.GoToAsync("..");
        }
        catch (Exception ex)
        {
            await _dialogService.ShowAlertAsync($"The appointment could not be booked: {ex.Message}", "Appointment");
        }
        finally
        {
            IsBusy = false;
        }
    }
}
