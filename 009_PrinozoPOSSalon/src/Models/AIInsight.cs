namespace Prinozo.POS.Salon.Models;

public class AIInsight
{
    public string ActionCommand { get; set; }
    public string CallToAction { get; set; }
    public string Category { get; set; }
    public string Description { get; set; }
    // METHOD GetColor: ? GetColor()
    public string Icon { get; set; }
    public decimal Impact { get; set; }
    public string Priority { get; set; }
    public string Title { get; set; }
}
