/*
 * Full sales analytics report bundling revenue, customer and product analyses with a summary,
 * insights and recommendations; IsSuccessful and ErrorMessage carry the outcome.
 */
namespace Prinozo.POS.Salon.Models;

public class SalesAnalyticsReport
{
    public List<string> ActionableRecommendations { get; set; }
    public CustomerBehaviorAnalysis CustomerBehavior { get; set; }
    public string ErrorMessage { get; set; }
    public string ExecutiveSummary { get; set; }
    public DateTime GeneratedDate { get; set; }
    public bool IsSuccessful { get; set; }
    public List<string> KeyInsights { get; set; }
    public ProductPerformanceAnalysis ProductPerformance { get; set; }
    public string ReportPeriod { get; set; }
    public RevenueTrendAnalysis RevenueTrends { get; set; }
}
