using Prinozo.Integration.SPin.Models;
using System.Threading.Tasks;

namespace Prinozo.Integration.SPin.Services
{
    // ISpinService.cs
    /// <summary>
    /// Provides methods for managing SPIn payment transactions, including sales, refunds, tip adjustments, and
    /// device-related operations.
    /// </summary>
    /// <remarks>The <see cref="ISpinService"/> interface defines asynchronous operations for interacting with
    /// SPIn payment devices. These methods support a variety of transaction types, such as sales, refunds, adjustments,
    /// and batch processing. Additionally, it includes methods for retrieving transaction details, displaying user input
    /// prompts, printing text, and managing device settlements. Each method is designed to handle specific use cases in
    /// payment processing, ensuring seamless integration with SPIn devices.</remarks>
    public interface ISpinService
    {
        Task<response?> SaleAsync(Models.Sale.request request);
        Task<response?> AdjustTipAsync(Models.TipAdjust.request request);
        /// <summary>
        /// Void takes a Sale request, not a dedicated type, so fields a sale uses also identify the
        /// transaction to cancel.
        /// </summary>
        Task<response?> VoidTransactionAsync(Models.Sale.request request);
        /// <summary>
        /// Refunds also reuse the Sale request shape.
        /// </summary>
        Task<response?> RefundTransactionAsync(Models.Sale.request request);
        /// <summary>
        /// These five operations all share the Status request type; the method called, not the
        /// request, determines what the terminal does. Every method may return null.
        /// </summary>
        Task<response?> GetTransactionAsync(Models.Status.request request);
        Task<response?> DisplayUserInputAsync(Models.Status.request request);
        Task<response?> PrintTextAsync(Models.Status.request request);
        Task<response?> BatchSummaryAsync(Models.Status.request request);
        Task<response?> SettleBatchAsync(Models.Status.request request);
    }
}
