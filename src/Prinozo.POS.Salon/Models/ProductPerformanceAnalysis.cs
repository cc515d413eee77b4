/*
 * Service-performance part of a sales report: per-service metrics, growing and declining lists,
 * profitability ranking, suggested bundles and recommendation text.
 */
namespace Prinozo.POS.Salon.Models;

public class ProductPerformanceAnalysis
{
    public string AIRecommendations { get; set; }
    public List<ServiceMetrics> DecliningServices { get; set; }
    public List<ServiceMetrics> GrowingServices { get; set; }
    public List<ProfitabilityMetrics> ProfitabilityRanking { get; set; }
    public List<ServiceBundle> RecommendedBundles { get; set; }
    public List<ServiceMetrics> ServicePerformance { get; set; }
}
