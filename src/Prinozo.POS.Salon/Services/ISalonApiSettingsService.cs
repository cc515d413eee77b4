namespace Prinozo.POS.Salon.Services;

/// <summary>Where the salon API (marketing) and the common services that issue its token live.</summary>
public interface ISalonApiSettingsService
{
    string BaseApiEndpoint { get; }
    string CommonServicesEndpoint { get; }
}
