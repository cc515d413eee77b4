using Prinozo.DataModels.Dto;
using Prinozo.Integration.SPin.Models;
using Newtonsoft.Json.Linq;

namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Interface for payment management operations
/// </summary>
public interface IPaymentService
{
    /// <summary>
    /// Gets the name of the payment service
    /// </summary>
    /// <returns>Name of the payment service</returns>
    string GetServiceName();

    /// <summary>
    /// Gets all payments for a specific order
    /// </summary>
    /// <param name="orderId">Order ID</param>
    /// <returns>List of payments for the order</returns>
    Task<List<PaymentDto>> GetPaymentsByOrderIdAsync(int orderId);
    
    /// <summary>
    /// Gets a specific payment by ID
    /// </summary>
    /// <param name="paymentId">Payment ID</param>
    /// <returns>Payment details or null if not found</returns>
    Task<PaymentDto?> GetPaymentByIdAsync(int paymentId);
    
    /// <summary>
    /// Gets all payments for a date range
    /// </summary>
    /// <param name="startDate">Start date of the range</param>
    /// <param name="endDate">End date of the range</param>
    /// <returns>List of payments for the specified date range</returns>
    Task<List<PaymentDto>> GetPaymentsByDateRangeAsync(DateTime startDate, DateTime endDate);
    
    /// <summary>
    /// Gets all payments for a specific date
    /// </summary>
    /// <param name="date">Date to retrieve payments for</param>
    /// <returns>List of payments for the specified date</returns>
    Task<List<PaymentDto>> GetPaymentsByDateAsync(DateTime date);
     
    /// <summary>
    /// Gets payments for a date range with pagination support
    /// </summary>
    /// <param name="startDate">Start date of the range</param>
    /// <param name="endDate">End date of the range</param>
    /// <param name="page">Page number (starting from 1)</param>
    /// <param name="pageSize">Number of items per page</param>
    /// <param name="searchText">Text to search in payment methods</param>
    /// <param name="searchField">Field to search (OrderId or CashierName)</param>
    /// <param name="paymentMethod">Payment method to filter (Cash, Debit Card, QRIS, or All)</param>
    /// <param name="sortField">Field to sort by (Time, OrderId, PaymentMethod, CashierName)</param>
    /// <param name="sortAscending">True for ascending order, false for descending</param>
    /// <returns>Paginated result of payments for the specified date range</returns>
    Task<PagedResult<PaymentDto>> GetPaymentsByDateRangePaginatedAsync(
        DateTime startDate, 
        DateTime endDate, 
        int page = 1, 
        int pageSize = 20, 
        string searchText = "", 
        string searchField = "", 
        string paymentMethod = "All",
        string sortField = "Time",
        bool sortAscending = false);

    /// <summary>
    /// Adds a payment to an existing order
    /// </summary>
    /// <param name="orderId">Order ID to add payment to</param>
    /// <param name="payment">Payment data</param>
    /// <returns>Added payment with generated ID</returns>
    Task<int> AddPaymentToOrderAsync(int orderId, PaymentDto payment);

    /// <summary>
    /// Remove a payment entity
    /// </summary>
    Task<bool> RemovePaymentAsync(int paymentId);
    
    /// <summary>
    /// Process credit card payment
    /// </summary>
    Task<response> ProcessCreditCardPaymentAsync(PaymentRequestDto paymentRequestDto);

    /// <summary>
    /// Process tip adjustment for existing transaction
    /// </summary>
    Task<response> TipAdjustAsync(PaymentDto payment, decimal newTipAmount);
    
    /// <summary>
    /// Process void transaction
    /// </summary>
    Task<bool> VoidPaymentAsync(PaymentDto payment);
    
    /// <summary>
    /// Process refund transaction
    /// </summary>
    Task<bool> RefundPaymentAsync(PaymentDto payment);

    /// <summary>
    /// Execute batch summary to check for unsettled transactions
    /// </summary>
    Task<bool> BatchSummaryAsync();

    /// <summary>
    /// Execute batch settlement 
    /// </summary>
    Task<string> BatchSettleAsync();
    /// <summary>
    /// Tips are spread over the order per the given allocations, keyed by the payment that carried
    /// the tip.
    /// </summary>
    Task<bool> UpdateOrderWithAllocatedTips(int paymentId, List<TipAllocationDto> tipAllocations);
}
