/*
 * Declares the text-generation service contract. Every member except ClearCache returns a Task,
 * and most return free-form strings rather than typed results, so callers display or parse the
 * text themselves.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Prinozo.POS.Salon.Services;

public interface IDeepSeekService
{
    /// <summary>
    /// systemMessage defaults to null, so a caller may pass only the prompt.
    /// </summary>
    Task<string> GetChatCompletionAsync(string prompt, string systemMessage = null);
    /// <summary>
    /// Products go in and come back as plain name strings, so no product IDs pass through this
    /// call.
    /// </summary>
    Task<List<string>> GetProductRecommendationsAsync(string customerPreferences, List<string> availableProducts);
    Task<string> GetAppointmentSuggestionsAsync(string customerHistory, string currentRequest);
    /// <summary>
    /// Appointments are passed as List&lt;object&gt;, so the contract fixes no fields and any shape
    /// can be handed in.
    /// </summary>
    Task<string> OptimizeAppointmentScheduleAsync(List<object> existingAppointments, string newAppointmentRequest);
    /// <summary>
    /// estimatedDuration is a bare int whose unit the signature does not state.
    /// </summary>
    Task<List<string>> GetOptimalTimeSlotSuggestionsAsync(DateTime targetDate, string serviceType, int estimatedDuration);
    Task<string> AnalyzeNoShowPatternsAsync(List<object> appointmentHistory);
    Task<string> GeneratePersonalizedReminderAsync(string customerName, string serviceName, DateTime appointmentTime, string customerPreferences);
    Task<string> AnalyzeCustomerFeedbackAsync(string feedback);
    Task<string> GenerateMarketingContentAsync(string serviceName, string targetAudience);
    Task<bool> IsServiceAvailableAsync();

    /// <summary>
    /// The report members below take untyped data plus a period label as a string and return report
    /// text.
    /// </summary>
    Task<string> GenerateBusinessPerformanceReportAsync(object salesData, object appointmentData, string reportPeriod);
    Task<string> AnalyzeCustomerRetentionAsync(List<object> customerData, string analysisPeriod);
    Task<string> GenerateStaffPerformanceReportAsync(List<object> staffData, string evaluationPeriod);
    Task<string> AnalyzeServiceTrendsAsync(List<object> serviceData, string trendPeriod);
    Task<string> GenerateFinancialInsightsAsync(object revenueData, object expenseData, string financialPeriod);
    Task<string> PredictBookingPatternsAsync(List<object> historicalBookings, string predictionPeriod);

    /// <summary>
    /// Clears the cache for API responses
    /// </summary>
    void ClearCache();
}
