/*
 * Holds one snapshot of the AI analytics dashboard: its period, insights, recommendations, metrics
 * and when it was last refreshed.
 */
namespace Prinozo.POS.Salon.Models;

public class AIAnalyticsDashboardState
{
    public string AnalysisPeriod { get; set; }
    public List<AIInsight> Insights { get; set; }
    public DateTime LastRefresh { get; set; }
    public DashboardMetrics Metrics { get; set; }
    public List<AIRecommendation> Recommendations { get; set; }
}
