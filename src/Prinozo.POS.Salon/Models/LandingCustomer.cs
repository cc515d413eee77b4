namespace Prinozo.POS.Salon.Models;

/// <summary>A customer who has appointments in the loaded range (the appointment list's customer filter).</summary>
public class LandingCustomer
{
    public string FullName { get; set; } = string.Empty;
    public string? Phone { get; set; }
}
