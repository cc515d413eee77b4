namespace Prinozo.DataModels.Dto;

/// <summary>A booked slot in a staff member's schedule (StaffDto.AppointmentSlots).</summary>
public class AppointmentSlot
{
}
