/*
 * A quick-reply choice with its shown text, a separate value, an icon and a category.
 */
namespace Prinozo.POS.Salon.Models;

public class QuickReply
{
    public string Category { get; set; }
    public string Icon { get; set; }
    public string Text { get; set; }
    public string Value { get; set; }
}
