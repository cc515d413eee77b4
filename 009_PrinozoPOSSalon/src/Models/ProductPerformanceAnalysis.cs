namespace Prinozo.POS.Salon.Models;

public class ProductPerformanceAnalysis
{
    public string AIRecommendations { get; set; }
    public List<ServiceMetrics> DecliningServices { get; set; }
    public List<ServiceMetrics> GrowingServices { get; set; }
    public List<ProfitabilityMetrics> ProfitabilityRanking { get; set; }
    public List<ServiceBundle> RecommendedBundles { get; set; }
    public List<ServiceMetrics> ServicePerformance { get; set; }
    // NESTED - `ProductPerformanceAnalysis.DecliningServices` → Take
    // NESTED - `ProductPerformanceAnalysis.ProfitabilityRanking` → OrderByDescending, Take
    // NESTED - `ProductPerformanceAnalysis.ProfitabilityRanking[each]` → AverageServiceTime, ProfitMargin, Revenue, RevenuePerHour, ServiceName
    // NESTED - `ProductPerformanceAnalysis.ProfitabilityRanking[each].AverageServiceTime` → TotalHours
    // NESTED - `ProductPerformanceAnalysis.ServicePerformance` → Take
}
