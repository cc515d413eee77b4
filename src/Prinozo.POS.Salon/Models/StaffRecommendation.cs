/*
 * A staff member with an availability score, current appointment count, next free time and advice.
 */
namespace Prinozo.POS.Salon.Models;

public class StaffRecommendation
{
    public int AvailabilityScore { get; set; }
    public int CurrentAppointments { get; set; }
    public TimeSpan NextAvailableTime { get; set; }
    public string Recommendation { get; set; }
    public StaffDto Staff { get; set; }
}
