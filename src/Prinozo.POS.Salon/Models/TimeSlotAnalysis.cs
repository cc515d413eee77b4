/*
 * A time slot's start, end and duration, with its conflict count and availability score.
 */
namespace Prinozo.POS.Salon.Models;

public class TimeSlotAnalysis
{
    public int AvailabilityScore { get; set; }
    public int ConflictCount { get; set; }
    public TimeSpan Duration { get; set; }
    public DateTime EndTime { get; set; }
    public bool HasConflicts { get; set; }
    public DateTime StartTime { get; set; }
}
