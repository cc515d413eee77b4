/*
 * Plain data holder for an appointment optimisation: a success flag, an error message for failure,
 * and the matches and recommendations found.
 */
namespace Prinozo.POS.Salon.Services;

public class AppointmentOptimizationResult
{
    public CustomerPreferences CustomerPreferences { get; set; }
    public string ErrorMessage { get; set; }
    public bool IsSuccess { get; set; }
    public List<ServiceMatch> MatchingServices { get; set; }
    public List<TimeSlotAnalysis> OptimalTimeSlots { get; set; }
    public string OptimizationSuggestions { get; set; }
    public List<StaffRecommendation> StaffRecommendations { get; set; }
}
