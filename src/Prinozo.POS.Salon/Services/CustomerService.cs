using Prinozo.DataModels.Dto;
using Microsoft.AspNetCore.WebUtilities;
using Newtonsoft.Json;
using System.Net.Http.Json;
using Prinozo.DataModels.Dto;
using Microsoft.Maui.Storage;
using Microsoft.Extensions.Logging;

namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Service class for customer-related operations and API communications
/// </summary>
public class CustomerService : ICustomerService
{
    private readonly HttpClient _httpClient;
    private readonly ICacheService _cacheService;
    private readonly ITimeService _timeService;
    private readonly ILogger<CustomerService> _logger;
    private readonly IPreferences _preferences;

    public CustomerService(HttpClient httpClient, ICacheService cacheService, ITimeService timeService, ILogger<CustomerService> logger, IPreferences preferences)
    {
        _httpClient = httpClient;
        _cacheService = cacheService;
        _timeService = timeService;
        _logger = logger;
        _preferences = preferences;
    }

    private string GetBaseUrl(string endpoint)
    {
        // Reads the static Preferences store, while the report and update methods read the
        // injected _preferences. Both paths must agree on the "CurrentStoreName" key. An empty
        // store name produces a relative "/api/..." path, which HttpClient resolves against its
        // BaseAddress.
        return $"{Preferences.Get("CurrentStoreName", string.Empty)}/api/{endpoint}";
    }



    /// <summary>
    /// Checks if a customer exists by phone number
    /// </summary>
    /// <param name="phone">Customer phone number</param>
    /// <returns>True if customer exists, false otherwise, and the customer DTO if found</returns>
    public async Task<(bool exists, CustomerDto customer)> CheckCustomerExistsByPhoneAsync(string phone)
    {
        try
        {
            string url = $"{GetBaseUrl("Customer")}/GetByPhone?phone={Uri.EscapeDataString(phone)}";
            var response = await _httpClient.GetAsync(url);

            if (response.IsSuccessStatusCode)
            {
                var customer = await response.Content.ReadFromJsonAsync<CustomerDto>();
                if (customer != null)
                {
                    return (true, customer);
                }
            }
            
            return (false, null);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error checking customer: {ex.Message}");
            return (false, null);
        }
    }

    /// <summary>
    /// Checks if a customer has an appointment for the given date
    /// </summary>
    /// <param name="phone">Customer phone number</param>
    /// <param name="date">Date to check</param>
    /// <returns>Appointment details if found</returns>
    public async Task<(bool hasAppointment, List<AppointmentDto> appointments)> CheckAppointmentByPhoneAndDateAsync(string phone, DateTime date)
    {
        try
        {
            var formattedDate = date.ToString("yyyy-MM-dd");
            var url = $"{GetBaseUrl("Appointment")}/CheckAppointmentByPhoneAndDate?phoneNumber={Uri.EscapeDataString(phone)}&date={formattedDate}";
            var response = await _httpClient.GetAsync(url);

            if (response.IsSuccessStatusCode)
            {
                var result = JsonConvert.DeserializeObject<dynamic>(await response.Content.ReadAsStringAsync());
                // hasAppointment is read from the dynamic JSON. If the property is missing, the
                // condition fails at runtime and the catch returns no appointments.
                if (result != null && result.hasAppointment)
                {
                    // The appointments token is serialized back to text and parsed again as a
                    // typed list.
                    var appointments = JsonConvert.DeserializeObject<List<AppointmentDto>>(result.appointments.ToString());
                    return (true, appointments);
                }
            }
            
            return (false, new List<AppointmentDto>());
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error checking appointments: {ex.Message}");
            return (false, new List<AppointmentDto>());
        }
    }

