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
    // NESTED - `CustomerBehaviorAnalysis.ChurnRiskCustomers` → Count
    // NESTED - `CustomerBehaviorAnalysis.CustomerSegments` → Select
    // NESTED - `CustomerBehaviorAnalysis.CustomerSegments[each]` → CustomerCount, SegmentName
    // NESTED - `CustomerBehaviorAnalysis.RepeatBookingServices` → Take
    // NESTED - `CustomerBehaviorAnalysis.RetentionMetrics` → CustomerLifetimeValue, RetentionRate
}
