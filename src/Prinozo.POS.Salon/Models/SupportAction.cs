/*
 * An action offered in support: type, target, title, description, icon and whether it is primary.
 */
namespace Prinozo.POS.Salon.Models;

public class SupportAction
{
    public string ActionType { get; set; }
    public string Description { get; set; }
    public string Icon { get; set; }
    public bool IsPrimary { get; set; }
    public string Target { get; set; }
    public string Title { get; set; }
}
