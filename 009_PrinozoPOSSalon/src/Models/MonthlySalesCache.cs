namespace Prinozo.POS.Salon.Models;

public class MonthlySalesCache
{
    public DateTime CachedAt { get; set; }
    public string? CacheVersion { get; set; }
    public List<SaleAmountDailyDto> DailyData { get; set; }
    public bool IsComplete { get; set; }
    public int Month { get; set; }
    public string MonthKey { get; set; }
    public int Year { get; set; }
}
