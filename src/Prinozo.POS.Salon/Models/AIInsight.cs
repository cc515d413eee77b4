/*
 * One insight card with its text, category, icon, numeric impact and an optional action, plus a
 * colour derived from its priority.
 */
namespace Prinozo.POS.Salon.Models;

public class AIInsight
{
    public string ActionCommand { get; set; }
    public string CallToAction { get; set; }
    public string Category { get; set; }
    public string Description { get; set; }
    public string Icon { get; set; }
    public decimal Impact { get; set; }
    /// <summary>
    /// GetColor matches this case-insensitively; 'critical' counts as high, and null or unknown
    /// text gives grey.
    /// </summary>
    public string Priority { get; set; }
    public string Title { get; set; }

    /// <summary>The insight's colour by priority: high red, medium orange, low green.</summary>
    public Color GetColor() => (Priority ?? string.Empty).ToLowerInvariant() switch
    {
        "high" or "critical" => Color.FromArgb("#DC3545"),
        "medium" => Color.FromArgb("#FD7E14"),
        "low" => Color.FromArgb("#28A745"),
        _ => Color.FromArgb("#6C757D")
    };
}
