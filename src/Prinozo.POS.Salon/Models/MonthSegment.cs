/*
 * One calendar-month slice of a date range, with flags for completeness, current month and cache
 * use.
 */
namespace Prinozo.POS.Salon.Models;

public class MonthSegment
{
    public bool CanUseCache { get; set; }
    public DateTime EndDate { get; set; }
    public bool IsCompleteMonth { get; set; }
    public bool IsCurrentMonth { get; set; }
    public int Month { get; set; }
    public string MonthKey => $"{Year:D4}-{Month:D2}";
    public DateTime StartDate { get; set; }
    public int Year { get; set; }
}
