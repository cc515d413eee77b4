namespace Prinozo.POS.Salon.Models;

/// <summary>An appointment in a staff member's column: its top offset and height from its times.</summary>
public class StaffAppointmentLayout
{
    public AppointmentDto Appointment { get; set; } = new();
    public double TopPosition { get; set; }
    public double HeightRequest { get; set; }
}
