/*
 * Per-category knowledge-base figures: article count, access count and a popularity score.
 */
namespace Prinozo.POS.Salon.Models;

public class CategoryStats
{
    public int AccessCount { get; set; }
    public int ArticleCount { get; set; }
    public string Category { get; set; }
    public double PopularityScore { get; set; }
}
