/*
 * A service with a match score and an estimated duration.
 */
namespace Prinozo.POS.Salon.Models;

public class ServiceMatch
{
    public TimeSpan EstimatedDuration { get; set; }
    public int MatchScore { get; set; }
    public ProductDto Service { get; set; }
}
