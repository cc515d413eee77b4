namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Gives the payment service for a terminal type (PaymentSetting.TerminalType, e.g. "PAX",
/// "ValorPay", "Dejavoo"): the IPaymentService registered under that key, or null.
/// </summary>
public class PaymentServiceFactory
{
    private readonly IServiceProvider _services;

    public PaymentServiceFactory(IServiceProvider services)
    {
        _services = services;
    }

    public IPaymentService? Create(string terminalType)
    {
        return string.IsNullOrEmpty(terminalType) ? null : _services.GetKeyedService<IPaymentService>(terminalType);
    }
}
