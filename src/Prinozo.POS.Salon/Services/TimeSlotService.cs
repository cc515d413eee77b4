namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Free start times on a day, every 15 minutes within business hours (Preferences
/// "BusinessOpen"/"BusinessClose", 9:00-19:00 by default), checked against that day's appointments
/// for the staff member (or any one of them when none is chosen).
/// </summary>
public class TimeSlotService : ITimeSlotService
{
    private static readonly TimeSpan Step = TimeSpan.FromMinutes(15);
    private readonly IAppointmentService _appointmentService;
    private readonly IPreferences _preferences;

    public TimeSlotService(IAppointmentService appointmentService, IPreferences preferences)
    {
        _appointmentService = appointmentService;
        _preferences = preferences;
    }

    public Task<(TimeSpan Start, TimeSpan End)> GetBusinessHoursAsync() =>
        Task.FromResult((TimeSpan.Parse(_preferences.Get("BusinessOpen", "09:00")), TimeSpan.Parse(_preferences.Get("BusinessClose", "19:00"))));

    private static bool Overlaps(AppointmentDto a, DateTime start, DateTime end) =>
        a.StartTime.HasValue && a.StartTime.Value < end && (a.EndTime ?? a.StartTime.Value + a.Duration) > start;

    /// <summary>Free when the staff member has nothing then; with none chosen, when some staff member is free.</summary>
    private static bool IsFree(List<AppointmentDto> appointments, DateTime start, TimeSpan duration, int? staffId, int staffCount)
    {
        var end = start + duration;
        var busy = appointments.Where(a => !string.Equals(a.Status, "Cancelled", StringComparison.OrdinalIgnoreCase) && Overlaps(a, start, end)).ToList();
        return staffId.HasValue ? busy.All(a => a.TechId != staffId) : busy.Count < Math.Max(1, staffCount);
    }

    private async Task<int> StaffCountAsync() => (await _appointmentService.GetStaffMembersAsync()).Count(s => s.IsActive);

    public async Task<List<TimeSlotItem>> GetAvailableTimeSlotsAsync(DateTime date, int? staffId, TimeSpan duration, TimeSpan startTime = default, TimeSpan endTime = default)
    {
        if (startTime == default && endTime == default)
            (startTime, endTime) = await GetBusinessHoursAsync();
        if (duration <= TimeSpan.Zero)
            duration = TimeSpan.FromMinutes(30);
        var appointments = await _appointmentService.GetAppointmentsByDateAsync(date.Date) ?? new List<AppointmentDto>();
        var staffCount = await StaffCountAsync();
        var slots = new List<TimeSlotItem>();
        for (var time = startTime; time + duration <= endTime; time += Step)
        {
            var start = date.Date + time;
            slots.Add(new TimeSlotItem
            {
                StartTime = time,
                EndTime = time + duration,
                IsAvailable = start > DateTime.Now && IsFree(appointments, start, duration, staffId, staffCount)
            });
        }
        return slots;
    }

    public async Task<bool> IsTimeSlotAvailableAsync(DateTime startTime, TimeSpan duration, int? staffId)
    {
        var appointments = await _appointmentService.GetAppointmentsByDateAsync(startTime.Date) ?? new List<AppointmentDto>();
        return IsFree(appointments, startTime, duration, staffId, await StaffCountAsync());
    }
}
