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
    // NESTED - `SalesAnalyticsReport.ActionableRecommendations` → Any, Take
    // NESTED - `SalesAnalyticsReport.CustomerBehavior` → ChurnRiskCustomers, CustomerSegments, RetentionMetrics
    // NESTED - `SalesAnalyticsReport.CustomerBehavior.ChurnRiskCustomers` → Any, Count, Sum, Take
    // NESTED - `SalesAnalyticsReport.CustomerBehavior.ChurnRiskCustomers[each]` → LifetimeValue
    // NESTED - `SalesAnalyticsReport.CustomerBehavior.CustomerSegments` → FirstOrDefault
    // NESTED - `SalesAnalyticsReport.CustomerBehavior.CustomerSegments[each]` → SegmentName
    // NESTED - `SalesAnalyticsReport.CustomerBehavior.CustomerSegments[each].SegmentName` → Contains
    // NESTED - `SalesAnalyticsReport.CustomerBehavior.RetentionMetrics` → CustomerLifetimeValue, RetentionRate
    // NESTED - `SalesAnalyticsReport.ExecutiveSummary` → Length, Substring
    // NESTED - `SalesAnalyticsReport.ProductPerformance` → DecliningServices, ServicePerformance
    // NESTED - `SalesAnalyticsReport.ProductPerformance.DecliningServices` → Any, Count, First, Take
    // NESTED - `SalesAnalyticsReport.ProductPerformance.ServicePerformance` → Any, Take
    // NESTED - `SalesAnalyticsReport.RevenueTrends` → CurrentMonthRevenue, GrowthPercentage, MonthlyData, PeakSalesHours, PredictedNextQuarterRevenue
    // NESTED - `SalesAnalyticsReport.RevenueTrends.MonthlyData` → Sum
    // NESTED - `SalesAnalyticsReport.RevenueTrends.MonthlyData[each]` → Revenue
    // NESTED - `SalesAnalyticsReport.RevenueTrends.PeakSalesHours` → Any, First, FirstOrDefault, Take
}
