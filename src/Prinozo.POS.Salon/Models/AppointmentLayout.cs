namespace Prinozo.POS.Salon.Models;

/// <summary>
/// Where an appointment sits on the day timeline: a group's width splits into TotalColumns columns
/// (the calendar gives each staff member a column).
/// </summary>
public class AppointmentLayout
{
    public AppointmentDto Appointment { get; set; } = new();
    public int GroupId { get; set; }
    public int Column { get; set; }
    public int TotalColumns { get; set; } = 1;
}
