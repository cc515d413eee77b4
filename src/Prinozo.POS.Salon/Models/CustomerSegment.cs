/*
 * One customer segment with its size, average spend, lifetime value and a marketing
 * recommendation.
 */
namespace Prinozo.POS.Salon.Models;

public class CustomerSegment
{
    public decimal AverageSpend { get; set; }
    public int CustomerCount { get; set; }
    public decimal LifetimeValue { get; set; }
    public string MarketingRecommendation { get; set; }
    public string SegmentName { get; set; }
}
