/*
 * Customer-behaviour part of a sales report: churn-risk customers, segments, repeat-booking
 * services, retention metrics and seasonal patterns, plus insight and strategy text.
 */
namespace Prinozo.POS.Salon.Models;

public class CustomerBehaviorAnalysis
{
    public string BehaviorInsights { get; set; }
    public List<ChurnRiskCustomer> ChurnRiskCustomers { get; set; }
    public List<CustomerSegment> CustomerSegments { get; set; }
    public List<ServicePopularity> RepeatBookingServices { get; set; }
    public CustomerRetentionMetrics RetentionMetrics { get; set; }
    public string RetentionStrategies { get; set; }
    public List<SeasonalPattern> SeasonalPatterns { get; set; }
}
