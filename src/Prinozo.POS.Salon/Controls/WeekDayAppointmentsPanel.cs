namespace Prinozo.POS.Salon.Controls;

/// <summary>One weekday's appointments on the day timeline, laid out as AppointmentPanel lays a day.</summary>
public class WeekDayAppointmentsPanel : AppointmentPanel
{
}
