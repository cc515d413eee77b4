using Prinozo.POS.Salon.Models;
using Prinozo.DataModels;
using Prinozo.DataModels.Dto;
using System.Text.Json;

namespace Prinozo.POS.Salon.Services;

public class AIOptimizationService
{
    private readonly IMenuService _menuService;
    private readonly IAppointmentService _appointmentService;
    private readonly IDeepSeekService _deepSeekService;

    public AIOptimizationService(IMenuService menuService, IAppointmentService appointmentService, IDeepSeekService deepSeekService)
    {
        _menuService = menuService;
        _appointmentService = appointmentService;
        _deepSeekService = deepSeekService;
    }

    /// <summary>
    /// Main method to optimize appointment scheduling based on customer request and existing schedule
    /// </summary>
    public async Task<AppointmentOptimizationResult> OptimizeAppointmentAsync(
        string customerRequest,
        DateTime requestedDate,
        List<AppointmentDto> existingAppointments,
        List<StaffDto> availableStaff)
    {
        var result = new AppointmentOptimizationResult();

        try
        {
            // 1. Parse customer preferences from the request text
            var customerPreferences = ParseCustomerRequest(customerRequest);
            result.CustomerPreferences = customerPreferences;

            // 2. Get available salon services
            var salonServices = await GetSalonServicesAsync();

            // 3. Match services based on customer request
            var matchingServices = MatchServicesFromRequest(customerRequest, salonServices);
            result.MatchingServices = matchingServices;

            // 4. Analyze staff availability and scheduling patterns
            var staffRecommendations = AnalyzeStaffAvailability(availableStaff, existingAppointments, customerPreferences);
            result.StaffRecommendations = staffRecommendations;

            // 5. Generate optimal time slots
            var timeSlotAnalysis = AnalyzeTimeSlots(existingAppointments, matchingServices, requestedDate, customerPreferences);
            result.OptimalTimeSlots = timeSlotAnalysis;

            // 6. Generate scheduling suggestions
            var suggestions = await GenerateOptimizationSuggestionsAsync(
                customerPreferences,
                matchingServices,
                staffRecommendations,
                timeSlotAnalysis,
                existingAppointments
            );
            result.OptimizationSuggestions = suggestions;

            result.IsSuccess = true;
            return result;
        }
        catch (Exception ex)
        {
            result.IsSuccess = false;
            result.ErrorMessage = ex.Message;
            return result;
        }
    }

    /// <summary>
    /// Parse customer request to extract preferences using simple keyword matching
    /// </summary>
    private CustomerPreferences ParseCustomerRequest(string request)
    {
        // ToLower uses the current culture, so keyword matching can differ between device locales.
        // A null request throws here and comes back from OptimizeAppointmentAsync as a failed
        // result.
        var lowerRequest = request.ToLower();
        var preferences = new CustomerPreferences();

        // Service type preferences
        preferences.WantsNailFix = ContainsKeywords(lowerRequest, "Nails", "cut", "trim", "fix");
        preferences.WantsColor = ContainsKeywords(lowerRequest, "color", "highlight", "dye", "tint", "lowlight");
        preferences.WantsTreatment = ContainsKeywords(lowerRequest, "treatment", "deep condition", "repair", "mask");
        preferences.WantsNails = ContainsKeywords(lowerRequest, "nails", "manicure", "pedicure", "gel");
        preferences.WantsSkincare = ContainsKeywords(lowerRequest, "facial", "skincare", "cleanse", "exfoliate");

        // Time preferences
        preferences.PrefersMorning = ContainsKeywords(lowerRequest, "morning", "early") || System.Text.RegularExpressions.Regex.IsMatch(lowerRequest, @"\d\s*am\b");
        preferences.PrefersAfternoon = ContainsKeywords(lowerRequest, "afternoon", "lunch", "midday");
        preferences.PrefersLatestPossible = ContainsKeywords(lowerRequest, "evening", "pm", "late", "after work");
        preferences.WantsEarliestPossible = ContainsKeywords(lowerRequest, "earliest", "soonest", "asap", "right away");

        // Time window parsing (e.g., "10am-12pm", "between 2-4pm", "from 10 to 12")
        ParseTimeWindow(lowerRequest, preferences);

        // Technician preferences (e.g., "with Jean please", "book Maria", "always with John")
        ParseTechnicianRequest(request, preferences);

        // Service duration preferences
        preferences.WantsQuickService = ContainsKeywords(lowerRequest, "quick", "fast", "short", "brief");
        preferences.WantsLongService = ContainsKeywords(lowerRequest, "long", "extended", "thorough", "detailed");

        // Customer type
        preferences.IsFirstTime = ContainsKeywords(lowerRequest, "first time", "new", "never been");
        preferences.IsRegularCustomer = ContainsKeywords(lowerRequest, "regular", "usual", "always", "normally");

        return preferences;
    }

