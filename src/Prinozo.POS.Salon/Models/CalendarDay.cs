namespace Prinozo.POS.Salon.Models;

/// <summary>A day cell of the appointment calendar: its date and its appointments as "time customer" lines.</summary>
public class CalendarDay
{
    public DateTime Date { get; init; }
    public int DayNumber => Date.Day;
    public bool IsToday => Date.Date == DateTime.Today;
    public bool IsCurrentMonth { get; init; }
    public List<string> Appointments { get; init; } = new();
}
