using Prinozo.DataModels.Dto;
using Prinozo.POS.CheckIn.Pages;

namespace Prinozo.POS.CheckIn.Services;

/// <summary>
/// The last step every check-in path shares: post the sign-in, make its pass card and show it.
/// </summary>
public class SignInFlow
{
    private readonly ICustomerService _customerService;
    private readonly ICheckInService _checkInService;

    public SignInFlow(ICustomerService customerService, ICheckInService checkInService)
    {
        _customerService = customerService;
        _checkInService = checkInService;
    }

    /// <summary>
    /// Returns null once the pass card is shown, else the reason the check-in failed.
    /// </summary>
    public async Task<string?> CheckInAsync(CustomerSignInDto signIn)
    {
        var (success, result, _) = await _customerService.SignInCustomerAsync(signIn);
        if (!success || result == null)
        {
            return string.IsNullOrWhiteSpace(result?.Status) ? "Check-in failed. Please try again." : result.Status;
        }

        var (url, emailSent) = await _checkInService.CreatePassCardAsync(result.Id);

        if (Shell.Current.Navigation.ModalStack.Count > 0)
        {
            await Shell.Current.Navigation.PopModalAsync();
        }

        await Shell.Current.GoToAsync(nameof(PassCardQRPage), new Dictionary<string, object>
        {
            ["name"] = result.FullName?.Trim() ?? string.Empty,
            ["phone"] = result.Phone,
            ["url"] = url,
            ["emailSent"] = emailSent
        });
        return null;
    }
}