    private bool ContainsKeywords(string text, params string[] keywords)
    {
        // Plain Contains is ordinal and case-sensitive, so callers must pass lowered text and
        // lowercase keywords.
        return keywords.Any(keyword => text.Contains(keyword));
    }

    /// <summary>
    /// Get available salon services
    /// </summary>
    private async Task<List<ProductDto>> GetSalonServicesAsync()
    {
        try
        {
            var products = await _menuService.GetActiveProductsAsync();
            // Filters again on Active and Deleted regardless of what the menu service returns; any
            // failure yields an empty list, so the flow goes on with no matched services.
            return products.Where(p => p.Active && !p.Deleted).ToList();
        }
        catch (Exception)
        {
            return new List<ProductDto>();
        }
    }

    /// <summary>
    /// Match customer request to salon services using keyword matching
    /// </summary>
    private List<ServiceMatch> MatchServicesFromRequest(string request, List<ProductDto> salonServices)
    {
        var matches = new List<ServiceMatch>();
        var lowerRequest = request.ToLower();

        foreach (var service in salonServices)
        {
            // A service with a null Name throws here; Details may be null and is not used for
            // scoring.
            var serviceName = service.Name.ToLower();
            var serviceDetails = service.Details?.ToLower();
            var matchScore = 0;

            // Direct service matching - exact service type matches
            if (serviceName.Contains("haircut") && lowerRequest.Contains("haircut"))
                matchScore += 100;

            if (serviceName.Contains("color") && lowerRequest.Contains("color"))
                matchScore += 100;

            if (serviceName.Contains("highlight") && lowerRequest.Contains("highlight"))
                matchScore += 100;

            if (serviceName.Contains("treatment") && lowerRequest.Contains("treatment"))
                matchScore += 100;

            if (serviceName.Contains("facial") && lowerRequest.Contains("facial"))
                matchScore += 100;

            if (serviceName.Contains("manicure") && lowerRequest.Contains("manicure"))
                matchScore += 100;

            if (serviceName.Contains("pedicure") && lowerRequest.Contains("pedicure"))
                matchScore += 100;

            if (serviceName.Contains("waxing") && lowerRequest.Contains("waxing"))
                matchScore += 100;

            // Partial matches for hair services
            if (serviceName.Contains("cut") && ContainsKeywords(lowerRequest, "cut", "trim", "style"))
                matchScore += 50;

            if (serviceName.Contains("style") && ContainsKeywords(lowerRequest, "style", "styling"))
                matchScore += 50;

            if (serviceName.Contains("wash") && ContainsKeywords(lowerRequest, "wash", "shampoo"))
                matchScore += 30;

            if (serviceName.Contains("blow") && ContainsKeywords(lowerRequest, "blow", "dry"))
                matchScore += 30;

            // Nail/Skin service matches
            if (ContainsKeywords(serviceName, "nail") && ContainsKeywords(lowerRequest, "nail"))
                matchScore += 25;

            if (ContainsKeywords(serviceName, "skin") && ContainsKeywords(lowerRequest, "skin"))
                matchScore += 25;

            if (matchScore > 0)
            {
                matches.Add(new ServiceMatch
                {
                    Service = service,
                    MatchScore = matchScore,
                    EstimatedDuration = service.Duration
                });
            }
        }

        // Services with no keyword hit are dropped, and an empty request or menu gives an empty
        // list. The first entry sets the slot length used in AnalyzeTimeSlots.
        return matches.OrderByDescending(m => m.MatchScore).ToList();
    }

