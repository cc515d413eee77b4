/*
 * One recommendation from the AI analytics, with its priority, time frame, impact as text, and
 * whether it has been implemented.
 */
namespace Prinozo.POS.Salon.Models;

public class AIRecommendation
{
    public string Category { get; set; }
    public string Description { get; set; }
    public string EstimatedImpact { get; set; }
    public string Icon { get; set; }
    public bool IsImplemented { get; set; }
    public string Priority { get; set; }
    public string TimeFrame { get; set; }
    public string Title { get; set; }
}