    /// <summary>
    /// Signs in a customer and records their sign-in
    /// </summary>
    /// <param name="signInDto">Sign-in information</param>
    /// <returns>True if sign-in was successful</returns>
    public async Task<(bool success, CustomerSignInDto signInData, bool hasAppointment)> SignInCustomerAsync(CustomerSignInDto signInDto)
    {
        try
        {
            var response = await _httpClient.PostAsJsonAsync($"{GetBaseUrl("CustomerSignIn")}/SignIn", signInDto);

            bool hasAppointment = false;
            if (response.IsSuccessStatusCode)
            {
                var responseDto = await response.Content.ReadFromJsonAsync<CustomerSignInDto>();
                if (responseDto != null)
                {
                    hasAppointment = responseDto.IsAppointment;
                }
                // Success is reported even when the response body is empty. In that case
                // signInData is null and hasAppointment is false.
                return (true, responseDto, hasAppointment);
            }
            else
            {
                // Handle error response - read the actual error content from server
                var errorContent = await response.Content.ReadAsStringAsync();
                
                // Return false with the actual error message from the server
                var errorDto = new CustomerSignInDto();
                // On failure the server's error text is carried back in Status, so callers must
                // check success before reading Status as a sign-in state.
                errorDto.Status = errorContent; // This will contain the actual error message
                return (false, errorDto, false);
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error signing in customer: {ex.Message}");
            // A null signInData here means the request itself failed, unlike the non-success path
            // above, which returns an object.
            return (false, null, false);
        }
    }

    /// <summary>
    /// Gets customer sign-in information by date
    /// </summary>
    /// <param name="date">Date to filter by</param>
    /// <returns>List of sign-in information for the given date</returns>
    public async Task<List<CustomerSignInDto>> GetSignInsByDateAsync(DateTime date)
    {
        try
        {
            var dateString = date.ToString("yyyy-MM-dd");
            var response = await _httpClient.GetAsync($"{GetBaseUrl("CustomerSignIn")}/GetByDate?date={dateString}");
            
            if (response.IsSuccessStatusCode)
            {
                // May return null if the body is the JSON literal null, unlike
                // GetSignInsByStatusAndDateAsync, which replaces that with an empty list.
                return await response.Content.ReadFromJsonAsync<List<CustomerSignInDto>>();
            }
            
            return new List<CustomerSignInDto>();
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error getting sign-ins: {ex.Message}");
            return new List<CustomerSignInDto>();
        }
    }

    /// <summary>
    /// Gets customer sign-ins filtered by status and date
    /// </summary>
    /// <param name="status">Status to filter by</param>
    /// <param name="date">Date to filter by</param>
    /// <returns>List of sign-ins matching the filters</returns>
    public async Task<List<CustomerSignInDto>> GetSignInsByStatusAndDateAsync(string status, DateTime date)
    {
        try
        {
            var dateString = date.ToString("yyyy-MM-dd");
            var url = $"{GetBaseUrl("CustomerSignIn")}/GetAllByStatus?status={Uri.EscapeDataString(status)}&date={dateString}";
            
            var response = await _httpClient.GetAsync(url);
            
            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadFromJsonAsync<List<CustomerSignInDto>>();
                return result ?? new List<CustomerSignInDto>();
            }

            return new List<CustomerSignInDto>();
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error getting sign-ins by status: {ex.Message}");
            return new List<CustomerSignInDto>();
        }
    }

    /// <summary>
    /// Updates a customer's sign-in status
    /// </summary>
    /// <param name="signInId">Sign-in ID to update</param>
    /// <param name="status">New status value</param>
    /// <returns>True if update was successful</returns>
    public async Task<CustomerSignInDto> UpdateSignInStatusAsync(int signInId, string status)
    {
        try
        {
            var baseUrl = GetBaseUrl("CustomerSignIn/UpdateStatus");
            var queryParams = new Dictionary<string, string>
            {
                { "id", signInId.ToString() },
                { "status", status }
            };
            // AddQueryString escapes both values, so a status containing spaces or '&' is sent as
            // given.
            var url = QueryHelpers.AddQueryString(baseUrl, queryParams);
            var response = await _httpClient.PutAsync(url, null);
            // A non-success status throws HttpRequestException, and that handler returns null, so
            // callers get null on any failure.
            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<CustomerSignInDto>(await response.Content.ReadAsStringAsync());
        }
        catch (HttpRequestException ex)
        {
            Console.WriteLine($"Error updating sign-in status: {ex.Message}");
            return null;
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error updating sign-in status: {ex.Message}");
            return null;
        }
    }