    /// <summary>
    /// Analyze staff availability and scheduling patterns
    /// </summary>
    private List<StaffRecommendation> AnalyzeStaffAvailability(
        List<StaffDto> availableStaff,
        List<AppointmentDto> existingAppointments,
        CustomerPreferences preferences)
    {
        var recommendations = new List<StaffRecommendation>();
        var requestedTechnicianOnStaff = preferences.HasSpecificTechnicianRequest &&
            availableStaff.Any(s => s.IsActive && IsNameMatch(s.FullName, preferences.RequestedTechnicianName));

        foreach (var staff in availableStaff.Where(s => s.IsActive))
        {
            var recommendation = new StaffRecommendation
            {
                Staff = staff,
                Recommendation = "Available"
            };

            // Analyze workload
            var staffAppointments = existingAppointments
                .Where(a => a.TechId == staff.Id)
                .OrderBy(a => a.StartTime)
                .ToList();

            recommendation.CurrentAppointments = staffAppointments.Count;
            recommendation.NextAvailableTime = GetNextAvailableTime(staffAppointments);

            // Calculate availability score (0-100)
            var availabilityScore = CalculateAvailabilityScore(staffAppointments);
            recommendation.AvailabilityScore = availabilityScore;

            // Check if this is the customer's requested technician
            if (requestedTechnicianOnStaff)
            {
                if (IsNameMatch(staff.FullName, preferences.RequestedTechnicianName))
                {
                    recommendation.Recommendation = $"Customer Requested - {staff.FullName}";
                    // A requested technician ends on their workload score plus 200 and every other
                    // one minus 100, so the requested person sorts first even when fully booked;
                    // the base score is never above 100.
                    recommendation.AvailabilityScore += 200; // Huge priority boost for specific request
                }
                else
                {
                    recommendation.Recommendation = "Not requested technician";
                    // The else-if chain below is skipped when the named technician is on staff,
                    // so the "Highly Available" and "Limited Availability" labels appear only
                    // without such a request.
                    recommendation.AvailabilityScore -= 100; // Lower priority for non-requested staff
                }
            }
            // Regular availability recommendations for non-specific requests
            else if (availabilityScore >= 80)
            {
                recommendation.Recommendation = "Highly Available";
            }
            else if (availabilityScore >= 50)
            {
                recommendation.Recommendation = "Available";
            }
            else
            {
                recommendation.Recommendation = "Limited Availability";
            }

            recommendations.Add(recommendation);
        }

        return recommendations.OrderByDescending(r => r.AvailabilityScore).ToList();
    }

    /// <summary>
    /// Analyze optimal time slots based on existing appointments and customer preferences
    /// </summary>
    private List<TimeSlotAnalysis> AnalyzeTimeSlots(
        List<AppointmentDto> existingAppointments,
        List<ServiceMatch> matchingServices,
        DateTime requestedDate,
        CustomerPreferences customerPreferences)
    {
        var timeSlots = new List<TimeSlotAnalysis>();
        var businessStartTime = new TimeSpan(8, 0, 0); // 8 AM
        var businessEndTime = new TimeSpan(20, 0, 0);   // 8 PM

        // Slot length comes from the best-scoring service, or one hour when nothing matched. A
        // zero duration makes slots that start and end together, which still count as conflicting
        // when strictly inside an appointment.
        var serviceDuration = matchingServices.FirstOrDefault()?.EstimatedDuration ?? TimeSpan.FromHours(1);

        // Generate time slots every 30 minutes
        for (var time = businessStartTime; time <= businessEndTime.Subtract(serviceDuration); time = time.Add(TimeSpan.FromMinutes(30)))
        {
            var slotStart = requestedDate.Date.Add(time);
            var slotEnd = slotStart.Add(serviceDuration);

            var slot = new TimeSlotAnalysis
            {
                StartTime = slotStart,
                EndTime = slotEnd,
                Duration = serviceDuration
            };

            // Check for conflicts with existing appointments
            var conflicts = existingAppointments.Where(a =>
                a.StartTime.HasValue && a.EndTime.HasValue &&
                ((a.StartTime.Value < slotEnd) && (a.EndTime.Value > slotStart))
            ).ToList();

            slot.HasConflicts = conflicts.Any();
            slot.ConflictCount = conflicts.Count;

            // Calculate availability score (higher is better)
            var availabilityScore = 100;

            if (slot.HasConflicts)
                availabilityScore -= conflicts.Count * 50;

            // Apply specific time window preferences first (highest priority)
            ApplyTimePreferences(ref availabilityScore, time, customerPreferences);

            // Lunch time penalty
            if (time.Hours >= 12 && time.Hours <= 13)
                availabilityScore -= 5;

            // Scores are clamped at 0, so slots hit by several penalties tie at 0 and keep their
            // time order because OrderByDescending is a stable sort.
            slot.AvailabilityScore = Math.Max(0, availabilityScore);
            timeSlots.Add(slot);
        }

        return timeSlots.OrderByDescending(t => t.AvailabilityScore).ToList();
    }

