/*
 * SMS reminder switch, lead time in hours and a minimum buffer in hours.
 */
namespace Prinozo.POS.Salon.Models;

public class SmsReminderSettings
{
    public bool Enabled { get; set; }
    public int HoursBeforeAppointment { get; set; }
    public int MinimumHoursBuffer { get; set; }
}