    /// <summary>
    /// Gets paged customer report for a date range
    /// </summary>
    /// <param name="startDate">Start date of the report period</param>
    /// <param name="endDate">End date of the report period</param>
    /// <param name="page">Page number (1-based)</param>
    /// <param name="pageSize">Number of items per page</param>
    /// <returns>Paged customer report data</returns>
    public async Task<PagedResult<CustomerReportDto>> GetCustomerReportByDateRangeAsync(DateTime startDate, DateTime endDate, int page = 1, int pageSize = 20)
    {
        try
        {
            string url;
            string? storeName = _preferences.Get<string>("CurrentStoreName", string.Empty);

            // Dates are sent as yyyy-MM-dd with no time or time zone, so any time part of
            // startDate or endDate is dropped.
            url = $"{storeName}/api/customer/GetCustomerReportByDateRange?startDate={startDate:yyyy-MM-dd}&endDate={endDate:yyyy-MM-dd}&page={page}&pageSize={pageSize}";

            var httpResponse = await _httpClient.GetAsync(url);
            if (httpResponse.IsSuccessStatusCode)
            {
                var pagedResult = await httpResponse.Content.ReadFromJsonAsync<PagedResult<CustomerReportDto>>();
                return pagedResult ?? new PagedResult<CustomerReportDto>();
            }
            return new PagedResult<CustomerReportDto>();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error retrieving paged customer report for date range {StartDate} to {EndDate} (page {Page})", 
                startDate, endDate, page);
            return new PagedResult<CustomerReportDto>();
        }
    }

    /// <summary>
    /// Gets paged all customer report with pagination, sorting, and search
    /// </summary>
    /// <param name="page">Page number to retrieve (1-based)</param>
    /// <param name="pageSize">Number of items per page</param>
    /// <param name="sortBy">Column name to sort by (optional)</param>
    /// <param name="sortAscending">Sort order - true for ascending, false for descending</param>
    /// <param name="searchText">Search text to filter results (optional)</param>
    /// <returns>Paged all customer report data</returns>
    public async Task<PagedResult<CustomerReportDto>> GetAllCustomerReportAsync(int page = 1, int pageSize = 20, string sortBy = "FullName", bool sortAscending = true, string searchText = "")
    {
        try
        {
            string? storeName = _preferences.Get<string>("CurrentStoreName", string.Empty);
            // sortBy is not escaped, unlike searchText. sortAscending is sent as "True" or
            // "False".
            string url = $"{storeName}/api/customer/GetAllCustomerReport?page={page}&pageSize={pageSize}&sortBy={sortBy}&sortAscending={sortAscending}&searchText={Uri.EscapeDataString(searchText ?? "")}";
            var httpResponse = await _httpClient.GetAsync(url);
            if (httpResponse.IsSuccessStatusCode)
            {
                var pagedResult = await httpResponse.Content.ReadFromJsonAsync<PagedResult<CustomerReportDto>>();
                return pagedResult ?? new PagedResult<CustomerReportDto>();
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
    /// Gets paged non-visit customer report based on a specified number of days
    /// </summary>
    /// <param name="periodInDays">Number of days to look back from today</param>
    /// <param name="page">Page number (1-based)</param>
    /// <param name="pageSize">Number of items per page</param>
    /// <returns>Paged non-visit customer report data</returns>
    public async Task<PagedResult<CustomerReportDto>> GetNonVisitCustomerReportAsync(int periodInDays = 30, int page = 1, int pageSize = 20, string sortBy = "DaysSinceLastVisit", bool sortAscending = false)
    {
        string url;

        try
        {
            // The interpolated message is built on every call, even when information logging is
            // off.
            _logger.LogInformation($"GetNonVisitCustomerReportAsync: Calling API with periodInDays={periodInDays}");
            string? storeName = _preferences.Get<string>("CurrentStoreName", string.Empty);

            // A non-positive periodInDays or page is passed to the server unchanged.
            url = $"{storeName}/api/customer/GetNonVisitCustomerReport?periodInDays={periodInDays}&page={page}&pageSize={pageSize}&sortBy={sortBy}&sortAscending={sortAscending}";
            
            _logger.LogInformation($"API URL: {url}");
            var httpResponse = await _httpClient.GetAsync(url);
            if (httpResponse.IsSuccessStatusCode)
            {
                var pagedResult = await httpResponse.Content.ReadFromJsonAsync<PagedResult<CustomerReportDto>>();
                return pagedResult ?? new PagedResult<CustomerReportDto>();
            }
            return new PagedResult<CustomerReportDto>();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error retrieving paged non-visit customer report for period {PeriodInDays} days (page {Page}, sortBy: {SortBy}, sortAscending: {SortAscending})", 
                periodInDays, page, sortBy, sortAscending);
            return new PagedResult<CustomerReportDto>();
        }
    }
    
    #region Customer Lookup and Update Methods

    /// <summary>
    /// Searches for customers by phone number
    /// </summary>
    /// <param name="phoneNumberPart">Phone number or partial phone number to search for</param>
    /// <returns>List of customers matching the phone number search</returns>
    public async Task<List<CustomerDto>> SearchCustomersByPhoneAsync(string phoneNumberPart)
    {
        try
        {
            // The raw search text becomes part of the key, so "555-1234" and "5551234" are cached
            // separately. A change to this format must also be made in
            // InvalidatePhoneSearchCacheAsync.
            var cacheKey = $"customer_phone_search_v2_{phoneNumberPart}";
            
            var cachedCustomers = await _cacheService.GetAsync<List<CustomerDto>>(cacheKey);
            // A cached empty list counts as a miss, so searches that found nothing go to the
            // server again instead of staying empty for two hours.
            if (cachedCustomers?.Count > 0)
                return cachedCustomers;
            
          
            
            var baseUrl = GetBaseUrl("Customer/SearchByPhone");
            
            var queryParams = new Dictionary<string, string>
            {
                { "phoneNumberPart", phoneNumberPart }
            };

            var url = QueryHelpers.AddQueryString(baseUrl, queryParams);

            var response = await _httpClient.GetAsync(url);
            
            if (!response.IsSuccessStatusCode)
            {
                // Try fallback method
                return await FallbackSearchCustomersAsync(phoneNumberPart);
            }
            
            var jsonContent = await response.Content.ReadAsStringAsync();
            var customers = JsonConvert.DeserializeObject<List<CustomerDto>>(jsonContent);
            
            // The list is cached even when deserialization gives null. The next lookup then finds
            // no items and treats it as a miss.
            await _cacheService.SetAsync(cacheKey, customers, TimeSpan.FromHours(2));
            return customers ?? new List<CustomerDto>();
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error searching customers by phone: {ex.Message}");
            // Try fallback method
            return await FallbackSearchCustomersAsync(phoneNumberPart);
        }
    }

    /// <summary>
    /// Fallback method for customer search using a different approach
    /// </summary>
    private async Task<List<CustomerDto>> FallbackSearchCustomersAsync(string phoneNumberPart)
    {
        try
        {
          
            // Alternative approach: search all customers and filter locally
            var baseUrl = GetBaseUrl("Customer/GetAll");
            
            var response = await _httpClient.GetAsync(baseUrl);
            if (!response.IsSuccessStatusCode)
            {
                return new List<CustomerDto>();
            }

            var jsonContent = await response.Content.ReadAsStringAsync();
            var allCustomers = JsonConvert.DeserializeObject<List<CustomerDto>>(jsonContent);
            
            if (allCustomers == null)
                return new List<CustomerDto>();
            
            // Filter customers that contain the phone number part
            var matchingCustomers = allCustomers
                .Where(c => c.Phone.Contains(phoneNumberPart, StringComparison.OrdinalIgnoreCase))
                .Take(10)
                .ToList();
         
                
            return matchingCustomers;
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error in fallback customer search: {ex.Message}");
            return new List<CustomerDto>();
        }
    }

    /// <summary>
    /// Gets a customer by ID
    /// </summary>
    /// <param name="customerId">The customer ID</param>
    /// <returns>Customer details</returns>
    public async Task<CustomerDto> GetCustomerByIdAsync(int customerId)
    {
        try
        {

            string? storeName = _preferences.Get<string>("CurrentStoreName", string.Empty);
            // A non-success response or an empty body both log a "not found" warning and return
            // null. Only exceptions are logged as errors.
            string url = $"{storeName}/api/customer/getbyid?id={customerId}";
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
    /// Updates a customer in the system
    /// </summary>
    /// <param name="customer">The customer to update</param>
    /// <returns>True if update was successful</returns>
    public async Task<bool> UpdateCustomerAsync(CustomerDto customer)
    {
        try
        {

            string? storeName = _preferences.Get<string>("CurrentStoreName", string.Empty);
            // Phone searches cached under the customer's old or new phone are cleared after a
            // successful update.
            string previousPhone = (await GetCustomerByIdAsync(customer.Id))?.Phone ?? string.Empty;
            string url = $"{storeName}/api/customer/update?id={customer.Id}";
            var response = await _httpClient.PutAsJsonAsync(url, customer);
            
            if (response.IsSuccessStatusCode)
            {
                // Cache the updated customer
                var cacheKey = $"customer_details_{customer.Id}";
                // Caches the customer object as sent, not as returned by the server, under the
                // same key the points and notes updates use.
                await _cacheService.SetAsync(cacheKey, customer, TimeSpan.FromMinutes(15));
                await InvalidatePhoneSearchCacheAsync(customer.Phone ?? string.Empty);
                await InvalidatePhoneSearchCacheAsync(previousPhone);
                
                _logger.LogInformation("Successfully updated customer with ID {CustomerId}", customer.Id);
                return true;
            }
            
            var error = await response.Content.ReadAsStringAsync();
            _logger.LogWarning("Failed to update customer with ID {CustomerId}: {StatusCode} - {Error}", 
                customer.Id, response.StatusCode, error);
            return false;
        }
        catch (Exception ex)
        {
            // Throws a NullReferenceException if customer is null, since customer.Id is read again
            // inside the handler.
            _logger.LogError(ex, "Error updating customer with ID {CustomerId}", customer.Id);
            return false;
        }
    }

    /// <summary>
    /// Adds a new customer through Customer/Add
    /// </summary>
    /// <param name="customer">The customer to add</param>
    /// <returns>True if the customer was stored</returns>
    public async Task<bool> AddCustomerAsync(CustomerDto customer)
    {
        try
        {
            var response = await _httpClient.PostAsJsonAsync(GetBaseUrl("Customer/Add"), customer);
            if (response.IsSuccessStatusCode)
                return true;

            _logger.LogWarning("Failed to add customer: {StatusCode} - {Error}", response.StatusCode, await response.Content.ReadAsStringAsync());
            return false;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error adding customer");
            return false;
        }
    }

    /// <summary>
    /// Updates a customer's reward points
    /// </summary>
    /// <param name="customerId">The customer ID</param>
    /// <param name="points">The new points value</param>
    /// <returns>True if update was successful</returns>
    public async Task<bool> UpdateRewardPointsAsync(int customerId, decimal points)
    {
        try
        {
            // Reads the current record so the cached copy written after a successful update has
            // every field and not just the points.
            var customer = await GetCustomerByIdAsync(customerId);
            if (customer == null)
                return false;

            // Sets the value on the local copy only. The server gets the new points only through
            // the query string below.
            customer.CurrentRewardPoints = points;

            string? storeName = _preferences.Get<string>("CurrentStoreName", string.Empty);
            // The decimal is formatted with the invariant culture, so the query always uses a
            // decimal point.
            string url = $"{storeName}/api/customer/UpdateRewardPoints?id={customerId}&rewardpoints={points.ToString(System.Globalization.CultureInfo.InvariantCulture)}";
            var response = await _httpClient.PutAsync(url, null);
            if (response.IsSuccessStatusCode)
            {
                // Cache the updated customer
                var cacheKey = $"customer_details_{customerId}";
                // Stores the customer as read before the update, with only the points changed. Any
                // other field the server changes during the update is not reflected here for
                // fifteen minutes.
                await _cacheService.SetAsync(cacheKey, customer, TimeSpan.FromMinutes(15));
                
                _logger.LogInformation("Successfully updated reward points for customer with ID {CustomerId}", customerId);
                return true;
            }
            
            var error = await response.Content.ReadAsStringAsync();
            _logger.LogWarning("Failed to update reward points for customer with ID {CustomerId}: {StatusCode} - {Error}", 
                customerId, response.StatusCode, error);
            return false;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error updating reward points for customer with ID {CustomerId}", customerId);
            return false;
        }
    }

    /// <summary>
    /// Updates a customer's notes
    /// </summary>
    /// <param name="customerId">The customer ID</param>
    /// <param name="notes">The new notes content</param>
    /// <returns>True if the notes were successfully updated</returns>
    public async Task<bool> UpdateCustomerNotesAsync(int customerId, string notes)
    {
        try
        {
          
            // First, get the current customer data to preserve other fields
            var customer = await GetCustomerByIdAsync(customerId);
            if (customer == null)
                return false;
            
            // Update only the notes field
            customer.Notes = notes;

            string? storeName = _preferences.Get<string>("CurrentStoreName", string.Empty);
            // Notes travel in the query string, so long notes are subject to URL length limits. A
            // null note is sent as an empty string.
            string url = $"{storeName}/api/customer/UpdateNotes?id={customerId}&notes={Uri.EscapeDataString(notes ?? string.Empty)}";
            var response = await _httpClient.PutAsync(url, null);
            
            if (response.IsSuccessStatusCode)
            {
                // Cache the updated customer
                var cacheKey = $"customer_details_{customerId}";
                await _cacheService.SetAsync(cacheKey, customer, TimeSpan.FromMinutes(15));
                
                // Invalidate all phone search caches so searches return the updated notes
                await InvalidatePhoneSearchCacheAsync(customer.Phone);
                
                _logger.LogInformation("Successfully updated notes for customer with ID {CustomerId}", customerId);
                return true;
            }
            
            var error = await response.Content.ReadAsStringAsync();
            _logger.LogWarning("Failed to update notes for customer with ID {CustomerId}: {StatusCode} - {Error}", 
                customerId, response.StatusCode, error);
            return false;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error updating notes for customer with ID {CustomerId}", customerId);
            return false;
        }
    }

    /// <summary>
    /// Invalidates all customer phone search caches for a given phone number
    /// </summary>
    /// <param name="phone">The phone number to invalidate caches for</param>
    private async Task InvalidatePhoneSearchCacheAsync(string phone)
    {
        try
        {
            // Clean the phone number (remove formatting)
            string phoneDigits = phone.Replace("-", "").Replace("(", "").Replace(")", "").Replace(" ", "");
            
            // Create cache keys for different phone number lengths that might have been cached
            for (int length = 3; length <= phoneDigits.Length; length++)
            {
                string phonePart = phoneDigits.Substring(0, length);
                // The key must match the format built in SearchCustomersByPhoneAsync exactly,
                // including the "v2" part, or nothing is removed.
                string cacheKey = $"customer_phone_search_v2_{phonePart}";
                
                await _cacheService.RemoveAsync(cacheKey);
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Failed to invalidate phone search cache: {ex.Message}");
        }
    }
    #endregion
}
