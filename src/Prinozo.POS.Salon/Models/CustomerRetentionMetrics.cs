/*
 * Retention figures for a sales report: retention, churn and returning rates, lifespan, lifetime
 * value and new-customer acquisition rate.
 */
namespace Prinozo.POS.Salon.Models;

public class CustomerRetentionMetrics
{
    public decimal AverageCustomerLifespan { get; set; }
    public decimal ChurnRate { get; set; }
    public decimal CustomerLifetimeValue { get; set; }
    public double NewCustomerAcquisitionRate { get; set; }
    public decimal RetentionRate { get; set; }
    public decimal ReturningCustomerRate { get; set; }
}
