using System.Net.Http.Headers;

namespace Prinozo.POS.Salon.Services;

public static class HttpClientExtensions
{
    /// <summary>
    /// Puts the signed-in user's access token (kept by the shared sign-in as "access_token") on
    /// the client as a Bearer Authorization header. The token is issued by the common services at
    /// <paramref name="commonServicesEndpoint"/>; without a token the header is removed.
    /// </summary>
    public static void SetSalonApiAccessToken(this HttpClient httpClient, string commonServicesEndpoint)
    {
        var token = SecureStorage.Default.GetAsync("access_token").GetAwaiter().GetResult();
        httpClient.DefaultRequestHeaders.Authorization = string.IsNullOrEmpty(token)
            ? null
            : new AuthenticationHeaderValue("Bearer", token);
    }
}
