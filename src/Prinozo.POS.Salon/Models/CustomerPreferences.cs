/*
 * A customer's booking preferences, held as flags and values: the kinds of service wanted,
 * time-of-day and earliest or latest wishes, a requested technician, allergy notes, and first-time
 * or regular status.
 */
namespace Prinozo.POS.Salon.Models;

public class CustomerPreferences
{
    public string Allergy { get; set; }
    public bool HasSpecificTechnicianRequest { get; set; }
    public bool HasSpecificTimeWindow { get; set; }
    public bool IsFirstTime { get; set; }
    public bool IsRegularCustomer { get; set; }
    public bool PrefersAfternoon { get; set; }
    public bool PrefersLatestPossible { get; set; }
    public bool PrefersMorning { get; set; }
    /// <summary>
    /// Unlike the nullable start below, the end is a plain TimeSpan, so an unset end reads as zero.
    /// </summary>
    public TimeSpan RequestedEndTime { get; set; }
    public TimeSpan? RequestedStartTime { get; set; }
    public string RequestedTechnicianName { get; set; }
    public bool WantsColor { get; set; }
    public bool WantsEarliestPossible { get; set; }
    public bool WantsLongService { get; set; }
    public bool WantsNailFix { get; set; }
    public bool WantsNails { get; set; }
    public bool WantsQuickService { get; set; }
    public bool WantsSkincare { get; set; }
    public bool WantsTreatment { get; set; }
}
