namespace Prinozo.POS.Salon.Models;

/// <summary>A staff member's payout in the staff performance graph and their share of all payouts.</summary>
public class StaffPayout
{
    public string UserName { get; set; } = string.Empty;
    public decimal TotalPayout { get; set; }
    public double WorkingHours { get; set; }
    public double PerformancePercentage { get; set; }
}
