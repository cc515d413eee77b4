/*
 * Holds step 4 of the appointment wizard: the customer's phone, name, e-mail, notes and message
 * choices. Each one is copied into the shared AppointmentWizardData as soon as it changes, so
 * later steps and the final booking see it. The summary properties read straight from that same
 * data, so they show whatever earlier steps stored. ApplyExistingData copies the stored values
 * back when the step is shown again. The phone search fills the name, e-mail and CustomerId from
 * an existing customer.
 */
namespace Prinozo.POS.Salon.ViewModels;

/// <summary>Wizard step 4: who the appointment is for (found by phone) and the messages to send.</summary>
public partial class CustomerInfoStepViewModel : ObservableObject
{
    private readonly ICustomerService _customerService;
    private readonly IDialogService _dialogService;
    private readonly AppointmentWizardData _wizardData;

    [ObservableProperty] private string customerPhone = string.Empty;
    [ObservableProperty] private string customerName = string.Empty;
    [ObservableProperty] private string customerEmail = string.Empty;
    [ObservableProperty] private string notes = string.Empty;
    [ObservableProperty] private bool sendConfirmationSms;
    [ObservableProperty] private bool sendReminderSms;
    [ObservableProperty] private bool sendReminderEmail;
    [ObservableProperty] private bool hasValidationErrors;
    [ObservableProperty] private string validationMessage = string.Empty;
    [ObservableProperty] private bool isLoading;

    public string SelectedServicesText => _wizardData.ServicesText;
    public string TotalPriceText => _wizardData.PriceText;
    public string TotalDurationText => _wizardData.DurationText;
    public string SelectedStaffText => _wizardData.SelectedStaff?.FullName ?? "Any staff";
    public string SelectedDateText => _wizardData.SelectedDate.ToString("D");
    /// <summary>
    /// The time of day is added to today's date only so it can be formatted: 14:30 shows as "2:30
    /// PM", and no chosen time shows "-".
    /// </summary>
    public string SelectedTimeText => _wizardData.SelectedTime.HasValue ? DateTime.Today.Add(_wizardData.SelectedTime.Value).ToString("h:mm tt") : "-";

    public CustomerInfoStepViewModel(ICustomerService customerService, IDialogService dialogService, AppointmentWizardData wizardData)
    {
        _customerService = customerService;
        _dialogService = dialogService;
        _wizardData = wizardData;
    }

    public Task InitializeAsync() => Task.CompletedTask;

    /// <summary>
    /// Each assignment runs the matching On...Changed hook below, which writes the same value back
    /// to the wizard data, so the two stay equal.
    /// </summary>
    public void ApplyExistingData()
    {
        CustomerPhone = _wizardData.CustomerPhone;
        CustomerName = _wizardData.CustomerName;
        CustomerEmail = _wizardData.CustomerEmail;
        Notes = _wizardData.Notes;
        SendConfirmationSms = _wizardData.SendConfirmationSms;
        SendReminderSms = _wizardData.SendReminderSms;
        SendReminderEmail = _wizardData.SendReminderEmail;
    }

    /// <summary>
    /// The generated setters run these hooks only when the value really changes, so the wizard data
    /// always holds the latest value the user entered.
    /// </summary>
    partial void OnCustomerPhoneChanged(string value) => _wizardData.CustomerPhone = value;
    partial void OnCustomerNameChanged(string value) => _wizardData.CustomerName = value;
    partial void OnCustomerEmailChanged(string value) => _wizardData.CustomerEmail = value;
    partial void OnNotesChanged(string value) => _wizardData.Notes = value;
    partial void OnSendConfirmationSmsChanged(bool value) => _wizardData.SendConfirmationSms = value;
    partial void OnSendReminderSmsChanged(bool value) => _wizardData.SendReminderSms = value;
    partial void OnSendReminderEmailChanged(bool value) => _wizardData.SendReminderEmail = value;

    /// <summary>Fills the name and e-mail of the customer with this phone number, when there is one.</summary>
    [RelayCommand]
    private async Task SearchCustomerByPhoneAsync()
    {
        // Only digits are kept, so "(555) 123-4567" becomes "5551234567", ten digits, and passes
        // the length check. Anything under ten digits stops before the service is called.
        var digits = new string((CustomerPhone ?? string.Empty).Where(char.IsDigit).ToArray());
        if (digits.Length < 10)
        {
            ValidationMessage = "Enter a 10-digit phone number.";
            HasValidationErrors = true;
            return;
        }
        IsLoading = true;
        try
        {
            var (exists, customer) = await _customerService.CheckCustomerExistsByPhoneAsync(digits);
            HasValidationErrors = false;
            ValidationMessage = string.Empty;
            // A found customer links the appointment by CustomerId and overwrites the typed name
            // and e-mail. Blank name parts are skipped, so FirstName "Ana" with no LastName gives
            // "Ana". When no customer is found, CustomerId is cleared and the typed name and
            // e-mail are kept.
            if (exists && customer != null)
            {
                _wizardData.CustomerId = customer.Id;
                CustomerName = string.Join(" ", new[] { customer.FirstName, customer.LastName }.Where(n => !string.IsNullOrWhiteSpace(n)));
                CustomerEmail = customer.EmailAddress ?? string.Empty;
            }
            else
                _wizardData.CustomerId = null;
        }
        catch (Exception ex)
        {
            // A failed lookup only shows an alert, and the earlier validation state and CustomerId
            // are left as they were.
            await _dialogService.ShowAlertAsync(ex.Message, "Customer");
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>Shows a 10-digit number as (555) 123-4567.</summary>
    [RelayCommand]
    private void FormatPhoneNumber() => CustomerPhone = Converters.PhoneNumberConverter.Format(CustomerPhone ?? string.Empty);
}
