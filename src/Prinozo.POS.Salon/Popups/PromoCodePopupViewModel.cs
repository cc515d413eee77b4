/*
 * Holds the promo-code popup's state. Initialize must run before the popup is shown: it sets the
 * order total and customer that validation sends, and clears earlier input. ApplyAsync trims the
 * code and asks IPromoCodeService. It then either raises CloseRequested with the result or shows a
 * message, and Cancel raises it with null.
 */
using Prinozo.POS.Salon.Services;

namespace Prinozo.POS.Salon.Popups;

/// <summary>
/// Checks a promo code against the order total; a valid code closes the popup with a PromoCodeResult.
/// </summary>
public partial class PromoCodePopupViewModel : ObservableObject
{
    private readonly IPromoCodeService _promoCodeService;
    private decimal _orderTotal;
    private int? _customerId;

    [ObservableProperty]
    private string promoCode = string.Empty;

    [ObservableProperty]
    private string customerName = string.Empty;

    [ObservableProperty]
    private string message = string.Empty;

    [ObservableProperty]
    private bool isBusy;

    /// <summary>Raised with the result to close the popup with (null when cancelled).</summary>
    public event Action<PromoCodeResult?>? CloseRequested;

    public PromoCodePopupViewModel(IPromoCodeService promoCodeService)
    {
        _promoCodeService = promoCodeService;
    }

    public void Initialize(decimal orderTotal, int? customerId, string customerName)
    {
        _orderTotal = orderTotal;
        _customerId = customerId;
        CustomerName = customerName;
        PromoCode = string.Empty;
        Message = string.Empty;
    }

    [RelayCommand]
    private async Task ApplyAsync()
    {
        if (string.IsNullOrWhiteSpace(PromoCode))
        {
            Message = "Enter a promo code.";
            return;
        }

        // IsBusy is reset in finally, so a thrown call cannot leave the popup busy.
        IsBusy = true;
        try
        {
            var code = PromoCode.Trim();
            var response = await _promoCodeService.ValidatePromoCodeAsync(code, _orderTotal, _customerId);
            // A null response counts as invalid. When the service gives no message, a fixed one is
            // shown instead.
            if (response?.IsValid == true)
                CloseRequested?.Invoke(new PromoCodeResult { PromoCode = code, DiscountAmount = response.DiscountAmount, ValidationResponse = response });
            else
                Message = string.IsNullOrEmpty(response?.Message) ? "This promo code is not valid." : response.Message;
        }
        catch (Exception ex)
        {
            // A service failure shows the exception text and leaves the popup open.
            Message = ex.Message;
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    private void Cancel() => CloseRequested?.Invoke(null);
}
