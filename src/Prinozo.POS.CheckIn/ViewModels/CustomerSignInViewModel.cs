/*
 * Collects digits from the keypad, formats them as they arrive, and once 10 are in, counts down
 * five seconds and then verifies on its own. Clear and Delete cancel any running countdown. Verify
 * looks the number up. An unknown number goes to registration with the phone as a query parameter.
 * A known customer with an appointment today is offered a popup to check in with it; otherwise, or
 * on decline, a service selection page is pushed modally. Phone is cleared before leaving the
 * screen, and the loading overlay is always hidden at the end.
 */
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Prinozo.DataModels.Dto;
using Prinozo.POS.CheckIn.Pages;
using Prinozo.POS.CheckIn.Popups;
using Prinozo.POS.CheckIn.Services;
using Prinozo.POS.CheckIn.ViewModels.Base;

namespace Prinozo.POS.CheckIn.ViewModels;

/// <summary>
/// The start screen: a 10-digit phone number typed on the keypad, then the customer's way on:
/// today's appointment, registration for an unknown number, or service selection.
/// </summary>
public partial class CustomerSignInViewModel : BaseLoadingViewModel
{
    /// <summary>
    /// Both Keypad and CanVerify depend on exactly this many digits.
    /// </summary>
    public const int PhoneLength = 10;
    private const int AutoAdvanceSeconds = 5;

    private readonly ICustomerService _customerService;
    private readonly ICheckInService _checkInService;
    private readonly ITimeService _timeService;
    private readonly SignInFlow _signInFlow;
    private readonly IServiceProvider _services;
    private readonly ILogger<CustomerSignInViewModel> _logger;
    /// <summary>
    /// The running countdown's cancellation source; replaced by each new countdown and set to null
    /// whenever one is stopped.
    /// </summary>
    private CancellationTokenSource? _countdown;

    [ObservableProperty]
    private string _videoUrl = string.Empty;

    /// <summary>
    /// Holds raw digits only; each change also notifies FormattedPhone and CanVerify.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(FormattedPhone), nameof(CanVerify))]
    private string _phone = string.Empty;

    [ObservableProperty]
    private bool _showAutoAdvanceCountdown;

    [ObservableProperty]
    private string _autoAdvanceCountdown = string.Empty;

    public string FormattedPhone => FormatPhone(Phone);

    public bool CanVerify => Phone.Length == PhoneLength;

    public CustomerSignInViewModel(ICustomerService customerService, ICheckInService checkInService, ITimeService timeService,
        SignInFlow signInFlow, IServiceProvider services, ILogger<CustomerSignInViewModel> logger)
    {
        _customerService = customerService;
        _checkInService = checkInService;
        _timeService = timeService;
        _signInFlow = signInFlow;
        _services = services;
        _logger = logger;
    }

    /// <summary>
    /// "(555) 123-4567", built up as the digits come in.
    /// </summary>
    public static string FormatPhone(string? digits)
    {
        digits ??= string.Empty;
        if (digits.Length == 0) return string.Empty;
        // Grows with the input: "555" gives "(555", "55512" gives "(555) 12", and "5551234567"
        // gives "(555) 123-4567"; digits past ten would all follow the dash.
        if (digits.Length <= 3) return $"({digits}";
        if (digits.Length <= 6) return $"({digits[..3]}) {digits[3..]}";
        return $"({digits[..3]}) {digits[3..6]}-{digits[6..]}";
    }

    public async Task LoadVideoUrlAsync()
    {
        VideoUrl = await _checkInService.GetVideoUrlAsync();
    }

    [RelayCommand]
    private void Keypad(string digit)
    {
        // Input is ignored once the number is full, and any key text that is not a single digit
        // character is ignored too.
        if (Phone.Length >= PhoneLength || digit.Length != 1 || !char.IsDigit(digit[0])) return;
        Phone += digit;
        // The countdown starts fire-and-forget; its own catch covers cancellation, and VerifyAsync
        // catches its other failures.
        if (Phone.Length == PhoneLength) _ = StartCountdownAsync();
    }

    [RelayCommand]
    private void Clear()
    {
        // Stopping first keeps a pending countdown from verifying the number that is being
        // cleared.
        StopCountdown();
        Phone = string.Empty;
    }

    [RelayCommand]
    private void Delete()
    {
        StopCountdown();
        if (Phone.Length > 0) Phone = Phone[..^1];
    }

