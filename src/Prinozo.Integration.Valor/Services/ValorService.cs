/*
 * Sends each payment request to a terminal through ValorApi at the given IP address and port, and
 * returns the reply as a ValorResponse. Sales get a few fields set before sending, while the other
 * request types are forwarded as given.
 */
using System.Threading.Tasks;
using Prinozo.Integration.Valor.Models;

namespace Prinozo.Integration.Valor.Services
{
    public class ValorService : IValorService
    {
        /// <summary>
        /// ValorApiCall opens and closes its own TcpClient on every call, so this shared instance
        /// keeps no connection between requests.
        /// </summary>
        private ValorApi valorApi;

        public ValorService()
        {
            valorApi = new ValorApi();
        }

        /// <summary>
        /// The caller's request object is changed in place. A CASHBACK_AMOUNT of "5" sets TRAN_MODE
        /// to "2", while null or exactly "0" keeps the constructor's mode; "0.00" still counts as
        /// cashback.
        /// </summary>
        public async Task<ValorResponse> SaleAsync(SaleRequest req, string ipAddress, int port)
        {
            ValorResponse response = new ValorResponse();

            // Mode 2 only when the sale carries a cashback amount.
            if (req.CASHBACK_AMOUNT != null && req.CASHBACK_AMOUNT != "0")
            {
                req.TRAN_MODE = "2";
            }

            // These values overwrite whatever the SaleRequest constructor set, so PAPER_RECEIPT is
            // always "0" for sales.
            req.SIGNATURE = "1";
            req.PAPER_RECEIPT = "0";
            // A reply of 27 bytes or fewer within ten reads comes back as STATE 1 with ERROR_CODE
            // "TIMEOUT".
            response = await valorApi.ValorApiCall(ipAddress, port, req);
            return response;
        }

        /// <summary>
        /// The pass-through methods send the request unchanged; the new ValorResponse is always
        /// replaced by the call's result.
        /// </summary>
        public async Task<ValorResponse> AdjustTipAsync(TipAdjustRequest req, string ipAddress, int port)
        {
            ValorResponse response = new ValorResponse();
            response = await valorApi.ValorApiCall(ipAddress, port, req);
            return response;
        }

        public async Task<ValorResponse> VoidTransactionAsync(VoidRequest req, string ipAddress, int port)
        {
            ValorResponse response = new ValorResponse();
            response = await valorApi.ValorApiCall(ipAddress, port, req);
            return response;
        }

        public async Task<ValorResponse> RefundTransactionAsync(ReturnRequest req, string ipAddress, int port)
        {
            ValorResponse response = new ValorResponse();
            response = await valorApi.ValorApiCall(ipAddress, port, req);
            return response;
        }

        public async Task<ValorResponse> SettleBatchAsync(SettlementRequest req, string ipAddress, int port)
        {
            ValorResponse response = new ValorResponse();
            response = await valorApi.ValorApiCall(ipAddress, port, req);
            return response;
        }
    }
}
