using Prinozo.DataModels.Dto;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using System.Globalization;
using System.Net.Http.Json;
using System.Text;

namespace Prinozo.POS.CheckIn.Services;

public class CustomerService : ICustomerService
{
    private readonly HttpClient _httpClient;
    private readonly ICacheService _cacheService;
    private readonly ITimeService _timeService;
    private readonly ILogger<CustomerService> _logger;
    private readonly IPreferences _preferences;

    /// <summary>
    /// Initializes a new instance of the <see cref="CustomerService"/> class.
    /// </summary>
    /// <param name="httpClient">The HTTP client.</param>
    /// <param name="cacheService">The cache service.</param>
    /// <param name="timeService">The time service.</param>
    /// <param name="logger">The logger.</param>
    /// <param name="preferences">The preferences service.</param>
    public CustomerService(
        HttpClient httpClient,
        ICacheService cacheService,
        ITimeService timeService,
        ILogger<CustomerService> logger,
        IPreferences preferences)
    {
        _httpClient = httpClient;
        _cacheService = cacheService;
        _timeService = timeService;
        _logger = logger;
        _preferences = preferences;
    }

    /// <summary>
    /// Gets the base URL for the API with the specified endpoint.
    /// The current store name is retrieved from preferences.
    /// </summary>
    /// <param name="endpoint">The API endpoint (e.g., "Customer", "CustomerSignIn", "Appointment").</param>
    /// <returns>The store URL with '/api/' and the endpoint appended.</returns>
    private string GetBaseUrl(string endpoint)
    {
        // This reads the static Preferences rather than the injected _preferences that other
        // methods use; both read the "CurrentStoreName" key. If no store is set, the URL starts
        // with "/api/".
        return Preferences.Get("CurrentStoreName", string.Empty) + "/api/" + endpoint;
    }

    /// <summary>
    /// Checks if a customer exists by phone number.
    /// </summary>
    /// <param name="phone">The phone number to check.</param>
    /// <returns>A tuple with a boolean indicating if the customer exists and the customer if found.</returns>
    public async Task<(bool Exists, CustomerDto? Customer)> CheckCustomerExistsByPhoneAsync(string phone)
    {
        try
        {
            var response = await _httpClient.GetAsync($"{GetBaseUrl("Customer")}/GetByPhone?phone={Uri.EscapeDataString(phone)}");

            if (response.IsSuccessStatusCode)
            {
                var customer = await response.Content.ReadFromJsonAsync<CustomerDto>();
                if (customer != null)
                {
                    return (true, customer);
                }

                return (false, null);
            }

            // If not found, that's expected
            return (false, null);
        }
        catch (Exception)
        {
            return (false, null);
        }
    }

