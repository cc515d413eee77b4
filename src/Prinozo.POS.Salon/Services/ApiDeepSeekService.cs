/*
 * Turns each operation of a remote AI backend into an HTTP call under the relative path api/ai/,
 * which the injected HttpClient resolves against its BaseAddress. Each public operation asks
 * CreateAuthenticatedRequestAsync for a request carrying an optional bearer token, then adds a
 * JSON body or a query string. It sends the request through SendRequestAsync, which unwraps the
 * Data member of an ApiResponse envelope. HTTP failures, token failures and exceptions are logged
 * rather than thrown, and each public method maps the resulting null or default to its own
 * fallback: a message string, an empty list, false or a blank object. Apart from the three
 * injected collaborators, no state is kept between calls.
 */
using System.Collections.Generic; // Import for List

namespace Prinozo.POS.Salon.Services;

using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Prinozo.Mobile.Shared;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

/// <summary>
/// Callers cannot tell a server failure from a real answer except by these fallbacks, because
/// errors are only written to the logger.
/// </summary>
public class ApiDeepSeekService : IDeepSeekService
{
    /// <summary>
    /// The client must have a BaseAddress, since every request URI built below is relative; without
    /// one, SendAsync throws, and the exception is logged and turned into the fallback value.
    /// </summary>
    private readonly HttpClient _httpClient;
    private readonly ILogger<ApiDeepSeekService> _logger;
    private readonly ITokenService _tokenService;

    public ApiDeepSeekService(HttpClient httpClient, ILogger<ApiDeepSeekService> logger, ITokenService tokenService)
    {
        _httpClient = httpClient;
        _logger = logger;
        _tokenService = tokenService;
    }

    /// <summary>
    /// Returns an empty string whether the token service yields null or throws, so callers only
    /// need one emptiness check.
    /// </summary>
    private async Task<string> GetAuthTokenAsync()
    {
        try
        {
            // Awaited inside the try so that a faulted token task is caught here and not in the
            // caller.
            return await _tokenService.GetValidAccessToken() ?? string.Empty;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error retrieving authentication token");
            return string.Empty;
        }
    }

    /// <summary>
    /// Builds a fresh request for every call; a request message can be sent only once, so none of
    /// them are cached or shared.
    /// </summary>
    private async Task<HttpRequestMessage> CreateAuthenticatedRequestAsync(HttpMethod method, string endpoint)
    {
        // The endpoint is appended verbatim, so "status" becomes api/ai/status, and query strings
        // passed by callers ride along unchanged.
        var request = new HttpRequestMessage(method, $"api/ai/{endpoint}");
        
        var token = await GetAuthTokenAsync();
        // With no token, the request is still returned and sent without an Authorization header,
        // leaving the server to reject it; that rejection then shows up as a logged non-success
        // status.
        if (!string.IsNullOrEmpty(token))
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }
        
