/*
 * Repeat bookings and repeat rate for one service, with its popularity trend.
 */
namespace Prinozo.POS.Salon.Models;

public class ServicePopularity
{
    public string PopularityTrend { get; set; }
    public int RepeatBookings { get; set; }
    public decimal RepeatRate { get; set; }
    public string ServiceName { get; set; }
}
