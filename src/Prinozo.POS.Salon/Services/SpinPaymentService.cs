using Prinozo.Integration.SPin.Models;
using Prinozo.Integration.SPin.Services;
using Sale = Prinozo.Integration.SPin.Models.Sale;
using Status = Prinozo.Integration.SPin.Models.Status;
using TipAdjust = Prinozo.Integration.SPin.Models.TipAdjust;

namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Card payments on a SPin terminal (terminal type "Dejavoo") through Prinozo.Integration.SPin's ISpinService, registered with the
/// PaymentSetting's RegisterId; the SPin endpoint is SpinApiSettings.BaseUrl (Preferences["SpinApiBaseUrl"]).
/// </summary>
public class SpinPaymentService : PaymentService
{
    private readonly ISpinService _spinService;

    public SpinPaymentService(HttpClient httpClient, IPreferences preferences, ISettingService settingService, ISpinService spinService)
        : base(httpClient, preferences, settingService)
    {
        _spinService = spinService;
    }

    public override string GetServiceName() => "SPin";

    private async Task<string> RegisterIdAsync() => (await SettingService.GetPaymentSettingsAsync()).RegisterId ?? string.Empty;

    protected override async Task<response> SaleAsync(PaymentRequestDto request, PaymentSetting setting) =>
        await _spinService.SaleAsync(new Sale.request(string.Empty, setting.RegisterId ?? string.Empty, request.ReferenceNumber, request.BaseAmount, request.TipAmount))
        ?? new response { ResultCode = 1, Message = "No answer from the terminal" };

    public override async Task<response> TipAdjustAsync(PaymentDto payment, decimal newTipAmount) =>
        await _spinService.AdjustTipAsync(new TipAdjust.request(string.Empty, await RegisterIdAsync(), payment.TransNum, payment.OrderNumber, payment.BaseAmount, newTipAmount, payment.Last4Digits))
        ?? new response { ResultCode = 1, Message = "No answer from the terminal" };

    public override async Task<bool> VoidPaymentAsync(PaymentDto payment) =>
        (await _spinService.VoidTransactionAsync(new Sale.request(string.Empty, await RegisterIdAsync(), SaleRefId(payment), payment.BaseAmount, payment.Tip, transType: "Void")))?.ResultCode == 0;

    public override async Task<bool> RefundPaymentAsync(PaymentDto payment) =>
        (await _spinService.RefundTransactionAsync(new Sale.request(string.Empty, await RegisterIdAsync(), payment.OrderNumber, payment.BaseAmount, transType: "Return")))?.ResultCode == 0;

    public override async Task<bool> BatchSummaryAsync() =>
        (await _spinService.BatchSummaryAsync(new Status.request(string.Empty, await RegisterIdAsync(), "Report", "Summary")))?.ResultCode == 0;

    public override async Task<string> BatchSettleAsync()
    {
        var reply = await _spinService.SettleBatchAsync(new Status.request(string.Empty, await RegisterIdAsync(), "Settle", "Close"));
        return reply == null ? "No answer from the terminal" : $"Batch {reply.BatchNum}: {reply.Message}\n{reply.TransReport}";
    }

    /// <summary>The sale's RefId as the terminal answered it (kept in the payment's JSON).</summary>
    private static string SaleRefId(PaymentDto payment) =>
        System.Text.Json.JsonSerializer.Deserialize<response>(payment.PaymentJson ?? "{}")?.RefId ?? payment.OrderNumber;
}
