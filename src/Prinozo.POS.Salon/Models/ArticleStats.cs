/*
 * Access count for one knowledge-base article, by id and title.
 */
namespace Prinozo.POS.Salon.Models;

public class ArticleStats
{
    public int AccessCount { get; set; }
    public string ArticleId { get; set; }
    public string Title { get; set; }
}
