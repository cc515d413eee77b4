/*
 * Takes the phone from the "phone" navigation parameter and collects names, optional birth month
 * and day, email and the coupon choice. Submit first creates the customer record, then checks the
 * new customer in through the shared sign-in flow with the same values. A failed create, a
 * check-in error or an exception each ends in an alert, and the loading overlay is always hidden
 * afterward.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Prinozo.DataModels.Dto;
using Prinozo.POS.CheckIn.Services;
using Prinozo.POS.CheckIn.ViewModels.Base;

namespace Prinozo.POS.CheckIn.ViewModels;

/// <summary>
/// Registers a customer whose number is unknown, then checks them in as a new customer.
/// The phone number comes in as the "phone" navigation parameter.
/// </summary>
public partial class NewCustomerRegistrationViewModel : BaseLoadingViewModel, IQueryAttributable
{
    private readonly ICustomerService _customerService;
    private readonly SignInFlow _signInFlow;
    private readonly ITimeService _timeService;
    private readonly ILogger<NewCustomerRegistrationViewModel> _logger;

    /// <summary>
    /// Raw digits as received; each change also notifies FormattedPhone.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(FormattedPhone))]
    private string _phone = string.Empty;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsFormValid))]
    private string _firstName = string.Empty;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsFormValid))]
    private string _lastName = string.Empty;

    [ObservableProperty]
    private string _birthMonth = string.Empty;

    [ObservableProperty]
    private string _birthDay = string.Empty;

    [ObservableProperty]
    private string _emailAddress = string.Empty;

    [ObservableProperty]
    private bool _receiveCoupon;

    public string FormattedPhone => CustomerSignInViewModel.FormatPhone(Phone);

    /// <summary>
    /// Only first and last name are required; all other fields are optional.
    /// </summary>
    public bool IsFormValid => !string.IsNullOrWhiteSpace(FirstName) && !string.IsNullOrWhiteSpace(LastName);

    public NewCustomerRegistrationViewModel(ICustomerService customerService, SignInFlow signInFlow, ITimeService timeService,
        ILogger<NewCustomerRegistrationViewModel> logger)
    {
        _customerService = customerService;
        _signInFlow = signInFlow;
        _timeService = timeService;
        _logger = logger;
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // Phone is set only when the key is present; a null value becomes an empty string.
        if (query.TryGetValue("phone", out var phone))
        {
            Phone = phone?.ToString() ?? string.Empty;
        }
    }

    [RelayCommand]
    private async Task CancelAsync()
    {
        await Shell.Current.GoToAsync("..");
    }

    [RelayCommand]
    private async Task SubmitAsync()
    {
        // Guards against the command running with a blank first or last name.
        if (!IsFormValid) return;
        // Month must be 1 to 12 and day 1 to 31, each checked on its own, so month 2 with day 31
        // passes; blank or out-of-range text becomes null.
        int? month = int.TryParse(BirthMonth, out var m) && m is >= 1 and <= 12 ? m : null;
        int? day = int.TryParse(BirthDay, out var d) && d is >= 1 and <= 31 ? d : null;
        // A blank email is sent as null; any other value is trimmed.
        var email = string.IsNullOrWhiteSpace(EmailAddress) ? null : EmailAddress.Trim();
        try
        {
            ShowLoading("Creating your profile...");
            // BirthInfo is only built when both parts are valid: month 3 and day 7 give "0307",
            // then the current local year, then "120000".
            var customer = await _customerService.CreateCustomerAsync(new CustomerDto
            {
                FirstName = FirstName.Trim(),
                LastName = LastName.Trim(),
                Phone = Phone,
                EmailAddress = email,
                // Same shape the salon's customer form reads: MMddyyyyHHmmss, this year at noon.
                BirthInfo = month != null && day != null ? $"{month:00}{day:00}{_timeService.GetLocalNow().Year}120000" : null,
                ReceiveCoupon = ReceiveCoupon
            });
            // A null result means no profile was made; the alert is shown, the check-in is skipped
            // and the finally block hides the overlay.
            if (customer == null)
            {
                await Shell.Current.DisplayAlert("Registration", "Could not create your profile. Please try again.", "OK");
                return;
            }

            // The id and names come from the created record, while the email and birth parts reuse
            // the values cleaned above.
            var error = await _signInFlow.CheckInAsync(new CustomerSignInDto
            {
                Phone = Phone,
                CustomerId = customer.Id,
                FirstName = customer.FirstName,
                LastName = customer.LastName,
                EmailAddress = email,
                BirthMonth = month,
                BirthDay_Day = day,
                ReceiveCoupon = ReceiveCoupon,
                IsNewCustomer = true
            });
            // CheckInAsync returns an error message or null; only a message is shown.
            if (error != null) await Shell.Current.DisplayAlert("Check-In", error, "OK");
        }
        catch (Exception ex)
        {
            // Exceptions from either the create or the check-in end up here.
            _logger.LogError(ex, "Error registering customer");
            await Shell.Current.DisplayAlert("Error", "Registration failed. Please try again.", "OK");
        }
        finally
        {
            HideLoading();
        }
    }
}
