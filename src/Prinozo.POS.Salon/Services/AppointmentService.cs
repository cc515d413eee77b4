/*
 * Gives the salon POS its appointment and staff data over HTTP, using paths prefixed with the
 * current store name held in Preferences. A day's appointments are fetched, converted from UTC to
 * client time, given a usable duration and cached under a store-and-date key for five minutes.
 * Date ranges are built by walking day by day through that same per-day path. Staff come from the
 * user endpoint, are mapped to StaffDto and are cached per store for four hours. Writes go
 * straight to the API and leave the cache alone, so callers refresh views through the invalidation
 * methods. List reads turn failures into empty lists, status updates into false, and get-by-id,
 * add, update and delete log and rethrow.
 */
using Prinozo.DataModels.Dto;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using Prinozo.POS.Salon.Models;

namespace Prinozo.POS.Salon.Services
{
    public class AppointmentService : IAppointmentService
    {
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Only case-insensitive name matching is set; in System.Text.Json that option affects
        /// reading, so outgoing bodies keep the DTOs' declared property names.
        /// </summary>
        private readonly JsonSerializerOptions _jsonOptions;
        private readonly ITimeZoneService _timeZoneService;
        private readonly ICacheService _cacheService;

        /// <summary>
        /// The constructor only stores its services and reads no preferences, so the store name is
        /// read again from Preferences on every request rather than fixed here.
        /// </summary>
        public AppointmentService(HttpClient httpClient, ITimeZoneService timeZoneService, ICacheService cacheService)
        {
            _httpClient = httpClient;
            _timeZoneService = timeZoneService;
            _cacheService = cacheService;
            _jsonOptions = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            };
        }

        /// <summary>
        /// Uses the stored store name as a path prefix; with no stored value the result is just
        /// "/api/Appointment", taken relative to the injected client's base address.
        /// </summary>
        private string GetBaseUrl()
        {
            var baseUrl = Preferences.Get("CurrentStoreName", string.Empty);
            return $"{baseUrl}/api/Appointment";
        }

        /// <summary>
        /// Conversion and duration repair run inside the factory handed to the cache, so a list
        /// served for this key is already in client time and is not converted a second time.
        /// </summary>
        public async Task<List<AppointmentDto>> GetAppointmentsByDateAsync(DateTime date)
        {
            // Get appointments for a specific date with caching
            var store = Preferences.Get("CurrentStoreName", string.Empty);
            // The key uses only the calendar day, so calls for different times on the same day
            // share one entry, while a different stored store name gives a separate entry.
            var cacheKey = $"appointments_converted_{store}_{date:yyyy-MM-dd}";
            
            var convertedAppointments = await _cacheService.GetOrCreateAsync(
                cacheKey,
                async () =>
                {
                    // Get appointments from API and convert timezones
                    var appointments = await GetAppointmentsByDateFromApiAsync(date);
                    
                    // Convert UTC from backend to client timezone
                    foreach (var appointment in appointments)
                    {
                        Console.WriteLine($"[Service Convert] Converting appointment {appointment.Id}: UTC {appointment.StartTime:HH:mm} -> Local");
                        // Conversion happens before the duration checks below, so the recomputed
                        // duration and the 09:00 fallback are both worked out in client time.
                        appointment.StartTime = _timeZoneService.ConvertToClientTime(appointment.StartTime);
                        appointment.EndTime = _timeZoneService.ConvertToClientTime(appointment.EndTime);
                        Console.WriteLine($"[Service Convert] Converted to: {appointment.StartTime:HH:mm}");
                        
                        // Fix appointments with incorrect duration (legacy data fix)
                        if (appointment.StartTime.HasValue && appointment.EndTime.HasValue)
                        {
                            // Duration is recomputed from the converted times rather than taken
                            // from the payload; 10:00 to 10:15 gives 15 minutes and is raised just
                            // below.
                            appointment.Duration = appointment.EndTime.Value - appointment.StartTime.Value;
                            
                            // Ensure minimum 30-minute duration for calendar display
                            if (appointment.Duration.TotalMinutes < 30)
                            {
                                // For 10:00 to 10:15 this sets Duration to 30 minutes and moves
                                // EndTime to 10:30; the start never moves.
                                appointment.Duration = TimeSpan.FromMinutes(30);
                                appointment.EndTime = appointment.StartTime.Value.Add(appointment.Duration);
                            }
                        }
                        else
                        {
                            // Fix appointments with missing times
                            appointment.Duration = TimeSpan.FromHours(1); // Default 1 hour duration
                            
                            // With both times missing the appointment becomes 09:00 to 10:00 on
                            // the requested day; with only the start missing it gets 09:00 but
                            // keeps its own end, while Duration still reads one hour.
                            if (!appointment.StartTime.HasValue)
                            {
                                appointment.StartTime = date.Date.AddHours(9); // Default to 9 AM
                            }
                            
                            if (!appointment.EndTime.HasValue)
                            {
                                // Only the end missing: a 14:00 start gets a 15:00 end.
                                appointment.EndTime = appointment.StartTime.Value.Add(appointment.Duration);
                            }
                        }
                    }
                    
                    return appointments;
                },
                TimeSpan.FromMinutes(5)); // 5 minutes cache
                
            // A null from the cache becomes an empty list so callers can always iterate the
            // result.
            return convertedAppointments ?? new List<AppointmentDto>();
        }
        