    /// <summary>
    /// Generate optimization suggestions using all analyzed data
    /// </summary>
    private async Task<string> GenerateOptimizationSuggestionsAsync(
        CustomerPreferences preferences,
        List<ServiceMatch> matchingServices,
        List<StaffRecommendation> staffRecommendations,
        List<TimeSlotAnalysis> timeSlotAnalysis,
        List<AppointmentDto> existingAppointments)
    {
        var suggestions = new List<string>();

        // Service recommendations
        if (matchingServices.Any())
        {
            suggestions.Add("🎯 **Service Recommendations:**");
            foreach (var service in matchingServices.Take(3))
            {
                var durationText = service.EstimatedDuration.TotalMinutes > 0 ? $" ({service.EstimatedDuration.TotalMinutes} min)" : "";
                suggestions.Add($"• {service.Service.Name}{durationText} - ${service.Service.Price:F2}");
            }
            suggestions.Add("");
        }

        // Staff recommendations
        if (staffRecommendations.Any())
        {
            suggestions.Add("👥 **Staff Recommendations:**");
            // Lists up to five non-Admin staff, fewest appointments first, so this order differs
            // from the score order kept in StaffRecommendations.
            foreach (var staff in staffRecommendations.Where(s => s.Staff.UserRole != "Admin").OrderBy(s => s.CurrentAppointments).ThenByDescending(s => s.AvailabilityScore).Take(5))
            {
                var workload = staff.CurrentAppointments > 0 ? $"{staff.CurrentAppointments} appointments" : "Available";
                suggestions.Add($"• {staff.Staff.FullName} - {workload}");
            }
            suggestions.Add("");
        }

        // Time slot recommendations
        if (timeSlotAnalysis.Any())
        {
            suggestions.Add("🕐 **Optimal Time Slots:**");
            // Takes the top three conflict-free slots by score; when every slot conflicts the
            // heading is printed with no entries.
            var topSlots = timeSlotAnalysis.Where(t => !t.HasConflicts).Take(3);
            foreach (var slot in topSlots)
            {
                suggestions.Add($"• {slot.StartTime:h:mm tt} - {slot.EndTime:h:mm tt}");
            }
            suggestions.Add("");
        }

        // Existing appointment analysis
        suggestions.Add("📊 **Schedule Analysis:**");
        var totalAppointments = existingAppointments.Count;
        // Example: 4 appointments reads "Light", 5 to 9 "Moderate", 10 or more "Busy".
        var busyLevel = totalAppointments < 5 ? "Light" : totalAppointments < 10 ? "Moderate" : "Busy";
        suggestions.Add($"• Current day: {totalAppointments} appointments ({busyLevel})");

        // Peak hours analysis
        var peakHours = existingAppointments
            .Where(a => a.StartTime.HasValue)
            .GroupBy(a => a.StartTime!.Value.Hour)
            .OrderByDescending(g => g.Count())
            .FirstOrDefault();

        if (peakHours != null)
        {
            suggestions.Add($"• Peak time: {peakHours.Key}:00 ({peakHours.Count()} appointments)");
        }

        suggestions.Add("");
        suggestions.Add("💡 **Personalized Recommendations:**");

        // Add suggestions based on preferences
        if (preferences.IsFirstTime)
        {
            suggestions.Add("• Recommend consultation before service");
            suggestions.Add("• Allow extra time for service explanation");
        }

        if (preferences.WantsQuickService)
        {
            suggestions.Add("• Focus on shorter duration services");
            suggestions.Add("• Schedule during less busy periods");
        }

        if (preferences.PrefersAfternoon)
        {
            // This hour range (13 to 17) differs from the 12 to 16 range that rewards afternoon
            // slots in ApplyTimePreferences.
            var afternoonSlots = timeSlotAnalysis.Where(t => t.StartTime.Hour >= 13 && t.StartTime.Hour <= 17);
            if (afternoonSlots.Any())
            {
                suggestions.Add("• Afternoon slots available as preferred");
            }
        }

        return string.Join("\n", suggestions);
    }

