/*
 * A staff shift, from sign-in to an optional sign-out.
 */
namespace Prinozo.DataModels.Dto
{
    public class ShiftDto
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public DateTime SignInTime { get; set; }
        /// <summary>
        /// Nullable: null when no sign-out time is recorded.
        /// </summary>
        public DateTime? SignOutTime { get; set; }
    }
}
