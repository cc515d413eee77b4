namespace Prinozo.Integration.SPin.Extensions;

/// <summary>
/// Where the SPin endpoints live; the endpoint paths of SpinEndpoints are relative to BaseUrl.
/// </summary>
public class SpinApiSettings
{
    public string BaseUrl { get; set; } = string.Empty;
}