    #region Helper Methods

    private TimeSpan GetNextAvailableTime(List<AppointmentDto> appointments)
    {
        if (!appointments.Any())
            return new TimeSpan(8, 0, 0); // 8 AM if no appointments

        // Ordering by EndTime puts null end times first, so the latest ended appointment is
        // picked; 8:00 is returned when none has an end time.
        var lastAppointment = appointments.OrderBy(a => a.EndTime).LastOrDefault();
        return lastAppointment?.EndTime?.TimeOfDay ?? new TimeSpan(8, 0, 0);
    }

    private int CalculateAvailabilityScore(List<AppointmentDto> appointments)
    {
        // Base score of 100, subtract based on workload
        var workloadScore = 100;
        var maxDailyAppointments = 8; // Adjust based on business needs

        // Integer division: 3 appointments gives 300 / 8 = 37, score 63; 8 or more appointments
        // score 0.
        var workloadPercentage = (appointments.Count * 100) / maxDailyAppointments;
        workloadScore = Math.Max(0, 100 - workloadPercentage);

        return workloadScore;
    }

    /// <summary>
    /// Check if staff name matches the requested technician name
    /// </summary>
    private bool IsNameMatch(string staffFullName, string requestedName)
    {
        if (string.IsNullOrEmpty(staffFullName) || string.IsNullOrEmpty(requestedName))
            return false;

        var staff = staffFullName.ToLower();
        var requested = requestedName.ToLower();

        // Exact match
        if (staff == requested)
            return true;

        // First name match
        var staffFirstName = staff.Split(' ')[0];
        var requestedFirstName = requested.Split(' ')[0];
        if (staffFirstName == requestedFirstName)
            return true;

        // Last name match (if multiple names provided)
        if (staff.Split(' ').Length > 1 && requested.Split(' ').Length > 1)
        {
            var staffLastName = staff.Split(' ').Last();
            var requestedLastName = requested.Split(' ').Last();
            if (staffLastName == requestedLastName)
                return true;
        }

        // Partial name matching (contains)
        if (staff.Contains(requested) || requested.Contains(staff))
            return true;

        return false;
    }

