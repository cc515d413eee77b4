/*
 * Support totals for a period: total, resolved and escalated requests, average rating, common
 * questions and per-category trends.
 */
namespace Prinozo.POS.Salon.Models;

public class SupportAnalytics
{
    public float AverageRating { get; set; }
    public List<SupportTrend> CategoryTrends { get; set; }
    public List<string> CommonQuestions { get; set; }
    public int EscalatedRequests { get; set; }
    public DateTime ReportPeriod { get; set; }
    public int ResolvedRequests { get; set; }
    public int TotalRequests { get; set; }
}
