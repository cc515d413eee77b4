using Prinozo.DataModels.Dto;

namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Interface for order management operations
/// </summary>
public interface IOrderService
{
    /// <summary>
    /// Gets orders by specific date with cache-first approach
    /// </summary>
    /// <param name="date">Date to retrieve orders for</param>
    /// <returns>List of orders for the specified date</returns>
    Task<List<SaleOrderDto>> GetOrdersByDateAsync(DateTime date);
    
    /// <summary>
    /// Gets orders for a date range with cache-first approach
    /// </summary>
    /// <param name="startDate">Start date of the range</param>
    /// <param name="endDate">End date of the range</param>
    /// <returns>List of orders for the specified date range</returns>
    Task<List<SaleOrderDto>> GetOrdersByDateRangeAsync(DateTime startDate, DateTime endDate, string statusFilter = "All");
    
    /// <summary>
    /// Gets a specific order by ID with caching
    /// </summary>
    /// <param name="id">Order ID</param>
    /// <returns>Order details or null if not found</returns>
    Task<SaleOrderDto?> GetOrderByIdAsync(int id);
    
     /// <summary>
    /// Creates a new order and invalidates relevant cache
    /// </summary>
    /// <param name="order">Order data to create</param>
    /// <returns>Created order with generated ID</returns>
    Task<SaleOrderDto> CreateOrderAsync(SaleOrderDto order);

    /// <summary>
    /// Updates an existing order and invalidates relevant cache
    /// </summary>
    /// <param name="order">Updated order data</param>
    /// <returns>Updated order</returns>
    Task<SaleOrderDto> UpdateOrderAsync(SaleOrderDto order);

    /// <summary>
    /// Adds a payment to an existing order
    /// </summary>
    /// <param name="orderId">Order ID to add payment to</param>
    /// <param name="payment">Payment data</param>
    /// <returns>Added payment with generated ID</returns>
    Task<PaymentDto> AddPaymentAsync(int orderId, PaymentDto payment);

    /// <summary>
    /// Paged order lookup for one date, filtered by status and search text. numberOfDay widens the
    /// window from date; with the default of 1, only a single day is covered.
    /// </summary>
    Task<PagedResult<SaleOrderDto>> GetOrdersByFiltersAsync(DateTime date, string statusFilter, int page, int pageSize, string searchText = "", int numberOfDay = 1);


    /// <summary>
    /// Per-day sale totals over the range. statusFilter "All" is the default and applies no status
    /// filter.
    /// </summary>
    Task<List<SaleAmountDailyDto>> GetSaleAmountReportPerDayAsync(DateTime startDate, DateTime endDate, string statusFilter = "All");

    /// <summary>
    /// Soft deletes an order by marking it as deleted
    /// </summary>
    /// <param name="orderId">Order ID to delete</param>
    /// <returns>True if deletion successful</returns>
    Task<bool> DeleteOrderAsync(int orderId);
    
    
    /// <summary>
    /// Cancel order dengan void payment
    /// </summary>
    Task<bool> CancelOrderAsync(int orderId);
    
    /// <summary>
    /// Soft deletes all order items for an order
    /// </summary>
    /// <param name="orderId">Order ID to delete items for</param>
    /// <returns>True if deletion successful</returns>
    Task<bool> SoftDeleteOrderItemsAsync(int orderId);
}
