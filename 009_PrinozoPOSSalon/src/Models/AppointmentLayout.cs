namespace Prinozo.POS.Salon.Models;

/// <summary>
/// Where an appointment sits in a day column: appointments that overlap share a group and split
/// its width into TotalColumns columns.
/// </summary>
public class AppointmentLayout
{
    public AppointmentDto Appointment { get; set; } = new();
    public int GroupId { get; set; }
    public int Column { get; set; }
    public int TotalColumns { get; set; } = 1;
}
