/*
 * Calls the SalonApi marketing campaign endpoints over HTTP and turns each reply into a
 * MarketingApiResponse. Every campaign method first applies the access token via SetHeaders,
 * builds its URL from the settings base endpoint and reads the body as a string. A non-success
 * status, a null deserialization result or any exception becomes a response with Success false, so
 * callers get no exceptions from these methods. The campaign list is kept in the memory cache for
 * three minutes under one key, and each successful create, update, delete, launch or cancel
 * removes that key so the next list call fetches again.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Prinozo.POS.Salon.Models;
using Microsoft.Extensions.Caching.Memory;

namespace Prinozo.POS.Salon.Services
{
    /// <summary>
    /// HTTP client for POS SalonApi, aligned with MAUI Authorization header pattern.
    /// </summary>
    public class SalonApiService : ISalonApiService
    {
        /// <summary>
        /// Prefix for cache keys; the list key built from it, SalonApi_Marketing_Campaigns, is
        /// shared by the list read and all five mutations.
        /// </summary>
        private const string CachePrefix = "SalonApi_";
        private readonly HttpClient _http;
        private readonly IMemoryCache _cache;
        private readonly ISalonApiSettingsService _settings;
        /// <summary>
        /// Case-insensitive matching lets camelCase JSON properties bind to the PascalCase model
        /// properties.
        /// </summary>
        private readonly JsonSerializerOptions _jsonOptions = new() { PropertyNameCaseInsensitive = true };

        /// <summary>
        /// Each dependency is required; a null argument throws ArgumentNullException at
        /// construction.
        /// </summary>
        public SalonApiService(HttpClient httpClient, IMemoryCache cache, ISalonApiSettingsService settings)
        {
            _http = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
            _cache = cache ?? throw new ArgumentNullException(nameof(cache));
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        /// <summary>
        /// Called at the start of every request method, and in the list method even before the
        /// cache lookup, so a cache hit still runs it.
        /// </summary>
        private void SetHeaders()
        {
            _http.SetSalonApiAccessToken(_settings.CommonServicesEndpoint);
        }

        /// <summary>
        /// TrimEnd removes every trailing slash so the appended paths, which begin with a slash,
        /// never produce a double slash; for example a base ending in api// becomes api.
        /// </summary>
        private string GetBaseUrl() => _settings.BaseApiEndpoint.TrimEnd('/');

        #region Marketing Campaigns

        public async Task<MarketingApiResponse<List<MarketingCampaignViewModel>>> GetMarketingCampaignsAsync(CancellationToken cancellationToken = default)
        {
            try
            {
                SetHeaders();
                var cacheKey = $"{CachePrefix}Marketing_Campaigns";
                // A hit returns the stored object directly; it is non-null because only the
                // non-null data value below is ever stored under this key.
                if (_cache.TryGetValue(cacheKey, out MarketingApiResponse<List<MarketingCampaignViewModel>>? cached))
                    return cached!;

                var response = await _http.GetAsync($"{GetBaseUrl()}/marketing/campaigns", cancellationToken);
                var content = await response.Content.ReadAsStringAsync(cancellationToken);
                // Non-success replies report the status code and ReasonPhrase rather than the
                // body, carry an empty list in Data, and are not cached.
                if (!response.IsSuccessStatusCode)
                    return new MarketingApiResponse<List<MarketingCampaignViewModel>> { Success = false, Message = $"HTTP {(int)response.StatusCode}: {response.ReasonPhrase}", Data = new() };

                // Deserialize returns null for a literal null body and throws JsonException for an
                // empty or malformed one; that throw lands in the catch below.
                var result = JsonSerializer.Deserialize<MarketingApiResponse<List<MarketingCampaignViewModel>>>(content, _jsonOptions);
                var data = result ?? new MarketingApiResponse<List<MarketingCampaignViewModel>> { Success = false, Message = "Deserialization failed", Data = new() };
                // Absolute three-minute expiry counted from this store; the mutation methods below
                // remove the entry sooner.
                _cache.Set(cacheKey, data, TimeSpan.FromMinutes(3));
                return data;
            }
            catch (Exception ex)
            {
                // Catches everything, including cancellation of the token, so a cancelled call
                // also returns Success false with the exception message.
                return new MarketingApiResponse<List<MarketingCampaignViewModel>> { Success = false, Message = ex.Message, Data = new() };
            }
        }

        public async Task<MarketingApiResponse<MarketingCampaignViewModel>> GetMarketingCampaignAsync(Guid id, CancellationToken cancellationToken = default)
        {
            try
            {
                SetHeaders();
                // Single campaigns are not cached; each call goes to the server.
                var response = await _http.GetAsync($"{GetBaseUrl()}/marketing/campaigns/{id}", cancellationToken);
                var content = await response.Content.ReadAsStringAsync(cancellationToken);
                // Failures carry a new empty view model in Data rather than null.
                if (!response.IsSuccessStatusCode)
                    return new MarketingApiResponse<MarketingCampaignViewModel> { Success = false, Message = $"HTTP {(int)response.StatusCode}: {response.ReasonPhrase}", Data = new() };

                var result = JsonSerializer.Deserialize<MarketingApiResponse<MarketingCampaignViewModel>>(content, _jsonOptions);
                return result ?? new MarketingApiResponse<MarketingCampaignViewModel> { Success = false, Message = "Deserialization failed", Data = new() };
            }
            catch (Exception ex)
            {
                return new MarketingApiResponse<MarketingCampaignViewModel> { Success = false, Message = ex.Message, Data = new() };
            }
        }

        public async Task<MarketingApiResponse<MarketingCampaignViewModel>> CreateMarketingCampaignAsync(CreateMarketingCampaignRequest request, CancellationToken cancellationToken = default)
        {
            try
            {
                SetHeaders();
                // PostAsJsonAsync serializes the request with its own web defaults, not with
                // _jsonOptions.
                var response = await _http.PostAsJsonAsync($"{GetBaseUrl()}/marketing/campaigns", request, cancellationToken);
                var content = await response.Content.ReadAsStringAsync(cancellationToken);
                // Unlike the reads, mutations put the response body into Message, so server error
                // text reaches the caller.
                if (!response.IsSuccessStatusCode)
                    return new MarketingApiResponse<MarketingCampaignViewModel> { Success = false, Message = $"HTTP {(int)response.StatusCode}: {content}", Data = new() };

                // Invalidation happens after a success status but before parsing, so the cached
                // list is dropped even if the body then fails to deserialize.
                _cache.Remove($"{CachePrefix}Marketing_Campaigns");
                var result = JsonSerializer.Deserialize<MarketingApiResponse<MarketingCampaignViewModel>>(content, _jsonOptions);
                return result ?? new MarketingApiResponse<MarketingCampaignViewModel> { Success = false, Message = "Deserialization failed", Data = new() };
            }
            catch (Exception ex)
            {
                return new MarketingApiResponse<MarketingCampaignViewModel> { Success = false, Message = ex.Message, Data = new() };
            }
        }

        public async Task<MarketingApiResponse<MarketingCampaignViewModel>> UpdateMarketingCampaignAsync(Guid id, CreateMarketingCampaignRequest request, CancellationToken cancellationToken = default)
        {
            try
            {
                SetHeaders();
                // Same flow as create, sent as PUT to the campaign's own URL.
                var response = await _http.PutAsJsonAsync($"{GetBaseUrl()}/marketing/campaigns/{id}", request, cancellationToken);
                var content = await response.Content.ReadAsStringAsync(cancellationToken);
                if (!response.IsSuccessStatusCode)
                    return new MarketingApiResponse<MarketingCampaignViewModel> { Success = false, Message = $"HTTP {(int)response.StatusCode}: {content}", Data = new() };

                _cache.Remove($"{CachePrefix}Marketing_Campaigns");
                var result = JsonSerializer.Deserialize<MarketingApiResponse<MarketingCampaignViewModel>>(content, _jsonOptions);
                return result ?? new MarketingApiResponse<MarketingCampaignViewModel> { Success = false, Message = "Deserialization failed", Data = new() };
            }
            catch (Exception ex)
            {
                return new MarketingApiResponse<MarketingCampaignViewModel> { Success = false, Message = ex.Message, Data = new() };
            }
        }

        public async Task<MarketingApiResponse<bool>> DeleteMarketingCampaignAsync(Guid id, CancellationToken cancellationToken = default)
        {
            try
            {
                SetHeaders();
                var response = await _http.DeleteAsync($"{GetBaseUrl()}/marketing/campaigns/{id}", cancellationToken);
                var content = await response.Content.ReadAsStringAsync(cancellationToken);
                if (!response.IsSuccessStatusCode)
                    return new MarketingApiResponse<bool> { Success = false, Message = $"HTTP {(int)response.StatusCode}: {content}", Data = false };

                _cache.Remove($"{CachePrefix}Marketing_Campaigns");
                // The whitespace check avoids the JsonException an empty body would cause, so a
                // bodiless success reaches the fallback instead of the catch.
                var result = string.IsNullOrWhiteSpace(content) ? null : JsonSerializer.Deserialize<MarketingApiResponse<bool>>(content, _jsonOptions);
                // An empty body or a JSON null body reaches this success fallback.
                return result ?? new MarketingApiResponse<bool> { Success = true, Message = "Deleted", Data = true };
            }
            catch (Exception ex)
            {
                return new MarketingApiResponse<bool> { Success = false, Message = ex.Message, Data = false };
            }
        }

        public async Task<MarketingApiResponse<bool>> LaunchMarketingCampaignAsync(Guid id, CancellationToken cancellationToken = default)
        {
            try
            {
                SetHeaders();
                // Sends no request body; the action is carried by the launch path segment.
                var response = await _http.PostAsync($"{GetBaseUrl()}/marketing/campaigns/{id}/launch", null, cancellationToken);
                var content = await response.Content.ReadAsStringAsync(cancellationToken);
                if (!response.IsSuccessStatusCode)
                    return new MarketingApiResponse<bool> { Success = false, Message = $"HTTP {(int)response.StatusCode}: {content}", Data = false };

                _cache.Remove($"{CachePrefix}Marketing_Campaigns");
                var result = string.IsNullOrWhiteSpace(content) ? null : JsonSerializer.Deserialize<MarketingApiResponse<bool>>(content, _jsonOptions);
                // A parsed body is returned as is, so its own Success and Data replace this
                // default.
                return result ?? new MarketingApiResponse<bool> { Success = true, Message = "Launched", Data = true };
            }
            catch (Exception ex)
            {
                return new MarketingApiResponse<bool> { Success = false, Message = ex.Message, Data = false };
            }
        }

        public async Task<MarketingApiResponse<bool>> CancelMarketingCampaignAsync(Guid id, CancellationToken cancellationToken = default)
        {
            try
            {
                SetHeaders();
                // Same shape as launch, aimed at the cancel path; a non-success status leaves the
                // cached list in place.
                var response = await _http.PostAsync($"{GetBaseUrl()}/marketing/campaigns/{id}/cancel", null, cancellationToken);
                var content = await response.Content.ReadAsStringAsync(cancellationToken);
                if (!response.IsSuccessStatusCode)
                    return new MarketingApiResponse<bool> { Success = false, Message = $"HTTP {(int)response.StatusCode}: {content}", Data = false };

                _cache.Remove($"{CachePrefix}Marketing_Campaigns");
                var result = string.IsNullOrWhiteSpace(content) ? null : JsonSerializer.Deserialize<MarketingApiResponse<bool>>(content, _jsonOptions);
                return result ?? new MarketingApiResponse<bool> { Success = true, Message = "Cancelled", Data = true };
            }
            catch (Exception ex)
            {
                return new MarketingApiResponse<bool> { Success = false, Message = ex.Message, Data = false };
            }
        }

        #endregion
    }
}
