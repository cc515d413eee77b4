namespace Prinozo.POS.CheckIn.Services;

/// <summary>
/// Device-local time. Stored times are UTC; a time without a kind is taken as UTC.
/// </summary>
public class TimeService : ITimeService
{
    public DateTime GetLocalNow() => DateTime.Now;

    public DateTime ToLocalTimeSafe(DateTime time) => time.Kind switch
    {
        DateTimeKind.Local => time,
        DateTimeKind.Utc => time.ToLocalTime(),
        _ => DateTime.SpecifyKind(time, DateTimeKind.Utc).ToLocalTime()
    };
}
