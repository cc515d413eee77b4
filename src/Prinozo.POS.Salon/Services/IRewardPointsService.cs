using Prinozo.POS.Salon.Models;

namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Interface for managing customer reward points
/// </summary>
public interface IRewardPointsService
{
    /// <summary>
    /// Gets total rewards points for a specific customer
    /// </summary>
    Task<decimal> GetCustomerRewardPointsAsync(int customerId);

    /// <summary>
    /// Adds rewards points to a customer
    /// </summary>
    Task<bool> AddRewardPointsAsync(int customerId, decimal amount, string paymentMethod);

    /// <summary>
    /// Calculates rewards points for a payment amount
    /// </summary>
    int CalculatePointsForPayment(decimal amount, string paymentMethod);
}
