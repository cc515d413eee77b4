/*
 * Monthly cache statistics: hit count, total queries, hit rate, cached month count and range, and
 * total size in bytes.
 */
namespace Prinozo.POS.Salon.Models;

public class MonthlyCacheStats
{
    public double CacheHitRate { get; set; }
    public int CacheHits { get; set; }
    public DateTime NewestCachedMonth { get; set; }
    public DateTime OldestCachedMonth { get; set; }
    public int TotalCachedMonths { get; set; }
    public long TotalCacheSizeBytes { get; set; }
    public int TotalQueries { get; set; }
}
