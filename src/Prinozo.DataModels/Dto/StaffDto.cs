/*
 * A staff member's contact details, role, active flag and appointment slots.
 */
namespace Prinozo.DataModels.Dto
{
    public class StaffDto
    {
        /// <summary>
        /// Has no initializer, so it is null unless set.
        /// </summary>
        public List<AppointmentSlot> AppointmentSlots { get; set; }
        public string Email { get; set; }
        public string FullName { get; set; }
        public int Id { get; set; }
        public bool IsActive { get; set; }
        public string PhoneNumber { get; set; }
        public string UserRole { get; set; }
    }
}