    /// <summary>
    /// Parse time windows from customer request (e.g., "10am-12pm", "between 2-4pm", "from 10 to 12")
    /// </summary>
    private void ParseTimeWindow(string requestLower, CustomerPreferences preferences)
    {
        // Pattern: "10am-12pm" or "10-12pm" or "10am to 12pm"
        var timePatterns = new[]
        {
            @"(\d{1,2})\s*(?<sm>am|pm)?\s*-\s*(\d{1,2})\s*(am|pm)",    // 10am-12pm, 2-4pm
            @"between\s+(\d{1,2})\s*-\s*(\d{1,2})",                    // between 10-12
            @"from\s+(\d{1,2})\s+to\s+(\d{1,2})",                      // from 10 to 12
            @"(\d{1,2})\s*(?<sm>am|pm)?\s*to\s*(\d{1,2})\s*(am|pm)",   // 10 to 12pm
            @"at\s+(\d{1,2})\s*(am|pm)",                               // at 10am
            @"(\d{1,2}):(\d{2})\s*(am|pm)"                             // 10:30am
        };

        foreach (var pattern in timePatterns)
        {
            var matches = System.Text.RegularExpressions.Regex.Matches(requestLower, pattern);
            if (matches.Count > 0)
            {
                var match = matches[0];

                // Checks the pattern text, not the match: only the "at" and the "h:mm" patterns
                // contain "at" or ":", so every other pattern is read as a range with group 1 as
                // start and group 2 as end.
                if (pattern.Contains("at") || pattern.Contains(":"))
                {
                    // Single time like "at 10am" or "10:30am"
                    var hour = int.Parse(match.Groups[1].Value);
                    // Groups.Count includes group 0, so "h:mm am" has four groups and reads
                    // minutes from group 2, while "at 10am" has three and gets minute 0; the
                    // meridiem is always the last group.
                    var minute = match.Groups.Count > 3 ? int.Parse(match.Groups[2].Value) : 0;
                    var meridiem = match.Groups.Count > 2 ? match.Groups[match.Groups.Count - 1].Value : "";

                    // Converts to 24-hour time: "3pm" gives 15, "12am" gives 0, "12pm" stays 12.
                    // Without a meridiem the hour is used as written.
                    if (meridiem == "pm" && hour != 12) hour += 12;
                    else if (meridiem == "am" && hour == 12) hour = 0;

                    preferences.RequestedStartTime = new TimeSpan(hour, minute, 0);
                    preferences.RequestedEndTime = preferences.RequestedStartTime.Value.Add(TimeSpan.FromHours(1));
                    preferences.HasSpecificTimeWindow = true;
                }
                else
                {
                    // Time range like "10am-12pm"
                    var startHour = int.Parse(match.Groups[1].Value);
                    var endHour = int.Parse(match.Groups[2].Value);
                    // The "between" and "from ... to" patterns have no meridiem group; their hours
                    // before the 8 AM opening are afternoon hours: "from 2 to 4" means 14:00 to 16:00.
                    var meridiem = match.Groups.Count > 3 ? match.Groups[3].Value : "";
                    var startMeridiem = match.Groups["sm"].Success ? match.Groups["sm"].Value : meridiem;
                    if (meridiem == "" && startHour < 8) startHour += 12;
                    if (meridiem == "" && endHour < 8) endHour += 12;

                    // Apply meridiem to range
                    if (meridiem == "pm" && endHour != 12) endHour += 12;
                    else if (meridiem == "am" && endHour == 12) endHour = 0;
                    if (startMeridiem == "pm" && startHour != 12 && (match.Groups["sm"].Success || startHour + 12 <= endHour)) startHour += 12;
                    else if (startMeridiem == "am" && startHour == 12) startHour = 0;

                    // An hour above 23 from a matched digit pair makes the TimeSpan longer than a
                    // day rather than failing, and such a window matches no business-hours slot.
                    preferences.RequestedStartTime = new TimeSpan(startHour, 0, 0);
                    preferences.RequestedEndTime = new TimeSpan(endHour, 0, 0);
                    preferences.HasSpecificTimeWindow = true;
                }
                // Only the first pattern in list order that matches is used, so a range wins over
                // a single time written later in the same request.
                break;
            }
        }
    }

