namespace Prinozo.POS.Salon.Models;

/// <summary>One appointment as the appointment list shows it: when, who, and which team (staff member) does it.</summary>
public class TimeBlock
{
    public AppointmentDto Appointment { get; set; } = new();
    public DateTime StartTime { get; set; }
    public string CustomerName { get; set; } = string.Empty;
    public int TeamIndex { get; set; }
}
