using Prinozo.DataModels.Dto;
using Prinozo.POS.Salon.Models;
using Prinozo.Integration.SPin.Models;

namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Salon-specific print service interface for IP address based printing
/// Handles thermal printing for salon POS operations including Sunmi SPin devices
/// </summary>
public interface ISalonPrintService
{
    /// <summary>
    /// Prints a credit card payment receipt
    /// </summary>
    Task<bool> PrintCreditCardPaymentAsync(PaymentRequestDto request, response payment, string printerIp, int port = 9001, bool printReviewsQrCode = false, int timeoutMs = 5000);
    
    /// <summary>
    /// Prints a credit card void receipt
    /// </summary>
    Task<bool> PrintCreditCardVoidAsync(PaymentDto request, response response, string printerIp, int port = 9001, int timeoutMs = 5000);

    /// <summary>
    /// Prints a non-credit card payment receipt
    /// </summary>
    Task<bool> PrintNonCreditCardPaymentAsync(SaleOrderDto order, PaymentDto payment, string printerIp, int port = 9001, int timeoutMs = 5000);

    /// <summary>
    /// Opens the cash drawer
    /// </summary>
    Task<bool> OpenCashDrawerAsync(string printerIp, int port = 9001, int timeoutMs = 5000);

    /// <summary>
    /// Prints a receipt
    /// </summary>
    Task<bool> PrintReceiptAsync(SaleOrderDto orderDto, string printerIp, int port = 9001, int timeoutMs = 5000);

    /// <summary>
    /// Prints a sign-in receipt for walk-in customers
    /// </summary>
    Task<bool> PrintSignInReceiptAsync(CustomerSignInDto signInDto, string printerIp, int port = 9001, int timeoutMs = 5000);

    /// <summary>
    /// Prints staff payout report in Wave 5 style format
    /// </summary>
    Task<bool> PrintStaffPayoutReportAsync(UserRevenueDto staffData, IEnumerable<UserDailyRevenueDto> dailyRevenueData, DateTime startDate, DateTime endDate, string printerIp, int port = 9100, int timeoutMs = 5000);

    /// <summary>
    /// Prints comprehensive shift report with staff revenue breakdown
    /// </summary>
    Task<bool> PrintShiftReportAsync(ShiftReportDto shiftReport, string printerIp, int port = 9100, int timeoutMs = 5000);

    /// <summary>
    /// Prints batch settlement report
    /// </summary>
    Task<bool> PrintBatchSettlementReportAsync(string batchReport, string printerIp, int port = 9100, int timeoutMs = 5000);
}
