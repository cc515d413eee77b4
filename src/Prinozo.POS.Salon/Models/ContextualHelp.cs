/*
 * Help content tied to one page route and function: welcome text, common questions, quick actions,
 * articles, and the minimum role it targets.
 */
namespace Prinozo.POS.Salon.Models;

public class ContextualHelp
{
    public List<string> CommonQuestions { get; set; }
    public string FunctionName { get; set; }
    public UserRole MinimumRole { get; set; }
    public string PageRoute { get; set; }
    public string WelcomeMessage { get; set; }
    public List<SupportAction> QuickActions { get; set; }
    public List<KnowledgeArticle> RelevantArticles { get; set; }
}
