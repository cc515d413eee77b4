/*
 * Reply from the AI support service: answer text, confidence, timing, related articles, quick
 * replies, suggested actions, and whether to escalate, with a reason.
 */
namespace Prinozo.POS.Salon.Models;

public class AISupportResponse
{
    public string Category { get; set; }
    public float ConfidenceScore { get; set; }
    public string EscalationReason { get; set; }
    public List<QuickReply> QuickReplies { get; set; }
    public List<KnowledgeArticle> RelatedArticles { get; set; }
    public bool RequiresEscalation { get; set; }
    public string Response { get; set; }
    public TimeSpan ResponseTime { get; set; }
    public List<SupportAction> SuggestedActions { get; set; }
}