        return request;
    }

    /// <summary>
    /// Generic core of every operation: it sends the request, expects a JSON envelope whose Data
    /// holds the payload of type T, and returns default(T) on any failure, meaning null for
    /// reference types and false for bool.
    /// </summary>
    private async Task<T?> SendRequestAsync<T>(HttpRequestMessage request)
    {
        try
        {
            var response = await _httpClient.SendAsync(request);
            // The body is read before the status is checked so that the text of an error response
            // can be included in the log entry below.
            var content = await response.Content.ReadAsStringAsync();
            
            if (response.IsSuccessStatusCode)
            {
                // Malformed JSON makes Json.NET throw, which lands in the catch below; a body of
                // "null" or an empty body gives a null envelope instead.
                var result = JsonConvert.DeserializeObject<ApiResponse<T>>(content);
                // A null envelope and an envelope whose Data is null or missing both come out as
                // default(T).
                return result == null ? default : result.Data;
            }
            else
            {
                // Non-success responses are logged with both the status code and the raw body,
                // then reported to the caller only as default(T).
                _logger.LogError("API request failed: {StatusCode} - {Content}", response.StatusCode, content);
                return default;
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error sending API request");
            return default;
        }
    }

    /// <summary>
    /// Returns the server's boolean, but a failed request also yields false (the default of bool),
    /// so "unavailable" and "unreachable" look the same to callers.
    /// </summary>
    public async Task<bool> IsServiceAvailableAsync()
    {
        try
        {
            using var request = await CreateAuthenticatedRequestAsync(HttpMethod.Get, "status");
            // The using declaration keeps the request alive until the method returns, so it is
            // disposed only after SendRequestAsync has finished with it.
            var result = await SendRequestAsync<bool>(request);
            return result;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error checking service availability");
            return false;
        }
    }

    /// <summary>
    /// Posts the prompt and the optional system message to chat; a null systemMessage is still
    /// serialized as a JSON null property rather than being left out.
    /// </summary>
    public async Task<string?> GetChatCompletionAsync(string prompt, string? systemMessage = null)
    {
        try
        {
            using var request = await CreateAuthenticatedRequestAsync(HttpMethod.Post, "chat");
            
            // Anonymous-object property names become the JSON field names, so renaming one of them
            // changes the wire contract with the server.
            var payload = JsonConvert.SerializeObject(new
            {
                prompt = prompt,
                systemMessage = systemMessage
            });
            
            request.Content = new StringContent(payload, Encoding.UTF8, "application/json");
            
            var result = await SendRequestAsync<ChatCompletionResponse>(request);
            // A missing response yields the "unavailable" text, but a response whose Content is
            // null passes that null straight through; thrown exceptions get the different
            // "technical difficulties" text.
            return result != null ? result.Content : "AI service is currently unavailable.";
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting chat completion");
            return "Sorry, I'm experiencing technical difficulties.";
        }
    }

    /// <summary>
    /// Sends the free-text preferences together with the caller's product list and returns the
    /// server's chosen names; failures give a new empty list, not null.
    /// </summary>
    public async Task<List<string>> GetProductRecommendationsAsync(string customerPreferences, List<string> availableProducts)
    {
        try
        {
            using var request = await CreateAuthenticatedRequestAsync(HttpMethod.Post, "recommendations/products");
            
            var payload = JsonConvert.SerializeObject(new
            {
                customerPreferences = customerPreferences,
                availableProducts = availableProducts
            });
            
            request.Content = new StringContent(payload, Encoding.UTF8, "application/json");
            
            var result = await SendRequestAsync<ProductRecommendationResponse>(request);
            // If the envelope held a response object without RecommendedProducts, whatever that
            // property holds (possibly null) is returned as is.
            return result != null ? result.RecommendedProducts : new List<string>();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting product recommendations");
            return new List<string>();
        }
    }

    /// <summary>
    /// Like the other text-returning operations below, this one expects Data to be a plain JSON
    /// string and substitutes a fixed apology when it is null, with the same text used for
    /// exceptions.
    /// </summary>
    public async Task<string?> GetAppointmentSuggestionsAsync(string customerHistory, string currentRequest)
    {
        try
        {
            using var request = await CreateAuthenticatedRequestAsync(HttpMethod.Post, "appointments/suggestions");
            
            var payload = JsonConvert.SerializeObject(new
            {
                customerHistory = customerHistory,
                currentRequest = currentRequest
            });
            
            request.Content = new StringContent(payload, Encoding.UTF8, "application/json");
            
            // A Data value that is a JSON object rather than a string cannot be converted to
            // string, so Json.NET throws; the catch then yields the fallback text.
            var result = await SendRequestAsync<string>(request);
            return result ?? "Unable to generate appointment suggestions at this time.";
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting appointment suggestions");
            return "Unable to generate appointment suggestions at this time.";
        }
    }

    /// <summary>
    /// Wraps the single feedback string in a one-property object, so the body is {"feedback": ...}.
    /// </summary>
    public async Task<string?> AnalyzeCustomerFeedbackAsync(string feedback)
    {
        try
        {
            using var request = await CreateAuthenticatedRequestAsync(HttpMethod.Post, "feedback/analyze");
            
            var payload = JsonConvert.SerializeObject(new
            {
                feedback = feedback
            });
            
            request.Content = new StringContent(payload, Encoding.UTF8, "application/json");
            
            var result = await SendRequestAsync<string>(request);
            return result ?? "Unable to analyze feedback at this time.";
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error analyzing customer feedback");
            return "Unable to analyze feedback at this time.";
        }
    }

    /// <summary>
    /// Posts the service name and the audience and returns the generated text, or the fixed
    /// fallback message.
    /// </summary>
    public async Task<string?> GenerateMarketingContentAsync(string serviceName, string targetAudience)
    {
        try
        {
            using var request = await CreateAuthenticatedRequestAsync(HttpMethod.Post, "marketing/content");
            
            var payload = JsonConvert.SerializeObject(new
            {
                serviceName = serviceName,
                targetAudience = targetAudience
            });
            
            request.Content = new StringContent(payload, Encoding.UTF8, "application/json");
            
            var result = await SendRequestAsync<string>(request);
            return result ?? "Unable to generate marketing content at this time.";
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error generating marketing content");
            return "Unable to generate marketing content at this time.";
        }
    }

    /// <summary>
    /// The appointment list is typed as object, so Json.NET serializes each element from its
    /// runtime type; the server sees whatever shape the caller's objects have.
    /// </summary>
    public async Task<string?> OptimizeAppointmentScheduleAsync(List<object> existingAppointments, string newAppointmentRequest)
    {
        try
        {
            using var request = await CreateAuthenticatedRequestAsync(HttpMethod.Post, "appointments/optimize");
            
            var payload = JsonConvert.SerializeObject(new
            {
                existingAppointments = existingAppointments,
                newAppointmentRequest = newAppointmentRequest
            });
            
            request.Content = new StringContent(payload, Encoding.UTF8, "application/json");
            
            var result = await SendRequestAsync<string>(request);
            return result ?? "Unable to optimize schedule at this time.";
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error optimizing appointment schedule");
            return "Unable to optimize schedule at this time.";
        }
    }

    /// <summary>
    /// Posts the date, service type and duration, and returns the suggested slots as strings; a
    /// null result or an exception gives an empty list.
    /// </summary>
    public async Task<List<string>> GetOptimalTimeSlotSuggestionsAsync(DateTime targetDate, string serviceType, int estimatedDuration)
    {
        try
        {
            using var request = await CreateAuthenticatedRequestAsync(HttpMethod.Post, "appointments/timeslots");
            
            // Json.NET writes targetDate in its default ISO 8601 form, including the time and any
            // Kind offset, and estimatedDuration as a bare number with no unit attached.
            var payload = JsonConvert.SerializeObject(new
            {
                targetDate = targetDate,
                serviceType = serviceType,
                estimatedDuration = estimatedDuration
            });
            
            request.Content = new StringContent(payload, Encoding.UTF8, "application/json");
            
            var result = await SendRequestAsync<TimeSlotSuggestionResponse>(request);
            return result != null ? result.SuggestedTimeSlots : new List<string>();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting time slot suggestions");
            return new List<string>();
        }
    }

    /// <summary>
    /// Sends the whole history list in one body; a very long history means one correspondingly
    /// large request, with no paging.
    /// </summary>
    public async Task<string?> AnalyzeNoShowPatternsAsync(List<object> appointmentHistory)
    {
        try
        {
            using var request = await CreateAuthenticatedRequestAsync(HttpMethod.Post, "appointments/noshow-analysis");
            
            var payload = JsonConvert.SerializeObject(new
            {
                appointmentHistory = appointmentHistory
            });
            
            request.Content = new StringContent(payload, Encoding.UTF8, "application/json");
            
            var result = await SendRequestAsync<string>(request);
            return result ?? "Unable to analyze no-show patterns at this time.";
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error analyzing no-show patterns");
            return "Unable to analyze no-show patterns at this time.";
        }
    }

    /// <summary>
    /// The appointment time is serialized in full, like targetDate above; any formatting for
    /// display is left to the server's generated text.
    /// </summary>
    public async Task<string?> GeneratePersonalizedReminderAsync(string customerName, string serviceName, DateTime appointmentTime, string customerPreferences)
    {
        try
        {
            using var request = await CreateAuthenticatedRequestAsync(HttpMethod.Post, "appointments/reminder");
            
            var payload = JsonConvert.SerializeObject(new
            {
                customerName = customerName,
                serviceName = serviceName,
                appointmentTime = appointmentTime,
                customerPreferences = customerPreferences
            });
            
            request.Content = new StringContent(payload, Encoding.UTF8, "application/json");
            
            var result = await SendRequestAsync<string>(request);
            return result ?? "Unable to generate reminder at this time.";
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error generating personalized reminder");
            return "Unable to generate reminder at this time.";
        }
    }

    /// <summary>
    /// Both data arguments are plain objects, serialized from their runtime types, so anonymous
    /// objects or DTOs can be passed in without any mapping here.
    /// </summary>
    public async Task<string?> GenerateBusinessPerformanceReportAsync(object salesData, object appointmentData, string reportPeriod)
    {
        try
        {
            using var request = await CreateAuthenticatedRequestAsync(HttpMethod.Post, "reports/business-performance");
            
            var payload = JsonConvert.SerializeObject(new
            {
                salesData = salesData,
                appointmentData = appointmentData,
                reportPeriod = reportPeriod
            });
            
            request.Content = new StringContent(payload, Encoding.UTF8, "application/json");
            
            var result = await SendRequestAsync<string>(request);
            return result ?? "Unable to generate business report at this time.";
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error generating business performance report");
            return "Unable to generate business report at this time.";
        }
    }

    /// <summary>
    /// Posts the customer records with the period label and returns the analysis text, or the fixed
    /// fallback message.
    /// </summary>
    public async Task<string?> AnalyzeCustomerRetentionAsync(List<object> customerData, string analysisPeriod)
    {
        try
        {
            using var request = await CreateAuthenticatedRequestAsync(HttpMethod.Post, "analytics/customer-retention");
            
            var payload = JsonConvert.SerializeObject(new
            {
                customerData = customerData,
                analysisPeriod = analysisPeriod
            });
            
            request.Content = new StringContent(payload, Encoding.UTF8, "application/json");
            
            var result = await SendRequestAsync<string>(request);
            return result ?? "Unable to analyze customer retention at this time.";
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error analyzing customer retention");
            return "Unable to analyze customer retention at this time.";
        }
    }

    /// <summary>
    /// Same pattern as the other reports: a POST to reports/staff-performance, with a string Data
    /// read from the envelope.
    /// </summary>
    public async Task<string?> GenerateStaffPerformanceReportAsync(List<object> staffData, string evaluationPeriod)
    {
        try
        {
            using var request = await CreateAuthenticatedRequestAsync(HttpMethod.Post, "reports/staff-performance");
            
            var payload = JsonConvert.SerializeObject(new
            {
                staffData = staffData,
                evaluationPeriod = evaluationPeriod
            });
            
            request.Content = new StringContent(payload, Encoding.UTF8, "application/json");
            
            var result = await SendRequestAsync<string>(request);
            return result ?? "Unable to generate staff report at this time.";
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error generating staff performance report");
            return "Unable to generate staff report at this time.";
        }
    }

    /// <summary>
    /// Returns the trend analysis text; a null Data and a failed request both give the same
    /// fallback sentence.
    /// </summary>
    public async Task<string?> AnalyzeServiceTrendsAsync(List<object> serviceData, string trendPeriod)
    {
        try
        {
            using var request = await CreateAuthenticatedRequestAsync(HttpMethod.Post, "analytics/service-trends");
            
            var payload = JsonConvert.SerializeObject(new
            {
                serviceData = serviceData,
                trendPeriod = trendPeriod
            });
            
            request.Content = new StringContent(payload, Encoding.UTF8, "application/json");
            
            var result = await SendRequestAsync<string>(request);
            return result ?? "Unable to analyze service trends at this time.";
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error analyzing service trends");
            return "Unable to analyze service trends at this time.";
        }
    }

    /// <summary>
    /// Revenue and expense data travel as independent objects alongside the period label in a
    /// single POST body.
    /// </summary>
    public async Task<string?> GenerateFinancialInsightsAsync(object revenueData, object expenseData, string financialPeriod)
    {
        try
        {
            using var request = await CreateAuthenticatedRequestAsync(HttpMethod.Post, "analytics/financial-insights");
            
            var payload = JsonConvert.SerializeObject(new
            {
                revenueData = revenueData,
                expenseData = expenseData,
                financialPeriod = financialPeriod
            });
            
            request.Content = new StringContent(payload, Encoding.UTF8, "application/json");
            
            var result = await SendRequestAsync<string>(request);
            return result ?? "Unable to generate financial insights at this time.";
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error generating financial insights");
            return "Unable to generate financial insights at this time.";
        }
    }

    /// <summary>
    /// Posts past bookings with the prediction period and returns the text prediction, or the
    /// fallback message.
    /// </summary>
    public async Task<string?> PredictBookingPatternsAsync(List<object> historicalBookings, string predictionPeriod)
    {
        try
        {
            using var request = await CreateAuthenticatedRequestAsync(HttpMethod.Post, "analytics/booking-patterns");
            
            var payload = JsonConvert.SerializeObject(new
            {
                historicalBookings = historicalBookings,
                predictionPeriod = predictionPeriod
            });
            
            request.Content = new StringContent(payload, Encoding.UTF8, "application/json");
            
            var result = await SendRequestAsync<string>(request);
            return result ?? "Unable to predict booking patterns at this time.";
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error predicting booking patterns");
            return "Unable to predict booking patterns at this time.";
        }
    }

    public void ClearCache()
    {
        // No local cache to clear
    }

    /// <summary>
    /// Posts the query with the caller's context object; a null result gives "Unable to process
    /// support query", while an exception gives the "technical difficulties" text.
    /// </summary>
    public async Task<string?> ProcessSupportQueryAsync(string query, object userContext)
    {
        try
        {
            using var request = await CreateAuthenticatedRequestAsync(HttpMethod.Post, "support/query");
            
            var payload = JsonConvert.SerializeObject(new
            {
                query = query,
                userContext = userContext
            });
            
            request.Content = new StringContent(payload, Encoding.UTF8, "application/json");
            
            var result = await SendRequestAsync<string>(request);
            return result ?? "Unable to process support query at this time.";
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error processing support query");
            return "Sorry, I'm experiencing technical difficulties.";
        }
    }

    /// <summary>
    /// Returns the knowledge-base articles as plain objects. A null response or a null Articles
    /// list both give a new empty list.
    /// </summary>
    public async Task<List<object>> SearchKnowledgeBaseAsync(string searchTerm, object userContext)
    {
        try
        {
            using var request = await CreateAuthenticatedRequestAsync(HttpMethod.Post, "support/knowledge-search");
            
            var payload = JsonConvert.SerializeObject(new
            {
                searchTerm = searchTerm,
                userContext = userContext
            });
            
            request.Content = new StringContent(payload, Encoding.UTF8, "application/json");
            
            var result = await SendRequestAsync<KnowledgeSearchResponse>(request);
            // Cast<object> only widens the element type, so the caller receives the deserialized
            // article instances themselves and not copies.
            return result?.Articles?.Cast<object>().ToList() ?? new List<object>();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error searching knowledge base");
            return new List<object>();
        }
    }

    /// <summary>
    /// The rating is sent exactly as given, with no range check here; false means either that the
    /// server refused it or that the call failed.
    /// </summary>
    public async Task<bool> RecordSupportFeedbackAsync(string requestId, int rating, string? feedback)
    {
        try
        {
            using var request = await CreateAuthenticatedRequestAsync(HttpMethod.Post, "support/feedback");
            
            var payload = JsonConvert.SerializeObject(new
            {
                requestId = requestId,
                rating = rating,
                feedback = feedback
            });
            
            request.Content = new StringContent(payload, Encoding.UTF8, "application/json");
            
            var result = await SendRequestAsync<bool>(request);
            return result;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error recording support feedback");
            return false;
        }
    }

    /// <summary>
    /// Only this operation and the GET endpoints below carry their arguments in the URL instead of
    /// in a JSON body.
    /// </summary>
    public async Task<object> GetSupportAnalyticsAsync(DateTime startDate, DateTime endDate)
    {
        try
        {
            // The yyyy-MM-dd format keeps only the date part of each bound, so any time of day on
            // startDate or endDate never reaches the server.
            using var request = await CreateAuthenticatedRequestAsync(HttpMethod.Get, $"support/analytics?start={startDate:yyyy-MM-dd}&end={endDate:yyyy-MM-dd}");
            // With T as object, Json.NET returns Data as a JSON token (for example, a JObject)
            // rather than as a typed model, so callers must inspect it dynamically.
            var result = await SendRequestAsync<object>(request);
            return result ?? new object();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting support analytics");
            return new object();
        }
    }

    /// <summary>
    /// Returns the quick replies for a category and role as plain objects, or an empty list when
    /// the response or its list is missing.
    /// </summary>
    public async Task<List<object>> GetQuickRepliesAsync(string category, string userRole)
    {
        try
        {
            // category and userRole are inserted into the query string as given, so characters
            // such as & or spaces pass through without being escaped.
            using var request = await CreateAuthenticatedRequestAsync(HttpMethod.Get, $"support/quick-replies?category={category}&role={userRole}");
            var result = await SendRequestAsync<QuickRepliesResponse>(request);
            return result?.QuickReplies?.Cast<object>().ToList() ?? new List<object>();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting quick replies");
            return new List<object>();
        }
    }

    /// <summary>
    /// Fetches the training modules for the role through a GET; a null response or a null Modules
    /// list gives an empty list.
    /// </summary>
    public async Task<List<object>> GetTrainingModulesAsync(string userRole)
    {
        try
        {
            using var request = await CreateAuthenticatedRequestAsync(HttpMethod.Get, $"support/training-modules?role={userRole}");
            var result = await SendRequestAsync<TrainingModulesResponse>(request);
            return result?.Modules?.Cast<object>().ToList() ?? new List<object>();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting training modules");
            return new List<object>();
        }
    }

    /// <summary>
    /// Combines the page and the role in the query string and flattens HelpItems into objects, with
    /// an empty list when either is missing.
    /// </summary>
    public async Task<List<object>> GetContextualHelpAsync(string currentPage, string userRole)
    {
        try
        {
            using var request = await CreateAuthenticatedRequestAsync(HttpMethod.Get, $"support/contextual-help?page={currentPage}&role={userRole}");
            var result = await SendRequestAsync<ContextualHelpResponse>(request);
            return result?.HelpItems?.Cast<object>().ToList() ?? new List<object>();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting contextual help");
            return new List<object>();
        }
    }

    /// <summary>
    /// The only POST among the list-returning support calls. Its body carries just the context
    /// object.
    /// </summary>
    public async Task<List<object>> GetProactiveHelpSuggestionsAsync(object userContext)
    {
        try
        {
            using var request = await CreateAuthenticatedRequestAsync(HttpMethod.Post, "support/proactive-suggestions");
            
            var payload = JsonConvert.SerializeObject(new
            {
                userContext = userContext
            });
            
            request.Content = new StringContent(payload, Encoding.UTF8, "application/json");
            
            var result = await SendRequestAsync<ProactiveSuggestionsResponse>(request);
            // Each null in this chain (the response, then Suggestions) ends in a fresh empty list,
            // so callers never receive null from this method.
            return result?.Suggestions?.Cast<object>().ToList() ?? new List<object>();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting proactive help suggestions");
            return new List<object>();
        }
    }

}
