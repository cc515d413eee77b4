/*
 * Daily sales figures for one month as cached, with cache time, version, a completeness flag and a
 * year-month key.
 */
namespace Prinozo.POS.Salon.Models;

public class MonthlySalesCache
{
    public DateTime CachedAt { get; set; }
    public string? CacheVersion { get; set; } = "1";
    public List<SaleAmountDailyDto> DailyData { get; set; }
    public bool IsComplete { get; set; }
    public int Month { get; set; }
    public string MonthKey => $"{Year:D4}-{Month:D2}";
    public int Year { get; set; }
}
