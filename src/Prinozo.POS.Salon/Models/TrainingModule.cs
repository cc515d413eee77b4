/*
 * A training module: title, description, duration and the role it requires.
 */
namespace Prinozo.POS.Salon.Models;

public class TrainingModule
{
    public string Description { get; set; }
    public TimeSpan Duration { get; set; }
    public string Id { get; set; }
    public UserRole RequiredRole { get; set; }
    public string Title { get; set; }
}