    /// <summary>
    /// Parse technician preferences from customer request (e.g., "with Jean please", "book Maria", "always with John")
    /// </summary>
    private void ParseTechnicianRequest(string request, CustomerPreferences preferences)
    {
        // Original request (not lowercased) to preserve names
        var technicianPatterns = new[]
        {
            @"with\s+([A-Za-z]+(?:\s+[A-Za-z]+)?)",                    // with Jean, with John Smith
            @"book\s+([A-Za-z]+(?:\s+[A-Za-z]+)?)",                   // book Maria, book Anna Garcia
            @"see\s+([A-Za-z]+(?:\s+[A-Za-z]+)?)",                    // see Mike, see Sarah
            @"([A-Za-z]+(?:\s+[A-Za-z]+)?)\s+please",                 // Jean please, Maria Rodriguez please
            @"request\s+([A-Za-z]+(?:\s+[A-Za-z]+)?)",                // request Jean, request John
            @"prefer\s+([A-Za-z]+(?:\s+[A-Za-z]+)?)",                 // prefer Maria, prefer Anna
            @"by\s+([A-Za-z]+(?:\s+[A-Za-z]+)?)",                     // by Jean, by John Smith
            @"([A-Za-z]+(?:\s+[A-Za-z]+)?)\s+only"                    // Jean only, Maria only
        };

        foreach (var pattern in technicianPatterns)
        {
            // Matched against the original casing so the captured name keeps its capitals;
            // IgnoreCase still lets "With" or "BOOK" match.
            var matches = System.Text.RegularExpressions.Regex.Matches(request, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            if (matches.Count > 0)
            {
                // A capture can hold a following word too, since the pattern allows a second name:
                // "with Jean tomorrow" captures "Jean tomorrow", which is not in the exclude list.
                var techName = matches[0].Groups[1].Value.Trim();

                // Filter out common words that might be picked up incorrectly
                var excludeWords = new[] { "me", "you", "him", "her", "them", "appointment", "service", "time", "today", "tomorrow", "morning", "afternoon", "evening" };
                // The exclude list is compared against the whole capture, so it rejects only a
                // single excluded word; a rejected match moves on to the next pattern rather than
                // stopping.
                if (!excludeWords.Contains(techName.ToLower()) && techName.Length > 1)
                {
                    preferences.RequestedTechnicianName = techName;
                    preferences.HasSpecificTechnicianRequest = true;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Apply time preferences including specific time windows to availability score
    /// </summary>
    private void ApplyTimePreferences(ref int availabilityScore, TimeSpan time, CustomerPreferences preferences)
    {
        // Specific time window takes highest priority
        if (preferences.HasSpecificTimeWindow)
        {
            // The window check is inclusive at both ends and compares slot start only, so
            // "10am-12pm" also rewards a slot starting at 12:00; with an hour added for a single
            // time, "at 10am" rewards 10:00, 10:30 and 11:00.
            if (time >= preferences.RequestedStartTime && time <= preferences.RequestedEndTime)
            {
                availabilityScore += 100; // Big bonus for requested time window
            }
            else
            {
                availabilityScore -= 50; // Penalty for outside requested window
            }
        }
        // Earliest possible - prioritize morning hours and most available slots
        else if (preferences.WantsEarliestPossible)
        {
            if (time.Hours >= 8 && time.Hours < 10) // Early morning
                availabilityScore += 50;
            else if (time.Hours >= 10 && time.Hours < 12) // Mid morning
                availabilityScore += 30;
            else if (time.Hours >= 14 && time.Hours < 17) // Late afternoon penalty
                availabilityScore -= 20;
            else if (time.Hours >= 17) // Evening penalty for "earliest" request
                availabilityScore -= 40;
        }
        // General time preferences
        else if (preferences.PrefersMorning)
        {
            if (time.Hours >= 8 && time.Hours <= 11)
                availabilityScore += 20;
        }
        else if (preferences.PrefersAfternoon)
        {
            if (time.Hours >= 12 && time.Hours <= 16)
                availabilityScore += 20;
        }
        else if (preferences.PrefersLatestPossible)
        {
            if (time.Hours >= 17 && time.Hours <= 19)
                availabilityScore += 20;
        }
        else
        {
            // General time preferences
            if (time.Hours >= 9 && time.Hours <= 11) // Optimal time
                availabilityScore += 10;

            if (time.Hours >= 14 && time.Hours <= 16) // Good time
                availabilityScore += 15;

            if (time.Hours >= 17 && time.Hours <= 19) // Evening
                availabilityScore += 5;
        }
    }

    #endregion
}
