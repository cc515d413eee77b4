namespace Prinozo.DataModels.Dto
{
    /// <summary>
    /// The signed-in user's profile, as api/authenticate/profile returns it.
    /// </summary>
    public class UserProfileDto
    {
        public string UserName { get; set; } = string.Empty;
        public string? Email { get; set; }
        public string? FirstName { get; set; }
        public string? LastName { get; set; }
    }
}
