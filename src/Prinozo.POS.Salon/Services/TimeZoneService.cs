namespace Prinozo.POS.Salon.Services;

/// <summary>
/// The client's time zone: Preferences["ClientTimeZoneId"] when set, else the device's own.
/// </summary>
public class TimeZoneService : ITimeZoneService
{
    private readonly IPreferences _preferences;

    public TimeZoneService(IPreferences preferences)
    {
        _preferences = preferences;
    }

    private TimeZoneInfo ClientZone =>
        TimeZoneInfo.TryFindSystemTimeZoneById(GetClientTimeZoneId(), out var zone) ? zone : TimeZoneInfo.Local;

    public string GetClientTimeZoneId() => _preferences.Get("ClientTimeZoneId", TimeZoneInfo.Local.Id);

    public void SetClientTimeZoneId(string timeZoneId) => _preferences.Set("ClientTimeZoneId", timeZoneId);

    public DateTime ConvertToClientTime(DateTime utcTime) =>
        TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utcTime, DateTimeKind.Utc), ClientZone);

    public DateTime ConvertToUtc(DateTime clientTime) =>
        TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(clientTime, DateTimeKind.Unspecified), ClientZone);

    public DateTime? ConvertToClientTime(DateTime? utcTime) => utcTime.HasValue ? ConvertToClientTime(utcTime.Value) : null;

    public DateTime? ConvertToUtc(DateTime? clientTime) => clientTime.HasValue ? ConvertToUtc(clientTime.Value) : null;

    public IEnumerable<string> GetAvailableTimeZones() => TimeZoneInfo.GetSystemTimeZones().Select(z => z.Id);

    public DateTime GetUtcNow() => DateTime.UtcNow;

    public DateTime GetClientNow() => ConvertToClientTime(DateTime.UtcNow);

    public DateTime GetLocalTime() => DateTime.Now;

    public DateTime ConvertToLocalTime(DateTime utcTime) => DateTime.SpecifyKind(utcTime, DateTimeKind.Utc).ToLocalTime();
}
