/*
 * One knowledge-base article: content and summary, category and tags, last update, and a relevance
 * score.
 */
namespace Prinozo.POS.Salon.Models;

public class KnowledgeArticle
{
    public string Category { get; set; }
    public string Content { get; set; }
    public string Id { get; set; }
    public DateTime LastUpdated { get; set; }
    public float Relevance { get; set; }
    public string Summary { get; set; }
    public List<string> Tags { get; set; }
    public string Title { get; set; }
}
