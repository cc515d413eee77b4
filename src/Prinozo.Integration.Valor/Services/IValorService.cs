/*
 * Declares the terminal operations, one per request type. Each takes the prepared request plus the
 * terminal's IP address and port, and yields the terminal's reply as a ValorResponse.
 */
using System.Threading.Tasks;
using Prinozo.Integration.Valor.Models;

namespace Prinozo.Integration.Valor.Services
{
    public interface IValorService
    {
        Task<ValorResponse> SaleAsync(SaleRequest request, string ipAddress, int port);
        Task<ValorResponse> AdjustTipAsync(TipAdjustRequest request, string ipAddress, int port);
        Task<ValorResponse> VoidTransactionAsync(VoidRequest request, string ipAddress, int port);
        Task<ValorResponse> RefundTransactionAsync(ReturnRequest request, string ipAddress, int port);
        Task<ValorResponse> SettleBatchAsync(SettlementRequest request, string ipAddress, int port);
    }
}
