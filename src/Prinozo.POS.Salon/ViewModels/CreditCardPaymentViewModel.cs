namespace Prinozo.POS.Salon.ViewModels;

/// <summary>
/// The card sale PaymentViewModel hands over: run on the configured terminal, recorded on the order when approved,
/// the card slip printed on the receipt printer, then back to the payment.
/// </summary>
[QueryProperty(nameof(PaymentRequest), nameof(PaymentRequest))]
public partial class CreditCardPaymentViewModel : ObservableObject
{
    private readonly ISettingService _settingService;
    private readonly PaymentServiceFactory _paymentServiceFactory;
    private readonly PaymentServiceInitializer _paymentServiceInitializer;
    private readonly IDialogService _dialogService;
    private readonly INavigationService _navigationService;
    private readonly ISalonPrintService _printService;

    [ObservableProperty] private PaymentRequestDto? paymentRequest;
    [ObservableProperty] private string status = string.Empty;

    public CreditCardPaymentViewModel(ISettingService settingService, PaymentServiceFactory paymentServiceFactory, PaymentServiceInitializer paymentServiceInitializer,
        IDialogService dialogService, INavigationService navigationService, ISalonPrintService printService)
    {
        _settingService = settingService;
        _paymentServiceFactory = paymentServiceFactory;
        _paymentServiceInitializer = paymentServiceInitializer;
        _dialogService = dialogService;
        _navigationService = navigationService;
        _printService = printService;
    }

    [RelayCommand]
    private async Task ChargeAsync()
    {
        var paymentService = await _paymentServiceInitializer.InitiateAsync(_settingService, _paymentServiceFactory, _dialogService);
        if (paymentService == null || PaymentRequest == null)
            return;
        try
        {
            Status = $"Follow the {paymentService.GetServiceName()} terminal...";
            var reply = await paymentService.ProcessCreditCardPaymentAsync(PaymentRequest);
            if (reply.ResultCode != 0)
            {
                Status = $"Declined: {reply.Message}";
                await _dialogService.ShowAlertAsync(Status, "Credit Card");
                return;
            }
            Status = $"Approved {reply.TotalAmt:C} ({reply.CardType} {reply.AcntLast4}, auth {reply.AuthCode})";
            var printer = await _settingService.GetPrinterSettingsAsync();
            if (!await _printService.PrintCreditCardPaymentAsync(PaymentRequest, reply, printer.IpAddress, printer.Port))
                await _dialogService.ShowAlertAsync("Payment approved. Error printing receipt", "Printing Error");
            await _dialogService.ShowAlertAsync(Status, "Credit Card");
            await _navigationService.GoBackAsync(true);
        }
        catch (Exception ex)
        {
            Status = $"Error processing payment: {ex.Message}";
            await _dialogService.ShowAlertAsync(Status, "Error");
        }
    }
}
