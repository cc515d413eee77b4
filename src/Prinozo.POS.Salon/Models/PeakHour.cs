/*
 * Appointment count and revenue for one hour of the day, with advice.
 */
namespace Prinozo.POS.Salon.Models;

public class PeakHour
{
    public int AppointmentCount { get; set; }
    public int Hour { get; set; }
    public string Recommendation { get; set; }
    public decimal Revenue { get; set; }
}