    /// <summary>
    /// Once the number is complete, Verify runs by itself after a short countdown.
    /// </summary>
    private async Task StartCountdownAsync()
    {
        // Any earlier countdown is cancelled first; the local copy of the source keeps this loop
        // on its own token even after a later call replaces the field.
        StopCountdown();
        var countdown = _countdown = new CancellationTokenSource();
        try
        {
            ShowAutoAdvanceCountdown = true;
            for (int seconds = AutoAdvanceSeconds; seconds > 0; seconds--)
            {
                // Counts "Continuing in 5..." down to "Continuing in 1...", a second apart, then
                // verifies about five seconds after the last digit.
                AutoAdvanceCountdown = $"Continuing in {seconds}...";
                // Cancellation makes Task.Delay throw OperationCanceledException, which the empty
                // catch ends quietly without verifying.
                await Task.Delay(1000, countdown.Token);
            }
            ShowAutoAdvanceCountdown = false;
            await VerifyAsync();
        }
        catch (OperationCanceledException)
        {
        }
    }

    private void StopCountdown()
    {
        _countdown?.Cancel();
        _countdown = null;
        ShowAutoAdvanceCountdown = false;
    }

    [RelayCommand]
    private async Task VerifyAsync()
    {
        // Stops a countdown when Verify is tapped by hand, so it cannot run a second time.
        StopCountdown();
        if (!CanVerify) return;
        // Copied because Phone is cleared before navigating, while the lookup, the route and the
        // check-in still need the number.
        var phone = Phone;
        try
        {
            ShowLoading("Looking you up...");
            var (exists, customer) = await _customerService.CheckCustomerExistsByPhoneAsync(phone);
            // A missing record counts as a new customer; the finally block still hides the overlay
            // after this early return.
            if (!exists || customer == null)
            {
                Phone = string.Empty;
                await Shell.Current.GoToAsync($"{nameof(NewCustomerRegistrationPage)}?phone={phone}");
                return;
            }

            // Looks only at appointments on today's local date.
            var (hasAppointment, appointments) = await _customerService.CheckAppointmentByPhoneAndDateAsync(phone, _timeService.GetLocalNow().Date);
            // The overlay is hidden before the popup so it does not cover it; it comes back just
            // for the check-in call.
            HideLoading();
            Phone = string.Empty;
            if (hasAppointment && appointments.Count > 0)
            {
                // Reward points are truncated to a whole number for the popup.
                var popup = new AppointmentConfirmPopup(appointments, (int)customer.CurrentRewardPoints);
                var useAppointment = await Shell.Current.CurrentPage.ShowPopupAsync(popup);
                // Only an explicit true result checks in with the appointment; declining or
                // dismissing falls through to service selection.
                if (useAppointment is true)
                {
                    ShowLoading("Checking you in...");
                    // Uses the first appointment's id, while the request text joins the product
                    // names of every appointment's services, with null service lists taken as
                    // empty.
                    var error = await _signInFlow.CheckInAsync(new CustomerSignInDto
                    {
                        Phone = phone,
                        CustomerId = customer.Id,
                        FirstName = customer.FirstName,
                        LastName = customer.LastName,
                        EmailAddress = customer.EmailAddress,
                        IsAppointment = true,
                        AppointmentId = appointments[0].Id,
                        Request = string.Join(", ", appointments.SelectMany(a => a.Services ?? new()).Select(s => s.Product?.Name))
                    });
                    // CheckInAsync returns an error message or null; only a message is shown.
                    if (error != null) await Shell.Current.DisplayAlert("Check-In", error, "OK");
                    return;
                }
            }

            // A new selection view model comes from the container; it is initialized before the
            // page is pushed and loads its categories after, so a load failure reaches the catch
            // below.
            var selection = _services.GetRequiredService<ServiceSelectionViewModel>();
            selection.Initialize(customer, phone);
            await Shell.Current.Navigation.PushModalAsync(new ServiceSelectionPage { BindingContext = selection });
            await selection.LoadAsync();
        }
        catch (Exception ex)
        {
            // Any failure in lookup, navigation or check-in is logged and shown as one generic
            // alert.
            _logger.LogError(ex, "Error verifying phone");
            await Shell.Current.DisplayAlert("Error", "Could not check your number. Please try again.", "OK");
        }
        finally
        {
            // Runs on every exit, including the early returns.
            HideLoading();
        }
    }

    protected override void OnDisposing()
    {
        // Stops the countdown so a disposed screen never starts a Verify.
        StopCountdown();
        base.OnDisposing();
    }
}
