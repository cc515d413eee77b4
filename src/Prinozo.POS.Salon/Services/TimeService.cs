namespace Prinozo.POS.Salon.Services;

/// <summary>Date and time helpers in the device's local time; the backend keeps UTC.</summary>
public class TimeService : ITimeService
{
    public DateTime GetUtcNow() => DateTime.UtcNow;

    public DateTime GetLocalNow() => DateTime.Now;

    public DateTime ToLocalTime(DateTime utcTime) => DateTime.SpecifyKind(utcTime, DateTimeKind.Utc).ToLocalTime();

    public DateTime ToUtcTime(DateTime localTime) => DateTime.SpecifyKind(localTime, DateTimeKind.Local).ToUniversalTime();

    public DateTime? ToLocalTime(DateTime? utcTime) => utcTime.HasValue ? ToLocalTime(utcTime.Value) : null;

    /// <summary>Converts UTC and unspecified times; a time already local is kept.</summary>
    public DateTime ToLocalTimeSafe(DateTime dateTime) => dateTime.Kind == DateTimeKind.Local ? dateTime : ToLocalTime(dateTime);

    public DateTime? ToLocalTimeSafe(DateTime? dateTime) => dateTime.HasValue ? ToLocalTimeSafe(dateTime.Value) : null;

    public DateTime? ToUtcTime(DateTime? localTime) => localTime.HasValue ? ToUtcTime(localTime.Value) : null;

    public DateTime CombineDateTimeUtc(DateTime date, TimeSpan time) => ToUtcTime(date.Date.Add(time));

    public string FormatDate(DateTime date, string format = "d") => date.ToString(format);

    public string FormatTime(DateTime time, string format = "t") => time.ToString(format);

    public string FormatDateTime(DateTime dateTime, string format = "g") => dateTime.ToString(format);

    public TimeSpan CalculateDuration(DateTime start, DateTime end) => end - start;

    public DateTime GetStartOfDay(DateTime date) => date.Date;

    public DateTime GetEndOfDay(DateTime date) => date.Date.AddDays(1).AddTicks(-1);

    public DateTime GetFirstDayOfMonth(DateTime date) => new(date.Year, date.Month, 1);

    public DateTime GetLastDayOfMonth(DateTime date) => GetFirstDayOfMonth(date).AddMonths(1).AddDays(-1);
}
