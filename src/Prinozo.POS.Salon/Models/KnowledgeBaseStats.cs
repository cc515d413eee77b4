/*
 * Knowledge-base totals: article and category counts, per-category stats, most-accessed articles
 * and last update time.
 */
namespace Prinozo.POS.Salon.Models;

public class KnowledgeBaseStats
{
    public List<CategoryStats> CategoryStats { get; set; }
    public DateTime LastUpdated { get; set; }
    public List<ArticleStats> MostAccessedArticles { get; set; }
    public int TotalArticles { get; set; }
    public int TotalCategories { get; set; }
}
