using Prinozo.Integration.SPin.Models;
using Prinozo.Integration.Valor.Models;
using Prinozo.Integration.Valor.Services;

namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Card payments on a Valor terminal (terminal type "ValorPay") at the PaymentSetting's IpAddress and Port, through
/// Prinozo.Integration.Valor's IValorService; the terminal's answer is given back in the shape the app reads (SPin's response).
/// </summary>
public class ValorPaymentService : PaymentService
{
    private readonly IValorService _valorService;

    public ValorPaymentService(HttpClient httpClient, IPreferences preferences, ISettingService settingService, IValorService valorService)
        : base(httpClient, preferences, settingService)
    {
        _valorService = valorService;
    }

    public override string GetServiceName() => "Valor";

    protected override async Task<response> SaleAsync(PaymentRequestDto request, PaymentSetting setting) =>
        ToResponse(await _valorService.SaleAsync(new SaleRequest(request.BaseAmount, request.TipAmount, request.ReferenceNumber, setting.RegisterId), setting.IpAddress, setting.Port));

    public override async Task<response> TipAdjustAsync(PaymentDto payment, decimal newTipAmount)
    {
        var setting = await SettingService.GetPaymentSettingsAsync();
        return ToResponse(await _valorService.AdjustTipAsync(new TipAdjustRequest(newTipAmount, payment.TransNum), setting.IpAddress, setting.Port));
    }

    public override async Task<bool> VoidPaymentAsync(PaymentDto payment)
    {
        var setting = await SettingService.GetPaymentSettingsAsync();
        return (await _valorService.VoidTransactionAsync(new VoidRequest(payment.TransNum), setting.IpAddress, setting.Port)).STATE == 0;
    }

    public override async Task<bool> RefundPaymentAsync(PaymentDto payment)
    {
        var setting = await SettingService.GetPaymentSettingsAsync();
        return (await _valorService.RefundTransactionAsync(new ReturnRequest(payment.BaseAmount), setting.IpAddress, setting.Port)).STATE == 0;
    }

    /// <summary>A Valor terminal keeps no summary apart from its settlement: there is always a batch to settle.</summary>
    public override Task<bool> BatchSummaryAsync() => Task.FromResult(true);

    public override async Task<string> BatchSettleAsync()
    {
        var setting = await SettingService.GetPaymentSettingsAsync();
        var reply = await _valorService.SettleBatchAsync(new SettlementRequest(), setting.IpAddress, setting.Port);
        return reply.STATE == 0 ? $"Batch {reply.BATCH_NO}: {reply.TOTAL_TRAN_COUNT} transactions, {reply.TOTAL_AMOUNT / 100m:C}" : reply.ERROR_MSG;
    }

    private static response ToResponse(ValorResponse reply) => new()
    {
        ResultCode = reply.STATE,
        RespMSG = reply.MSG,
        Message = reply.STATE == 0 ? reply.MSG : reply.ERROR_MSG,
        AuthCode = reply.CODE,
        TransNum = reply.TRAN_NO,
        PNRef = reply.RRN,
        BatchNum = reply.BATCH_NO,
        Amount = reply.AMOUNT / 100m,
        Tip = reply.TIP_AMOUNT / 100m,
        TotalAmt = reply.TOTAL_AMOUNT / 100m,
        CardType = reply.ISSUER,
        AcntLast4 = reply.MASKED_PAN is { Length: >= 4 } pan ? pan[^4..] : string.Empty,
        EntryType = reply.ENTRY_MODE,
        AID = reply.AID
    };
}
