/*
 * A help message aimed at one role, with a priority, an expiry time and flags for shown and
 * dismissed.
 */
namespace Prinozo.POS.Salon.Models;

public class ProactiveHelpSuggestion
{
    public DateTime ExpiresAt { get; set; }
    public bool IsDismissed { get; set; }
    public bool IsShown { get; set; }
    public string Priority { get; set; }
    public UserRole TargetRole { get; set; }
    public string Title { get; set; }
    public string Message { get; set; }
}
