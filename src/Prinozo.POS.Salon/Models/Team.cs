namespace Prinozo.POS.Salon.Models;

/// <summary>A staff member as a team the appointment list can filter by.</summary>
public class Team
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
}
