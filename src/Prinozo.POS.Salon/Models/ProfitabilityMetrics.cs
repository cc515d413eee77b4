/*
 * Profitability of one service: revenue, cost, margin, revenue per hour and average service time.
 */
namespace Prinozo.POS.Salon.Models;

public class ProfitabilityMetrics
{
    public TimeSpan AverageServiceTime { get; set; }
    public decimal Cost { get; set; }
    public decimal ProfitMargin { get; set; }
    public decimal Revenue { get; set; }
    public decimal RevenuePerHour { get; set; }
    public string ServiceName { get; set; }
}
