/*
 * Revenue, appointment count and average ticket for the month held in Month.
 */
namespace Prinozo.POS.Salon.Models;

public class MonthlyRevenue
{
    public int AppointmentCount { get; set; }
    public decimal AverageTicket { get; set; }
    public DateTime Month { get; set; }
    public decimal Revenue { get; set; }
}
