/*
 * A reminder for one appointment: due time, sent flag and send time.
 */
namespace Prinozo.POS.Salon.Models;

public class ScheduledReminder
{
    public AppointmentDto Appointment { get; set; }
    /// <summary>
    /// Each new instance gets a fresh GUID string.
    /// </summary>
    public string Id { get; set; } = Guid.NewGuid().ToString();
    public bool IsSent { get; set; }
    public DateTime ReminderTime { get; set; }
    public DateTime SentAt { get; set; }
}
