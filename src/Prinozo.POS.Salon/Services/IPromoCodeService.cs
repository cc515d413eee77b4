using Prinozo.DataModels.Dto;

namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Validate does not redeem a code. Redeem takes the order ID so the code can be tied to that
/// order. A null customerId means no customer is attached.
/// </summary>
public interface IPromoCodeService
{
    /// <summary>
    /// Validates if a promo code can be applied to an order
    /// </summary>
    Task<ValidatePromoCodeResponse> ValidatePromoCodeAsync(string code, decimal orderAmount, int? customerId = null);

    /// <summary>
    /// Redeems a promo code for an order
    /// </summary>
    Task<PromoCodeDto> RedeemPromoCodeAsync(string code, int orderId, decimal orderAmount, int? customerId = null);

    /// <summary>
    /// Gets all promo codes assigned to a customer
    /// </summary>
    Task<List<PromoCodeDto>> GetCustomerPromoCodesAsync(int customerId);
}
