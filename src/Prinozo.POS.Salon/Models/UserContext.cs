/*
 * Who the user is and where they are: id, name, role, language, current page and function, session
 * start and recent actions.
 */
namespace Prinozo.POS.Salon.Models;

public class UserContext
{
    public string CurrentFunction { get; set; }
    public string CurrentPage { get; set; }
    public string Language { get; set; }
    public List<string> RecentActions { get; set; }
    public UserRole Role { get; set; }
    public DateTime SessionStart { get; set; }
    public string UserId { get; set; }
    public string UserName { get; set; }
}
