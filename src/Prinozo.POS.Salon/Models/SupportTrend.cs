/*
 * Per-category support figures: request count, resolution rate, average rating and trend text.
 */
namespace Prinozo.POS.Salon.Models;

public class SupportTrend
{
    public float AverageRating { get; set; }
    public string Category { get; set; }
    public int RequestCount { get; set; }
    public double ResolutionRate { get; set; }
    public string Trend { get; set; }
}
