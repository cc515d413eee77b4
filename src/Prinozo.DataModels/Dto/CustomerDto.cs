/*
 * Carries a customer's identity, contact details, birth info, coupon opt-in, reward points and
 * preferences as plain settable properties.
 */
namespace Prinozo.DataModels.Dto
{
    /// <summary>
    /// A store customer, as the api/Customer routes send and receive it.
    /// </summary>
    public class CustomerDto
    {
        public int Id { get; set; }
        public int CustomerId { get; set; }
        public string? FirstName { get; set; }
        public string? MiddleName { get; set; }
        public string? LastName { get; set; }
        public string? CountryCode { get; set; }
        /// <summary>
        /// Unlike the other text fields, Phone is non-nullable and starts empty; the check-in
        /// registration fills it with the raw 10 typed digits.
        /// </summary>
        public string Phone { get; set; } = string.Empty;
        public string? PhoneNumber { get; set; }
        public string? EmailAddress { get; set; }
        /// <summary>
        /// The check-in registration writes this as MMddyyyyHHmmss, or leaves it null when month or
        /// day is missing.
        /// </summary>
        public string? BirthInfo { get; set; }
        public string? Gender { get; set; }
        public string? Remark { get; set; }
        public string? Notes { get; set; }
        public bool ReceiveCoupon { get; set; }
        /// <summary>
        /// Decimal, so check-in screens that show whole points cast it to int, which truncates:
        /// 12.9 shows as 12.
        /// </summary>
        public decimal CurrentRewardPoints { get; set; }
        public List<CustomerPreferencesDto>? Preferences { get; set; }
    }
}
