namespace Prinozo.POS.Salon.Models;

/// <summary>
/// A date range cut into month segments: complete past months come from the monthly cache, the
/// rest from the API.
/// </summary>
public class MonthlyQueryPlan
{
    public DateTime OriginalStartDate { get; set; }
    public DateTime OriginalEndDate { get; set; }
    public List<MonthSegment> Segments { get; set; } = new();

    public List<MonthSegment> CacheableSegments => Segments.Where(s => s.CanUseCache && s.IsCompleteMonth).ToList();

    public List<MonthSegment> ApiSegments => Segments.Where(s => !(s.CanUseCache && s.IsCompleteMonth)).ToList();
}
