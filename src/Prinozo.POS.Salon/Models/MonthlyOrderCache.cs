/*
 * Orders for one month as cached, stamped with cache time, a version string and a completeness
 * flag; MonthKey matches MonthSegment's format.
 */
namespace Prinozo.POS.Salon.Models;

public class MonthlyOrderCache
{
    public DateTime CachedAt { get; set; }
    public string? CacheVersion { get; set; } = "1";
    public bool IsComplete { get; set; }
    public int Month { get; set; }
    public string MonthKey => $"{Year:D4}-{Month:D2}";
    public List<SaleOrderDto> Orders { get; set; }
    public int Year { get; set; }
}
