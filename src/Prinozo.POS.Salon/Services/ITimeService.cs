/*
 * Declares clock, UTC/local conversion, formatting and calendar-boundary helpers, with several
 * conversions offered as DateTime and nullable DateTime overload pairs.
 */
namespace Prinozo.POS.Salon.Services
{
    public interface ITimeService
    {
        DateTime GetUtcNow();
        DateTime GetLocalNow();
        DateTime ToLocalTime(DateTime utcTime);
        DateTime ToUtcTime(DateTime localTime);
        DateTime? ToLocalTime(DateTime? utcTime);
        DateTime ToLocalTimeSafe(DateTime dateTime);
        DateTime? ToLocalTimeSafe(DateTime? dateTime);
        DateTime? ToUtcTime(DateTime? localTime);
        DateTime CombineDateTimeUtc(DateTime date, TimeSpan time);
        /// <summary>
        /// The defaults "d", "t" and "g" are standard .NET format strings for short date, short
        /// time and general short date/time.
        /// </summary>
        string FormatDate(DateTime date, string format = "d");
        string FormatTime(DateTime time, string format = "t");
        string FormatDateTime(DateTime dateTime, string format = "g");
        TimeSpan CalculateDuration(DateTime start, DateTime end);
        DateTime GetStartOfDay(DateTime date);
        DateTime GetEndOfDay(DateTime date);
        DateTime GetFirstDayOfMonth(DateTime date);
        DateTime GetLastDayOfMonth(DateTime date);
    }
}
