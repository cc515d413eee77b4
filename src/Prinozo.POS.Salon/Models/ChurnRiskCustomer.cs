/*
 * Plain data holder for one customer's churn-risk entry; every property is settable, the strings
 * start empty and RetentionActions starts as an empty list, so none of them is null unless
 * assigned.
 */
namespace Prinozo.POS.Salon.Models
{
    /// <summary>
    /// Represents a customer at risk of churning (not visited recently).
    /// </summary>
    public class ChurnRiskCustomer
    {
        public Guid CustomerId { get; set; }
        public string CustomerName { get; set; } = string.Empty;
        public string? Phone { get; set; }
        public string? Email { get; set; }
        public DateTime? LastVisitDate { get; set; }
        public int DaysSinceLastVisit { get; set; }
        public decimal LifetimeValue { get; set; }
        public string ChurnRisk { get; set; } = string.Empty;
        public string Reasoning { get; set; } = string.Empty;
        public List<string> RetentionActions { get; set; } = new();
    }
}
