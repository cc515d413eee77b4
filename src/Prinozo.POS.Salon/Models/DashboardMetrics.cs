/*
 * Headline numbers for the analytics dashboard; counts are integers, while money, rates and the
 * trend colour are kept as ready-to-show strings.
 */
namespace Prinozo.POS.Salon.Models;

public class DashboardMetrics
{
    public int AIInsightCount { get; set; }
    public string AverageLifetimeValue { get; set; }
    public int ChurnRiskCustomers { get; set; }
    public string CurrentMonthRevenue { get; set; }
    public string CustomerRetentionRate { get; set; }
    public string GrowthRate { get; set; }
    public string GrowthTrend { get; set; }
    /// <summary>
    /// Stored as a string, unlike the Color that AIInsight.GetColor returns.
    /// </summary>
    public string GrowthTrendColor { get; set; }
    public DateTime LastUpdated { get; set; }
    public int NewCustomers { get; set; }
    public string PredictedRevenue { get; set; }
    public int RegularCustomers { get; set; }
    public string RetentionRate { get; set; }
    public string TotalRevenue { get; set; }
    public int VIPCustomers { get; set; }
}
