/*
 * Revenue part of a sales report: current and previous month revenue, growth percentage, a monthly
 * series, peak appointment and sales hours, a next-quarter prediction, staffing advice and insight
 * text.
 */
namespace Prinozo.POS.Salon.Models;

public class RevenueTrendAnalysis
{
    public string AIInsights { get; set; }
    public decimal CurrentMonthRevenue { get; set; }
    public decimal GrowthPercentage { get; set; }
    public List<MonthlyRevenue> MonthlyData { get; set; }
    public List<PeakHour> PeakAppointmentHours { get; set; }
    public List<PeakHour> PeakSalesHours { get; set; }
    public decimal PredictedNextQuarterRevenue { get; set; }
    public decimal PreviousMonthRevenue { get; set; }
    public List<string> StaffingRecommendations { get; set; }
}
