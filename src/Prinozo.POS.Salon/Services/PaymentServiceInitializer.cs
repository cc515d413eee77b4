namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Picks the payment service for the store's configured terminal; tells the user when no terminal
/// is set up or its type has no service.
/// </summary>
public class PaymentServiceInitializer
{
    public async Task<IPaymentService?> InitiateAsync(ISettingService settingService, PaymentServiceFactory paymentServiceFactory, IDialogService dialogService)
    {
        var setting = await settingService.GetPaymentSettingsAsync();
        var service = paymentServiceFactory.Create(setting?.TerminalType ?? string.Empty);
        if (service == null)
            await dialogService.ShowAlertAsync($"No payment terminal is set up{(string.IsNullOrEmpty(setting?.TerminalType) ? "" : $" for {setting.TerminalType}")}.", "Payment");
        return service;
    }
}