    /// <summary>
    /// Checks if a customer has an appointment for today using phone number and date.
    /// </summary>
    /// <param name="phone">The customer's phone number.</param>
    /// <param name="date">The date to check for appointments.</param>
    /// <returns>A tuple containing whether the customer has an appointment and list of appointments.</returns>
    public async Task<(bool HasAppointment, List<AppointmentDto> Appointments)> CheckAppointmentByPhoneAndDateAsync(string phone, DateTime date)
    {
        try
        {
            // The date is sent as yyyy-MM-dd, so any time-of-day part is ignored. The same applies
            // in the sign-in queries below.
            var dateStr = date.ToString("yyyy-MM-dd");

            var response = await _httpClient.GetAsync($"{GetBaseUrl("Appointment")}/CheckAppointmentByPhoneAndDate?phoneNumber={Uri.EscapeDataString(phone)}&date={dateStr}");

            if (response.IsSuccessStatusCode)
            {
                // The body must carry hasAppointment as a boolean. If it is missing or not a bool,
                // the cast throws and the catch returns no appointments.
                dynamic result = JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync());
                if ((bool)result.hasAppointment)
                {
                    // Deserialize the response to get appointments
                    List<AppointmentDto> appointments = JsonConvert.DeserializeObject<List<AppointmentDto>>(result.appointments.ToString());
                    return (true, appointments);
                }
                return (false, new List<AppointmentDto>());
            }

            return (false, new List<AppointmentDto>());
        }
        catch (Exception)
        {
            return (false, new List<AppointmentDto>());
        }
    }

    /// <summary>
    /// Signs in a customer to the store.
    /// </summary>
    /// <param name="signInDto">The sign-in information.</param>
    /// <returns>A tuple containing a boolean for success, the sign-in DTO, and a boolean indicating if the customer had an appointment.</returns>
    public async Task<(bool Success, CustomerSignInDto? Result, bool HasAppointment)> SignInCustomerAsync(CustomerSignInDto signInDto)
    {
        try
        {
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(signInDto);
            var content = new StringContent(json, Encoding.UTF8, "application/json");

            _logger.LogInformation("Posting check-in to: {Url}", $"{GetBaseUrl("CustomerSignIn")}/SignIn");

            // The request body is sent with System.Net.Http.Json, so the Newtonsoft JSON built
            // above is not what goes over the wire.
            var response = await _httpClient.PostAsJsonAsync($"{GetBaseUrl("CustomerSignIn")}/SignIn", signInDto);

            _logger.LogInformation("Check-in API response: {StatusCode}", response.StatusCode);

            bool hasAppointment = false;

            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadFromJsonAsync<CustomerSignInDto>();

                // A success response with an empty or null body still returns Success=true, with a
                // null Result and HasAppointment false.
                if (result != null)
                {
                    // Check if the customer had an appointment
                    hasAppointment = result.IsAppointment;
                }

                _logger.LogInformation("Check-in successful, SignInId: {Id}", result?.Id);
                return (true, result, hasAppointment);
            }

            // Get more details about the error
            var errorContent = await response.Content.ReadAsStringAsync();
            _logger.LogWarning("Check-in failed: {StatusCode}, Response: {Response}", response.StatusCode, errorContent);

            // On an HTTP failure, the raw error body is passed back in Status so the caller can
            // show it. Result is non-null here, while an exception yields a null Result.
            return (false, new CustomerSignInDto() { Status = errorContent }, false);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Exception during check-in");
            return (false, null, false);
        }
    }

    /// <summary>
    /// Gets a list of customer sign-ins for today.
    /// </summary>
    /// <param name="date">The date to get sign-ins for.</param>
    /// <returns>A list of sign-in records.</returns>
    public async Task<List<CustomerSignInDto>> GetSignInsByDateAsync(DateTime date)
    {
        try
        {
            var dateStr = date.ToString("yyyy-MM-dd");
            var response = await _httpClient.GetAsync($"{GetBaseUrl("CustomerSignIn")}/GetByDate?date={dateStr}");

            if (response.IsSuccessStatusCode)
            {
                var signIns = await response.Content.ReadFromJsonAsync<List<CustomerSignInDto>>();
                // This can return null if the success body is JSON null. The status overload below
                // guards against that, but this one does not.
                return signIns;
            }

            return new List<CustomerSignInDto>();
        }
        catch (Exception)
        {
            return new List<CustomerSignInDto>();
        }
    }

    /// <summary>
    /// Gets a list of customer sign-ins for today.
    /// </summary>
    /// <param name="status">The sign-in status code.</param>
    /// <param name="date">The date to get sign-ins for.</param>
    /// <returns>A list of sign-in records.</returns>
    public async Task<List<CustomerSignInDto>> GetSignInsByStatusAndDateAsync(string status, DateTime date)
    {
        try
        {
            var dateStr = date.ToString("yyyy-MM-dd");

            var apiUrl = $"{GetBaseUrl("CustomerSignIn")}/GetAllByStatus?status={Uri.EscapeDataString(status)}&date={dateStr}";

            var response = await _httpClient.GetAsync(apiUrl);

            if (response.IsSuccessStatusCode)
            {
                var responseContent = await response.Content.ReadAsStringAsync();
                // The body was already read as a string above. This second read relies on the
                // content being buffered.
                var signIns = await response.Content.ReadFromJsonAsync<List<CustomerSignInDto>>();

                return signIns ?? new List<CustomerSignInDto>();
            }
            else
            {
                var errorContent = await response.Content.ReadAsStringAsync();
                return new List<CustomerSignInDto>();
            }
        }
        catch (Exception)
        {
            return new List<CustomerSignInDto>();
        }
    }

    /// <summary>
    /// Update sign-in status for a customer.
    /// </summary>
    /// <param name="signInId">The sign-in record ID.</param>
    /// <param name="status">The new status value.</param>
    /// <returns>The updated sign-in record, or null if the update failed.</returns>
    public async Task<CustomerSignInDto?> UpdateSignInStatusAsync(int signInId, string status)
    {
        string url = string.Empty;
        try
        {
            url = GetBaseUrl("CustomerSignIn/UpdateStatus");
            var endpoint = $"{url}?id={signInId}&status={Uri.EscapeDataString(status)}";

            var response = await _httpClient.PutAsync(endpoint, null);

            // A non-success status throws here and ends up in the catch as null, the same as a
            // network failure.
            response.EnsureSuccessStatusCode();

            var responseContent = await response.Content.ReadAsStringAsync();

            // Returns null if the response body is empty.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<CustomerSignInDto>(responseContent);
        }
        catch (HttpRequestException)
        {
            return null;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Gets customer report data for a specific date range
    /// </summary>
    /// <param name="startDate">Start date for the report</param>
    /// <param name="endDate">End date for the report</param>
    /// <param name="page">The page number (1-based)</param>
    /// <param name="pageSize">The number of records per page</param>
    /// <returns>Paged customer report DTOs including VisitCount, LastVisitTopUp, and TotalSpent</returns>
    public async Task<PagedResult<CustomerReportDto>> GetCustomerReportByDateRangeAsync(DateTime startDate, DateTime endDate, int page = 1, int pageSize = 20)
    {
        try
        {
            string storeName = _preferences.Get<string>("CurrentStoreName", string.Empty);
            // The dates are formatted inline as yyyy-MM-dd. The page and pageSize values are
            // passed as given, with no check on their range.
            var url = $"{storeName}/api/customer/GetCustomerReportByDateRange?startDate={startDate:yyyy-MM-dd}&endDate={endDate:yyyy-MM-dd}&page={page}&pageSize={pageSize}";

            var response = await _httpClient.GetAsync(url);

            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadFromJsonAsync<PagedResult<CustomerReportDto>>();
                // Failure, a null body and exceptions all give an empty PagedResult, so callers
                // cannot tell an error from having no data.
                return result ?? new PagedResult<CustomerReportDto>();
            }

            return new PagedResult<CustomerReportDto>();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error retrieving paged customer report for date range {StartDate} to {EndDate} (page {Page})", startDate, endDate, page);
            return new PagedResult<CustomerReportDto>();
        }
    }

    /// <summary>
    /// Gets all customer report data with pagination and sorting
    /// </summary>
    /// <param name="page">The page number (1-based)</param>
    /// <param name="pageSize">The number of records per page</param>
    /// <param name="sortBy">The property to sort by</param>
    /// <param name="sortAscending">Whether to sort in ascending order</param>
    /// <returns>Paged customer report DTOs including VisitCount, LastVisitTopUp, and TotalSpent</returns>
    public async Task<PagedResult<CustomerReportDto>> GetAllCustomerReportAsync(int page = 1, int pageSize = 20, string sortBy = "FullName", bool sortAscending = true, string searchText = "")
    {
        try
        {
            string storeName = _preferences.Get<string>("CurrentStoreName", string.Empty);
            // sortBy is not escaped, so it must be URL-safe. The bool is formatted as "True" or
            // "False". A null searchText is sent as an empty string.
            var url = $"{storeName}/api/customer/GetAllCustomerReport?page={page}&pageSize={pageSize}&sortBy={sortBy}&sortAscending={sortAscending}&searchText={Uri.EscapeDataString(searchText ?? "")}";

            var response = await _httpClient.GetAsync(url);

            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadFromJsonAsync<PagedResult<CustomerReportDto>>();
                return result ?? new PagedResult<CustomerReportDto>();
            }

            return new PagedResult<CustomerReportDto>();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error retrieving all customer report (page {Page})", page);
            return new PagedResult<CustomerReportDto>();
        }
    }

    /// <summary>
    /// Gets non-visit customer report data for a specific number of days
    /// </summary>
    /// <param name="periodInDays">Number of days to look back from today</param>
    /// <param name="page">The page number (1-based)</param>
    /// <param name="pageSize">The number of records per page</param>
    /// <param name="sortBy">The property to sort by</param>
    /// <param name="sortAscending">Whether to sort in ascending order</param>
    /// <returns>Paged customer report DTOs including VisitCount, LastVisitTopUp, and TotalSpent for customers who haven't visited</returns>
    public async Task<PagedResult<CustomerReportDto>> GetNonVisitCustomerReportAsync(int periodInDays = 30, int page = 1, int pageSize = 20, string sortBy = "DaysSinceLastVisit", bool sortAscending = false)
    {
        try
        {
            _logger.LogInformation($"GetNonVisitCustomerReportAsync: Calling API with periodInDays={periodInDays}");

            string storeName = _preferences.Get<string>("CurrentStoreName", string.Empty);
            // sortBy goes into the query unescaped here as well.
            var url = $"{storeName}/api/customer/GetNonVisitCustomerReport?periodInDays={periodInDays}&page={page}&pageSize={pageSize}&sortBy={sortBy}&sortAscending={sortAscending}";
            _logger.LogInformation("API URL: " + url);

            var response = await _httpClient.GetAsync(url);

            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadFromJsonAsync<PagedResult<CustomerReportDto>>();
                return result ?? new PagedResult<CustomerReportDto>();
            }

            return new PagedResult<CustomerReportDto>();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error retrieving paged non-visit customer report for period {PeriodInDays} days (page {Page}, sortBy: {SortBy}, sortAscending: {SortAscending})", periodInDays, page, sortBy, sortAscending);
            return new PagedResult<CustomerReportDto>();
        }
    }

    /// <summary>
    /// Searches customers by the last digits of their phone number.
    /// </summary>
    /// <param name="phoneNumberPart">The last digits of the phone number to search for.</param>
    /// <returns>List of customers whose phone number ends with the specified digits.</returns>
    public async Task<List<CustomerDto>> SearchCustomersByPhoneAsync(string phoneNumberPart)
    {
        try
        {
            // Cache key for this search query
            var cacheKey = $"customer_phone_search_v2_{phoneNumberPart}";

            // Try to get from cache first - allows faster searching of the same customers
            var cachedResult = await _cacheService.GetAsync<List<CustomerDto>>(cacheKey);
            // An empty cached list counts as a miss and the API is called again. A search with no
            // matches is therefore never served from cache.
            if (cachedResult != null && cachedResult.Count > 0)
            {
                return cachedResult;
            }

            // Call the search API endpoint
            var apiUrl = $"{GetBaseUrl("Customer/SearchByPhone")}?phoneNumberPart={Uri.EscapeDataString(phoneNumberPart)}";

            var response = await _httpClient.GetAsync(apiUrl);

            if (response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync();
                var customers = JsonConvert.DeserializeObject<List<CustomerDto>>(content);

                // Cache the results
                await _cacheService.SetAsync(cacheKey, customers, TimeSpan.FromHours(2));

                return customers ?? new List<CustomerDto>();
            }

            // If API fails, fallback to getAll and filter locally
            var fallbackResult = await FallbackSearchCustomersAsync(phoneNumberPart);
            return fallbackResult;
        }
        catch (Exception ex)
        {
            // If API fails, fallback to getAll and filter locally
            var fallbackResult = await FallbackSearchCustomersAsync(phoneNumberPart);
            return fallbackResult;
        }
    }

    /// <summary>
    /// Fallback method for Customer Sign-in search when API is unavailable.
    /// </summary>
    private async Task<List<CustomerDto>> FallbackSearchCustomersAsync(string phoneNumberPart)
    {
        try
        {
            var apiUrl = $"{GetBaseUrl("Customer/GetAll")}";
            var response = await _httpClient.GetAsync(apiUrl);

            if (!response.IsSuccessStatusCode)
            {
                return new List<CustomerDto>();
            }

            var content = await response.Content.ReadAsStringAsync();
            var customers = JsonConvert.DeserializeObject<List<CustomerDto>>(content);

            // If the body deserializes to null, an empty list is returned.
            return customers?
                .Where(c => c.Phone != null && c.Phone.Contains(phoneNumberPart, StringComparison.OrdinalIgnoreCase))
                .Take(10)
                .ToList() ?? new List<CustomerDto>();
        }
        catch (Exception)
        {
            return new List<CustomerDto>();
        }
    }

    /// <summary>
    /// Gets customer details by customer ID.
    /// </summary>
    /// <param name="customerId">The customer ID.</param>
    /// <returns>The customer details if found, null otherwise.</returns>
    public async Task<CustomerDto?> GetCustomerByIdAsync(int customerId)
    {
        try
        {
            string storeName = _preferences.Get<string>("CurrentStoreName", string.Empty);
            // A non-success status and a null body both fall through to the not-found warning and
            // return null.
            var url = $"{storeName}/api/customer/getbyid?id={customerId}";
            var response = await _httpClient.GetAsync(url);

            if (response.IsSuccessStatusCode)
            {
                var customer = await response.Content.ReadFromJsonAsync<CustomerDto>();
                if (customer != null)
                {
                    return customer;
                }
            }

            _logger.LogWarning("Customer with ID {CustomerId} not found", customerId);
            return null;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error retrieving customer with ID {CustomerId}", customerId);
            return null;
        }
    }

    /// <summary>
    /// Updates an existing customer.
    /// </summary>
    /// <param name="customer">The customer to update.</param>
    /// <returns>True if the update was successful, false otherwise.</returns>
    public async Task<bool> UpdateCustomerAsync(CustomerDto customer)
    {
        try
        {
            string storeName = _preferences.Get<string>("CurrentStoreName", string.Empty);
            // Phone search cache entries for the customer's old and new phone are cleared after a
            // successful update.
            var previousPhone = (await GetCustomerByIdAsync(customer.Id))?.Phone;
            var url = $"{storeName}/api/customer/update?id={customer.Id}";
            var response = await _httpClient.PutAsJsonAsync(url, customer);

            if (response.IsSuccessStatusCode)
            {
                // Update cache if we have it
                var cacheKey = $"customer_details_{customer.Id}";
                // The cache is only written after the server accepts the change. It stores the
                // object that was sent, not a copy read back from the server.
                await _cacheService.SetAsync(cacheKey, customer, TimeSpan.FromMinutes(15));

                await InvalidatePhoneSearchCacheAsync(customer.Phone);
                await InvalidatePhoneSearchCacheAsync(previousPhone);

                _logger.LogInformation("Successfully updated customer with ID {CustomerId}", customer.Id);
                return true;
            }

            var errorContent = await response.Content.ReadAsStringAsync();
            _logger.LogWarning("Failed to update customer with ID {CustomerId}: {StatusCode} - {Error}",
                customer.Id, response.StatusCode, errorContent);
            return false;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error updating customer with ID {CustomerId}", customer.Id);
            return false;
        }
    }

    /// <summary>
    /// Updates a customer's reward points.
    /// </summary>
    /// <param name="customerId">The customer ID.</param>
    /// <param name="points">The new reward points value.</param>
    /// <returns>True if the update was successful, false otherwise.</returns>
    public async Task<bool> UpdateRewardPointsAsync(int customerId, decimal points)
    {
        try
        {
            // First get the current customer details
            var customer = await GetCustomerByIdAsync(customerId);
            if (customer == null)
            {
                return false;
            }

            // Update the reward points
            customer.CurrentRewardPoints = points;

            // Use the dedicated endpoint for updating reward points
            string storeName = _preferences.Get<string>("CurrentStoreName", string.Empty);
            // The points are formatted with the invariant culture so the query always uses a
            // decimal point.
            var url = $"{storeName}/api/customer/UpdateRewardPoints?id={customerId}&rewardpoints={points.ToString(CultureInfo.InvariantCulture)}";
            var response = await _httpClient.PutAsync(url, null);

            if (response.IsSuccessStatusCode)
            {
                // Update cache
                var cacheKey = $"customer_details_{customerId}";
                // The cached customer holds the fetched data with only the reward points changed
                // locally.
                await _cacheService.SetAsync(cacheKey, customer, TimeSpan.FromMinutes(15));

                _logger.LogInformation("Successfully updated reward points for customer with ID {CustomerId}", customerId);
                return true;
            }

            var errorContent = await response.Content.ReadAsStringAsync();
            _logger.LogWarning("Failed to update reward points for customer with ID {CustomerId}: {StatusCode} - {Error}",
                customerId, response.StatusCode, errorContent);
            return false;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error updating reward points for customer with ID {CustomerId}", customerId);
            return false;
        }
    }

    /// <summary>
    /// Updates a customer's notes.
    /// </summary>
    /// <param name="customerId">The ID of the customer to update.</param>
    /// <param name="notes">The new notes value.</param>
    /// <returns>True if the update was successful, false otherwise.</returns>
    public async Task<bool> UpdateCustomerNotesAsync(int customerId, string notes)
    {
        try
        {
            // First get the current customer details
            var customer = await GetCustomerByIdAsync(customerId);
            if (customer == null)
            {
                return false;
            }

            // Update the notes
            customer.Notes = notes;

            // Use the dedicated endpoint for updating notes
            string storeName = _preferences.Get<string>("CurrentStoreName", string.Empty);
            // If notes is null, an empty string is sent, but customer.Notes is still set to null
            // in the cached copy.
            var url = $"{storeName}/api/customer/UpdateNotes?id={customerId}&notes={Uri.EscapeDataString(notes ?? string.Empty)}";
            var response = await _httpClient.PutAsync(url, null);

            if (response.IsSuccessStatusCode)
            {
                // Update cache
                var cacheKey = $"customer_details_{customerId}";
                await _cacheService.SetAsync(cacheKey, customer, TimeSpan.FromMinutes(15));

                // Invalidate phone search cache to ensure updated notes are reflected
                await InvalidatePhoneSearchCacheAsync(customer.Phone);

                _logger.LogInformation("Successfully updated notes for customer with ID {CustomerId}", customerId);
                return true;
            }

            var errorContent = await response.Content.ReadAsStringAsync();
            _logger.LogWarning("Failed to update notes for customer with ID {CustomerId}: {StatusCode} - {Error}",
                customerId, response.StatusCode, errorContent);
            return false;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error updating notes for customer with ID {CustomerId}", customerId);
            return false;
        }
    }

    /// <summary>
    /// Invalidates the phone search cache for a specific phone number.
    /// Used when customer data is updated to ensure fresh search results.
    /// </summary>
    /// <param name="phone">The phone number to invalidate cache for</param>
    private async Task InvalidatePhoneSearchCacheAsync(string? phone)
    {
        try
        {
            // Null or empty phone means no search key can be built, so nothing is cleared.
            if (string.IsNullOrEmpty(phone)) return;

            // Only dashes, parentheses and spaces are stripped; other separators stay in the
            // string, so the patterns built below would not line up with a digits-only search key.
            var phoneDigits = phone.Replace("-", "").Replace("(", "").Replace(")", "").Replace(" ", "");

            // Clear cache for the search patterns made of the trailing digits (3 or more)
            for (int i = 3; i <= phoneDigits.Length; i++)
            {
                var searchPattern = phoneDigits.Substring(phoneDigits.Length - i);
                var cacheKey = $"customer_phone_search_v2_{searchPattern}";
                await _cacheService.RemoveAsync(cacheKey);
            }
        }
        catch (Exception)
        {
            // Don't throw - cache invalidation failure shouldn't block the update
        }
    }

    /// <summary>
    /// Creates a new customer in the store.
    /// </summary>
    /// <param name="customer">The customer to create.</param>
    /// <returns>The created customer or null if failed.</returns>
    public async Task<CustomerDto?> CreateCustomerAsync(CustomerDto customer)
    {
        try
        {
            var response = await _httpClient.PostAsJsonAsync($"{GetBaseUrl("Customer")}/Add", customer);

            if (response.IsSuccessStatusCode)
            {
                var createdCustomer = await response.Content.ReadFromJsonAsync<CustomerDto>();
                if (createdCustomer != null)
                {
                    _logger.LogInformation("Successfully created customer with ID: {CustomerId}", createdCustomer.Id);
                    // Invalidate search cache to include new customer in future searches
                    await InvalidatePhoneSearchCacheAsync(customer.Phone ?? "");
                    return createdCustomer;
                }
            }
            else
            {
                var errorContent = await response.Content.ReadAsStringAsync();
                _logger.LogError("Failed to create customer: {StatusCode} - {ReasonPhrase}. Response: {ErrorContent}",
                    response.StatusCode, response.ReasonPhrase, errorContent);
            }

            // Reached when the request fails or when a success response has a null body.
            return null;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error creating customer");
            return null;
        }
    }
}
