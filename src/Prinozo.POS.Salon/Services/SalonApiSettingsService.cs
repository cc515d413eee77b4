namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Reads the salon API endpoints from Preferences ("SalonApiEndpoint", "CommonServicesEndpoint");
/// both default to the backend address the app's HttpClients use ("ApiBaseUrl").
/// </summary>
public class SalonApiSettingsService : ISalonApiSettingsService
{
    private readonly IPreferences _preferences;

    public SalonApiSettingsService(IPreferences preferences)
    {
        _preferences = preferences;
    }

    private string ApiBaseUrl => _preferences.Get("ApiBaseUrl", MauiProgram.DefaultApiBaseUrl);

    public string BaseApiEndpoint => _preferences.Get("SalonApiEndpoint", ApiBaseUrl.TrimEnd('/') + "/api");

    public string CommonServicesEndpoint => _preferences.Get("CommonServicesEndpoint", ApiBaseUrl);
}