        /// <summary>
        /// Every failure path, whether a bad status or an exception, ends in an empty list, which
        /// the caller returns through the cache factory like a real result, so a failed fetch and a
        /// day with no bookings look the same to callers.
        /// </summary>
        private async Task<List<AppointmentDto>> GetAppointmentsByDateFromApiAsync(DateTime date)
        {
            try
            {
                Console.WriteLine($"[Cache Miss] Fetching appointments from API for {date:yyyy-MM-dd}");
                
                // Only the date goes into the query string; the time of day in the argument is
                // dropped.
                var requestUrl = $"{GetBaseUrl()}/GetByDate?date={date:yyyy-MM-dd}";
                
                var request = new HttpRequestMessage(HttpMethod.Get, requestUrl);
                
                // Include client timezone information for API conversion
                var clientTimeZoneId = _timeZoneService.GetClientTimeZoneId();
                // The header is sent only when the time-zone service reports an id; otherwise the
                // request carries no zone hint.
                if (!string.IsNullOrEmpty(clientTimeZoneId))
                {
                    request.Headers.Add("X-Timezone", clientTimeZoneId);
                }
                
                var response = await _httpClient.SendAsync(request);
                
                if (!response.IsSuccessStatusCode)
                {
                    // Log the status but don't throw - let the UI handle empty results gracefully
                    if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        Console.WriteLine($"Authentication failed when getting appointments for {date:yyyy-MM-dd}. Status: {response.StatusCode}");
                    }
                    else
                    {
                        Console.WriteLine($"API request failed when getting appointments for {date:yyyy-MM-dd}. Status: {response.StatusCode}, Reason: {response.ReasonPhrase}");
                    }
                    
                    // Read response content for debugging
                    var errorContent = await response.Content.ReadAsStringAsync();
                    if (!string.IsNullOrEmpty(errorContent))
                    {
                        Console.WriteLine($"Error response content: {errorContent}");
                    }
                    
                    return new List<AppointmentDto>(); // Return empty list instead of throwing
                }

                // A JSON null body becomes an empty list rather than null.
                var result = await response.Content.ReadFromJsonAsync<List<AppointmentDto>>(_jsonOptions) ?? new List<AppointmentDto>();
                return result;
            }
            catch (HttpRequestException httpEx)
            {
                Console.WriteLine($"HTTP request error getting appointments for {date:yyyy-MM-dd}: {httpEx.Message}");
                return new List<AppointmentDto>(); // Return empty list for network errors
            }
            catch (TaskCanceledException tcEx) when (tcEx.InnerException is TimeoutException)
            {
                // This handler takes only cancellations whose inner exception is a timeout; other
                // cancellations fall through to the general handler, which also returns an empty
                // list.
                Console.WriteLine($"Request timeout getting appointments for {date:yyyy-MM-dd}: {tcEx.Message}");
                return new List<AppointmentDto>(); // Return empty list for timeout errors
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Unexpected error getting appointments for {date:yyyy-MM-dd}: {ex.Message}");
                // Return empty list for unexpected errors to prevent UI crashes
                return new List<AppointmentDto>();
            }
        }

        /// <summary>
        /// Collects appointments from startDate to endDate inclusive, one cached per-day call at a
        /// time and in date order; if startDate is after endDate the loop never runs and the list
        /// is empty.
        /// </summary>
        public async Task<List<AppointmentDto>> GetAppointmentsByDateRangeAsync(DateTime startDate, DateTime endDate)
        {
            // Get appointments using cached daily groups
            try
            {
                Console.WriteLine($"[Smart Cache] Getting appointments for range {startDate:yyyy-MM-dd} to {endDate:yyyy-MM-dd}");
                
                var allAppointments = new List<AppointmentDto>();
                
                // Get appointments for each day individually using cached daily method
                var currentDate = startDate;
                // The comparison uses full DateTime values, so time of day matters: midnight to
                // midnight three days later gives four days, but a 15:00 start with a midnight end
                // skips the last day, because 15:00 on that day is past the end.
                while (currentDate <= endDate)
                {
                    var dayAppointments = await GetAppointmentsByDateAsync(currentDate);
                    allAppointments.AddRange(dayAppointments);
                    currentDate = currentDate.AddDays(1);
                }
                
                return allAppointments;
            }
            catch (Exception ex)
            {
                // The per-day method already absorbs HTTP failures, so this handler only sees
                // errors raised elsewhere, such as in the cache or the time-zone conversion.
                Console.WriteLine($"Error getting appointments by range: {ex.Message}");
                return new List<AppointmentDto>();
            }
        }

        /// <summary>
        /// Unlike the list reads, single-item and write calls log and rethrow, so a non-success
        /// status surfaces as the exception from EnsureSuccessStatusCode; a JSON null body comes
        /// back as null despite the non-nullable return type.
        /// </summary>
        public async Task<AppointmentDto> GetAppointmentByIdAsync(int id)
        {
            try
            {
                var response = await _httpClient.GetAsync($"{GetBaseUrl()}/GetById?id={id}");
                response.EnsureSuccessStatusCode();

                var appointment = await response.Content.ReadFromJsonAsync<AppointmentDto>(_jsonOptions);
                return appointment!;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error getting appointment: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Builds an HttpRequestMessage so the new appointment can carry the same X-Timezone header
        /// as the day fetch; the result is the appointment the server sends back.
        /// </summary>
        public async Task<AppointmentDto> AddAppointmentAsync(AppointmentDto appointmentDto)
        {
            try
            {
                var content = new StringContent(
                    JsonSerializer.Serialize(appointmentDto, _jsonOptions),
                    Encoding.UTF8,
                    "application/json");

                var request = new HttpRequestMessage(HttpMethod.Post, GetBaseUrl() + "/Add") { Content = content };
                
                // Include client timezone information
                var clientTimeZoneId = _timeZoneService.GetClientTimeZoneId();
                if (!string.IsNullOrEmpty(clientTimeZoneId))
                {
                    request.Headers.Add("X-Timezone", clientTimeZoneId);
                }

                var response = await _httpClient.SendAsync(request);

                response.EnsureSuccessStatusCode();

                var responseAppointment = await response.Content.ReadFromJsonAsync<AppointmentDto>(_jsonOptions);
                return responseAppointment!;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error adding appointment: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Sends the whole DTO by PUT with the id in the query string; unlike the add call it
        /// carries no X-Timezone header.
        /// </summary>
        public async Task<AppointmentDto> UpdateAppointmentAsync(int id, AppointmentDto appointmentDto)
        {
            try
            {
                var content = new StringContent(
                    JsonSerializer.Serialize(appointmentDto, _jsonOptions),
                    Encoding.UTF8,
                    "application/json");

                var response = await _httpClient.PutAsync($"{GetBaseUrl()}/Update?id={id}", content);

                response.EnsureSuccessStatusCode();

                var updatedAppointment = await response.Content.ReadFromJsonAsync<AppointmentDto>(_jsonOptions);
                return updatedAppointment!;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error updating appointment: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Completes quietly on a success status; any other status throws after logging.
        /// </summary>
        public async Task DeleteAppointmentAsync(int id)
        {
            try
            {
                var response = await _httpClient.DeleteAsync($"{GetBaseUrl()}/Delete?id={id}");
                response.EnsureSuccessStatusCode();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error deleting appointment: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Staff are cached per store for four hours; the store name is read here on each call, so
        /// switching stores uses a different key.
        /// </summary>
        public async Task<List<StaffDto>> GetStaffMembersAsync()
        {
            // Get staff data with long-term caching (staff rarely changes)
            var store = Preferences.Get("CurrentStoreName", string.Empty);
            var cacheKey = $"staff_{store}";
            
            var staffList = await _cacheService.GetOrCreateAsync(
                cacheKey,
                async () => await GetStaffMembersFromApiAsync(),
                TimeSpan.FromHours(4)); // 4 hours cache
                
            // An empty result is not kept, so the next call asks the service again
            if (staffList == null || staffList.Count == 0)
            {
                // The factory also returns an empty list on any API failure, so this removal makes
                // a failed staff fetch be attempted again on the next call.
                await _cacheService.RemoveAsync(cacheKey);
            }
                
            return staffList ?? new List<StaffDto>();
        }
        
        /// <summary>
        /// Reads all users from the store's User endpoint rather than the appointment route and
        /// maps every one to a StaffDto; inactive users are kept and only flagged through IsActive.
        /// </summary>
        private async Task<List<StaffDto>> GetStaffMembersFromApiAsync()
        {
            try
            {
                Console.WriteLine("[Staff Cache Miss] Fetching staff from API");
                
                var storeName = Preferences.Get("CurrentStoreName", string.Empty);
                try
                {
                    var response = await _httpClient.GetAsync($"{storeName}/api/User/GetAll");

                    if (!response.IsSuccessStatusCode)
                    {
                        Console.WriteLine($"Error getting staff from API: {response.ReasonPhrase}");
                        return new List<StaffDto>();
                    }

                    var users = await response.Content.ReadFromJsonAsync<List<UserDto>>(_jsonOptions);
                    var originalCount = users?.Count ?? 0;
                    var activeCount = users?.Where(u => u.Active).ToList()?.Count ?? 0;
                    Console.WriteLine($"[AI Debug Client] Received {originalCount} users from API, {activeCount} active");
                    
                    // If the body is JSON null, users is null here and this dereference throws;
                    // the inner catch then returns an empty list.
                    foreach (var user in users!.Where(u => u.Active))
                    {
                        Console.WriteLine($"[AI Debug Client] Converting to Staff: {user.FullName} (ID: {user.Id}, Active: {user.Active})");
                    }
                    
                    var staffList = new List<StaffDto>();
                    foreach (var user in users)
                    {
                        // A user with no role becomes a "Technician", and each staff entry starts
                        // with an empty slot list.
                        staffList.Add(new StaffDto // Convert UserDto to StaffDto
                        {
                            Id = user.Id,
                            FullName = user.FullName,
                            Email = user.Email,
                            PhoneNumber = user.Phone,
                            IsActive = user.Active,
                            UserRole = user.UserRole ?? "Technician",
                            AppointmentSlots = new List<AppointmentSlot>()
                        });
                    }
                    
                    Console.WriteLine($"[AI Debug Client] Created {staffList.Count} StaffDto objects, {staffList.Count(s => s.IsActive)} active");
                    return staffList;
                }
                catch (Exception apiEx)
                {
                    Console.WriteLine($"Error getting staff from API: {apiEx.Message}");
                    return new List<StaffDto>();
                }
            }
            catch (Exception ex)
            {
                // This outer handler only sees failures outside the inner block, such as reading
                // Preferences; both paths return an empty list.
                Console.WriteLine($"Error getting staff members: {ex.Message}");
                return new List<StaffDto>(); // Return empty list instead of throwing
            }
        }

        /// <summary>
        /// Never throws: a success status gives true, and any other status or exception gives false
        /// after logging. The status text is URL-escaped into the query string and sent with an
        /// empty PUT body; cached day lists are not cleared here.
        /// </summary>
        public async Task<bool> UpdateAppointmentStatusAsync(int appointmentId, string status)
        {
            try
            {
                var requestUrl = $"{GetBaseUrl()}/UpdateStatus?id={appointmentId}&status={Uri.EscapeDataString(status)}";
                
                var response = await _httpClient.PutAsync(requestUrl, null);
                
                if (response.IsSuccessStatusCode)
                {
                    Console.WriteLine($"Successfully updated appointment {appointmentId} status to {status}");
                    return true;
                }
                else
                {
                    var errorContent = await response.Content.ReadAsStringAsync();
                    Console.WriteLine($"Failed to update appointment {appointmentId} status to {status}. Status: {response.StatusCode}, Error: {errorContent}");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error updating appointment {appointmentId} status to {status}: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Removes the converted day lists for the given date and the day on each side, all under
        /// the current store; keys use only yyyy-MM-dd, so a call for noon on one day clears that
        /// day, the day before and the day after.
        /// </summary>
        public async Task InvalidateAppointmentCacheAsync(DateTime date)
        {
            // Invalidate service-level cache for the date and its neighbours
            try
            {
                var store = Preferences.Get("CurrentStoreName", string.Empty);
                
                // Invalidate service-level cache
                var serviceCacheKey = $"appointments_converted_{store}_{date:yyyy-MM-dd}";
                Console.WriteLine($"[Cache Invalidation] Clearing converted cache for {date:yyyy-MM-dd}");
                await _cacheService.RemoveAsync(serviceCacheKey);
                
                // Also invalidate surrounding dates cache since appointments might affect time slot conflicts
                var previousDay = date.AddDays(-1);
                var nextDay = date.AddDays(1);
                
                await _cacheService.RemoveAsync($"appointments_converted_{store}_{previousDay:yyyy-MM-dd}");
                await _cacheService.RemoveAsync($"appointments_converted_{store}_{nextDay:yyyy-MM-dd}");
                
                // Note: We don't clear staff cache because staff data doesn't change with appointments
                
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error invalidating appointment cache for {date:yyyy-MM-dd}: {ex.Message}");
                // Don't throw - cache invalidation failure shouldn't break the save/update operation
            }
        }
        
        // Invalidate cache for the appointment's date
        public async Task InvalidateAppointmentCacheAsync(AppointmentDto appointment)
        {
            // A null appointment or one without a start time clears nothing; otherwise the
            // calendar date of StartTime, as the caller holds it, picks the three days to clear.
            if (appointment?.StartTime != null)
            {
                await InvalidateAppointmentCacheAsync(appointment.StartTime.Value.Date);
            }
        }
        
        /// <summary>
        /// Drops the current store's staff entry so the next GetStaffMembersAsync call goes back to
        /// the staff fetch; a failure is only logged.
        /// </summary>
        public async Task InvalidateStaffCacheAsync()
        {
            try
            {
                var store = Preferences.Get("CurrentStoreName", string.Empty);
                var cacheKey = $"staff_{store}";
                Console.WriteLine($"[Staff Cache Invalidation] Clearing staff cache for store {store}");
                await _cacheService.RemoveAsync(cacheKey);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error invalidating staff cache: {ex.Message}");
            }
        }
    }
}
