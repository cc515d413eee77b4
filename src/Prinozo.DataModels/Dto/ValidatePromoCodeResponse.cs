namespace Prinozo.DataModels.Dto
{
    /// <summary>The backend's answer to a promo code check for an order amount.</summary>
    public class ValidatePromoCodeResponse
    {
        public bool IsValid { get; set; }
        public string Message { get; set; }
        public decimal DiscountAmount { get; set; }
    }
}
