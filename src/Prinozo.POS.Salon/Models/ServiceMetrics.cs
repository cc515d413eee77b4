/*
 * One service's bookings, revenue, average price, market share, trend text and recommendation.
 */
namespace Prinozo.POS.Salon.Models;

public class ServiceMetrics
{
    public decimal AveragePrice { get; set; }
    public int BookingCount { get; set; }
    public decimal MarketShare { get; set; }
    public string Recommendation { get; set; }
    public decimal Revenue { get; set; }
    public string ServiceName { get; set; }
    public string Trend { get; set; }
}
