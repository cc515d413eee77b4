/*
 * One report row per customer: name parts, contact details, visit history, reward points and total
 * spend, all settable.
 */
namespace Prinozo.DataModels.Dto
{
    /// <summary>
    /// One customer's row in the customer reports.
    /// </summary>
    public class CustomerReportDto
    {
        public int CustomerId { get; set; }
        public string? FirstName { get; set; }
        public string? MiddleName { get; set; }
        public string? LastName { get; set; }
        public string? FullName { get; set; }
        public string? CountryCode { get; set; }
        public string? Phone { get; set; }
        public string? BirthInfo { get; set; }
        public string? Gender { get; set; }
        public string? Remark { get; set; }
        /// <summary>
        /// LastVisit and DaysSinceLastVisit are nullable, so a row can carry no value for them,
        /// while TotalVisits always holds a number.
        /// </summary>
        public DateTime? LastVisit { get; set; }
        public int TotalVisits { get; set; }
        public decimal CurrentRewardPoints { get; set; }
        public decimal TotalPurchaseAmount { get; set; }
        public int? DaysSinceLastVisit { get; set; }
    }
}
