/*
 * Carries the trimmed code, its discount and the full validation response.
 */
namespace Prinozo.POS.Salon.Popups;

public class PromoCodeResult
{
    public decimal DiscountAmount { get; set; }
    public string PromoCode { get; set; }
    public ValidatePromoCodeResponse? ValidationResponse { get; set; }
}
