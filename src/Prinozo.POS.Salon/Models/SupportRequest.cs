/*
 * One support request: query and response, category, user context, status, time, rating, feedback
 * and any error message.
 */
namespace Prinozo.POS.Salon.Models;

public class SupportRequest
{
    public string Category { get; set; }
    public UserContext Context { get; set; }
    public string ErrorMessage { get; set; }
    public string Id { get; set; }
    public string Query { get; set; }
    public int Rating { get; set; }
    public string Response { get; set; }
    public SupportRequestStatus Status { get; set; }
    public DateTime Timestamp { get; set; }
    public string UserFeedback { get; set; }
}
