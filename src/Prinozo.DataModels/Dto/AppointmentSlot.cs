namespace Prinozo.DataModels.Dto
{
    /// <summary>A slot in a staff member's schedule (StaffDto.AppointmentSlots); an hour row of the appointment calendar.</summary>
    public class AppointmentSlot
    {
        public string HourDisplay { get; set; } = string.Empty;
    }
}
