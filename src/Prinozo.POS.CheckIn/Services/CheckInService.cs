using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Storage;
using Prinozo.POS.CheckIn.Models;

namespace Prinozo.POS.CheckIn.Services;

public class CheckInService : ICheckInService
{
    private readonly HttpClient _httpClient;
    private readonly IPreferences _preferences;
    private readonly ILogger<CheckInService> _logger;

    public CheckInService(HttpClient httpClient, IPreferences preferences, ILogger<CheckInService> logger)
    {
        _httpClient = httpClient;
        _preferences = preferences;
        _logger = logger;
    }

    private string GetBaseUrl(string endpoint)
    {
        return _preferences.Get("CurrentStoreName", string.Empty) + "/api/" + endpoint;
    }

    /// <summary>
    /// Gets the categories with their services; empty when the call fails.
    /// </summary>
    public async Task<List<ServiceCategoryModel>> GetServiceCategoriesAsync()
    {
        try
        {
            return await _httpClient.GetFromJsonAsync<List<ServiceCategoryModel>>(GetBaseUrl("CheckIn/GetServiceCategories")) ?? new();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error loading service categories");
            return new();
        }
    }

    /// <summary>
    /// Gets the address of the promo video; empty when none is set or the call fails.
    /// </summary>
    public async Task<string> GetVideoUrlAsync()
    {
        try
        {
            var result = await _httpClient.GetFromJsonAsync<JsonObject>(GetBaseUrl("CheckIn/GetVideoUrl"));
            return (string?)result?["videoUrl"] ?? string.Empty;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error loading video url");
            return string.Empty;
        }
    }

    /// <summary>
    /// Creates the pass card of a sign-in: its download link, and whether the link was emailed.
    /// </summary>
    public async Task<(string Url, bool EmailSent)> CreatePassCardAsync(int signInId)
    {
        var response = await _httpClient.PostAsync($"{GetBaseUrl("CheckIn/CreatePassCard")}?signInId={signInId}", null);
        response.EnsureSuccessStatusCode();
        var result = await response.Content.ReadFromJsonAsync<JsonObject>();
        return ((string?)result?["url"] ?? string.Empty, (bool?)result?["emailSent"] ?? false);
    }
}
