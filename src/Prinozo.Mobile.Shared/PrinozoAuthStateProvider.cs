/*
 * Builds the Blazor authentication state from the access token in MAUI secure storage, reading
 * claims straight from the JWT payload without verifying it. When the token's exp lies more than
 * 15 minutes in the past and a refresh token exists, both tokens are posted to the refresh
 * endpoint through a client from the factory. The state is then built from the new token. Any
 * failure is written to the console and the state built so far is returned.
 */
using Prinozo.DataModels.Auth;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Maui.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Claims;
using System.Text.Json;
using System.Threading.Tasks;

namespace Prinozo.Mobile.Shared;

public class PrinozoAuthStateProvider : AuthenticationStateProvider
{
    private readonly IHttpClientFactory _httpClientFactory;
    
    public PrinozoAuthStateProvider(IHttpClientFactory httpClientFactory)
    {
        _httpClientFactory = httpClientFactory;
    }
    
    public override async Task<AuthenticationState> GetAuthenticationStateAsync()
    {
        var identity = new ClaimsIdentity();
        AuthenticationState state = new AuthenticationState(new ClaimsPrincipal(identity));
        try
        {
            string? accessToken = await SecureStorage.Default.GetAsync("access_token");
            accessToken = accessToken?.Replace("\\u002B", "+").Replace("\\u002b", "+")
                .Replace("\\u002F", "/").Replace("\\u002f", "/")
                .Replace("\"", "");
            
            string? refreshToken = await SecureStorage.Default.GetAsync("refresh_token");
            refreshToken = refreshToken?.Replace("\\u002B", "+").Replace("\\u002b", "+")
                .Replace("\\u002F", "/").Replace("\\u002f", "/")
                .Replace("\"", "");

            if (!string.IsNullOrEmpty(accessToken))
            {
                var claims = ParseClaimsFromJwt(accessToken);
                identity = new ClaimsIdentity(claims, "jwt");
                var principal = new ClaimsPrincipal(identity);
                // The state is set before the expiry is read, so a missing or non-numeric exp, or
                // a failed refresh, falls to the catch and still returns these claims as signed
                // in.
                state = new AuthenticationState(principal);

                var expiryClaim = identity.FindFirst("exp")!.Value;
                var expDate = DateTimeOffset.FromUnixTimeSeconds(long.Parse(expiryClaim));
                
                // Refresh happens only when the token expired more than 15 minutes ago. With exp
                // at 10:00, a check at 10:20 refreshes because 10:15 is earlier, while a check at
                // 10:10 keeps the expired token's claims.
                if(expDate.AddMinutes(15) < DateTimeOffset.UtcNow && !string.IsNullOrEmpty(refreshToken))
                {
                    state = await RefreshTokenAsync(accessToken, refreshToken);
                }
            }

            return state;
        }
        catch(Exception ex)
        {
            System.Console.WriteLine(ex);
            return state;
        }
    }

    private async Task<AuthenticationState> RefreshTokenAsync(string accessToken, string refreshToken)
    {
        TokenModel? tokenModel = new TokenModel { AccessToken = accessToken, RefreshToken = refreshToken };
        // A client is created for each refresh and disposed in the finally block.
        HttpClient _httpClient = _httpClientFactory.CreateClient(SharedConstants.HttpClientName);
        try
        {
            var response = await _httpClient.PostAsJsonAsync("api/authenticate/refresh-token", tokenModel);
            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadFromJsonAsync<TokenModel>();
                await SecureStorage.Default.SetAsync("access_token", result.AccessToken);
                await SecureStorage.Default.SetAsync("refresh_token", result.RefreshToken);
                var updatedIdentity = new ClaimsIdentity(ParseClaimsFromJwt(result.AccessToken), "jwt");
                var user = new ClaimsPrincipal(updatedIdentity);
                return new AuthenticationState(user);
            }
            else
            {
                // A rejected refresh gives an anonymous state and leaves the stored tokens
                // unchanged.
                return new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity()));
            }
        }
        catch (Exception ex)
        {
            System.Console.WriteLine(ex.Message);
            // Rethrown to GetAuthenticationStateAsync, whose catch returns the state built before
            // the refresh.
            throw;
        }
        finally
        {
            _httpClient?.Dispose();
        }
    }

    public static IEnumerable<Claim> ParseClaimsFromJwt(string jwt)
    {
        var payload = jwt.Split('.')[1];
        var jsonBytes = ParseBase64WithoutPadding(payload);
        var keyValuePairs = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, object>>(jsonBytes);
        // Values deserialize as JsonElement, whose ToString gives the raw text, so a numeric exp
        // becomes its digits and an array claim becomes one claim holding the array's JSON text.
        return keyValuePairs!.Select(kvp => new Claim(kvp.Key, kvp.Value.ToString()!));
    }

    private static byte[] ParseBase64WithoutPadding(string base64)
    {
        base64 = base64.Replace('-', '+').Replace('_', '/');
        // Base64url omits padding, so it is restored here: a 22-character payload (22 % 4 = 2)
        // gains "==" to reach 24. A remainder of 1 is left as is, and FromBase64String then throws
        // FormatException.
        switch (base64.Length % 4)
        {
            case 2:
                base64 += "==";
                break;
            case 3:
                base64 += "=";
                break;
        }
        return Convert.FromBase64String(base64);
    }
}
