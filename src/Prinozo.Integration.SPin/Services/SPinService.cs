/*
 * Each method posts its request model through ISpinHttpClient to a SpinEndpoints path and returns
 * the reply. Sale, tip adjust, void and refund treat a null reply as failure and throw
 * SpinApiException; on success they parse ExtData before returning. The status, user-input, print,
 * batch summary and settlement methods return the reply as received, with no null check and no
 * parsing. Every method logs a SpinApiException and rethrows it; any other exception passes
 * through without being logged here.
 */
using Prinozo.Integration.SPin.Constants;
using Prinozo.Integration.SPin.Exceptions;
using Prinozo.Integration.SPin.Models;
using Microsoft.Extensions.Logging;

namespace Prinozo.Integration.SPin.Services
{
    public class SpinService : ISpinService
    {
        private readonly ISpinHttpClient _spinClient;
        private readonly ILogger<SpinService> _logger;

        public SpinService(ISpinHttpClient spinClient, ILogger<SpinService> logger)
        {
            _spinClient = spinClient;
            _logger = logger;
        }

        /// <summary>
        /// ParseExtData and ParseEMVData run before the two copies, so the copies win over any
        /// SaleAmt or AuthAmt key in the parsed strings. For example, a reply with Amount 20.00 and
        /// TotalAmt 23.00 ends with SaleAmt 20.00 and AuthAmt 23.00.
        /// </summary>
        public async Task<response> SaleAsync(Models.Sale.request request)
        {
            try
            {
                var response = await _spinClient.PostAsync<Models.Sale.request, response>(SpinEndpoints.Transaction, request);
                if (response != null)
                {
                    response.ParseExtData();
                    response.ParseEMVData();
                    response.SaleAmt = response.Amount;
                    response.AuthAmt = response.TotalAmt;
                    return response;
                }

                // This exception is thrown inside the try, so the catch below logs it before it
                // propagates.
                throw new SpinApiException("Transaction failed");
            }
            catch (SpinApiException ex)
            {
                _logger.LogError(ex, "Payment processing failed");
                // A bare throw rethrows the same exception and keeps its original stack trace for
                // the caller.
                throw;
            }
        }

        /// <summary>
        /// Only ExtData is parsed here, so EMV fields and the SaleAmt and AuthAmt copies stay as
        /// the reply left them.
        /// </summary>
        public async Task<response> AdjustTipAsync(Models.TipAdjust.request request)
        {
            try
            {
                var response = await _spinClient.PostAsync<Models.TipAdjust.request, response>(SpinEndpoints.TipAdjust, request);
                if (response != null)
                {
                    response.ParseExtData();
                    return response;
                }
                throw new SpinApiException("Tip adjustment failed");
            }
            catch (SpinApiException ex)
            {
                _logger.LogError(ex, "Tip adjustment failed");
                throw;
            }
        }

        /// <summary>
        /// Void and refund reuse the sale request model; with every endpoint constant equal, the
        /// request contents are all that tell the calls apart.
        /// </summary>
        public async Task<response> VoidTransactionAsync(Models.Sale.request request)
        {
            try
            {
                var response = await _spinClient.PostAsync<Models.Sale.request, response>(SpinEndpoints.Void, request);
                if (response != null)
                {
                    response.ParseExtData();
                    return response;
                }

                throw new SpinApiException("Transaction void failed");
            }
            catch (SpinApiException ex)
            {
                _logger.LogError(ex, "Transaction void failed");
                throw;
            }
        }

        public async Task<response> RefundTransactionAsync(Models.Sale.request request)
        {
            try
            {
                var response = await _spinClient.PostAsync<Models.Sale.request, response>(SpinEndpoints.Refund, request);
                if (response != null)
                {
                    response.ParseExtData();
                    return response;
                }

                throw new SpinApiException("Transaction refund failed");
            }
            catch (SpinApiException ex)
            {
                _logger.LogError(ex, "Transaction refund failed");
                throw;
            }
        }

        public async Task<response> GetTransactionAsync(Models.Status.request request)
        {
            try
            {
                return await _spinClient.PostAsync<Models.Status.request, response>(SpinEndpoints.Status, request);
            }
            catch (SpinApiException ex)
            {
                _logger.LogError(ex, "Transaction status failed");
                throw;
            }
        }


        /// <summary>
        /// Sends a Status request to the same path as GetTransactionAsync; the two differ only in
        /// their log message.
        /// </summary>
        public async Task<response> DisplayUserInputAsync(Models.Status.request request)
        {
            try
            {
                return await _spinClient.PostAsync<Models.Status.request, response>(SpinEndpoints.Status, request);
            }
            catch (SpinApiException ex)
            {
                _logger.LogError(ex, "Display user input failed");
                throw;
            }
        }

        public async Task<response> PrintTextAsync(Models.Status.request request)
        {
            try
            {
                return await _spinClient.PostAsync<Models.Status.request, response>(SpinEndpoints.Print, request);
            }
            catch (SpinApiException ex)
            {
                _logger.LogError(ex, "Print text failed");
                throw;
            }
        }

        /// <summary>
        /// Nothing here calls ParseTransReportData, so TrnsCnt and the other report totals keep
        /// their defaults until the caller parses TransReport.
        /// </summary>
        public async Task<response> BatchSummaryAsync(Models.Status.request request)
        {
            try
            {
                return await _spinClient.PostAsync<Models.Status.request, response>(SpinEndpoints.BatchSummary, request);
            }
            catch (SpinApiException ex)
            {
                _logger.LogError(ex, "Batch summary failed");
                throw;
            }
        }

        /// <summary>
        /// A request built with the report constructor and reportType "Close" carries Param "Close"
        /// in place of a ReportType.
        /// </summary>
        public async Task<response> SettleBatchAsync(Models.Status.request request)
        {
            try
            {
                return await _spinClient.PostAsync<Models.Status.request, response>(SpinEndpoints.SettleBatch, request);
            }
            catch (SpinApiException ex)
            {
                _logger.LogError(ex, "Batch settlement failed");
                throw;
            }
        }
    }
}
