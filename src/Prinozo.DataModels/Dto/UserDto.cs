/*
 * A user's id, name, contact details, role and active flag.
 */
namespace Prinozo.DataModels.Dto
{
    public class UserDto
    {
        public bool Active { get; set; }
        public string Email { get; set; }
        public string FullName { get; set; }
        public int Id { get; set; }
        public string Phone { get; set; }
        public string UserRole { get; set; }
    }
}
