/*
 * One season's demand multiplier and popular services, with staffing and inventory
 * recommendations.
 */
namespace Prinozo.POS.Salon.Models;

public class SeasonalPattern
{
    public decimal DemandMultiplier { get; set; }
    public string InventoryRecommendation { get; set; }
    public List<string> PopularServices { get; set; }
    public string Season { get; set; }
    public string StaffingRecommendation { get; set; }
}
