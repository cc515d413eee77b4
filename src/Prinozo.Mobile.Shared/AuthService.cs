/*
 * Handles sign-in against the API and keeps the resulting session on the device. LoginAsync posts
 * credentials, then puts the username, both tokens and the password in secure storage. It also
 * writes the username and the reported expiry to preferences and sets the bearer header on the
 * shared HttpClient. EnsureValidTokenAsync compares that stored expiry with the clock and either
 * re-applies the header or calls RefreshTokenAsync, and GetUserProfileAsync calls it before each
 * profile request. The username lives in a memory field, in preferences and in secure storage,
 * read in that order. TryAutoLoginAsync replays LoginAsync with the stored username and password.
 */
using Microsoft.Extensions.Http;
using Microsoft.Maui.Storage;
using Prinozo.DataModels.Dto;
using Prinozo.DataModels.Auth;
using System.Net.Http.Headers;
using System.Net.Http.Json;

namespace Prinozo.Mobile.Shared;

public class AuthService : IAuthService
{
    private readonly HttpClient _httpClient;
    private readonly ISecureStorage _secureStorage;
    private readonly IPreferences _preferences;
    /// <summary>
    /// In-memory copy of the username, checked before preferences and secure storage and cleared by
    /// LogoutAsync.
    /// </summary>
    private string _cachedUsername = string.Empty;

    public AuthService(HttpClient httpClient, ISecureStorage secureStorage, IPreferences preferences)
    {
        _httpClient = httpClient;
        _secureStorage = secureStorage;
        _preferences = preferences;
        // Seeded from preferences so GetCurrentUsernameAsync can answer right after construction
        // without reading secure storage.
        _cachedUsername = _preferences.Get("currentUsername", string.Empty);
    }

    public async Task<(bool Success, string ErrorMessage)> LoginAsync(string username, string password)
    {
        try
        {
            var response = await _httpClient.PostAsJsonAsync("api/authenticate/login", new { username, password });
            
            if (!response.IsSuccessStatusCode)
            {
                // This text is kept for statuses not handled below, such as 403 or 404, and for a
                // 401 whose body doesn't yield a usable field.
                string errorMessage = "Invalid username or password";
                
                if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    try
                    {
                        // Any failure to read or parse the body, including a body that isn't a
                        // JSON object, is swallowed by the empty catch, leaving the default text.
                        var errorContent = await response.Content.ReadAsStringAsync();
                        if (!string.IsNullOrEmpty(errorContent))
                        {
                            var errorJson = System.Text.Json.JsonSerializer.Deserialize<System.Text.Json.JsonElement>(errorContent);
                            
                            // ErrorCode is tried first; if it is present but isn't
                            // EmailNotVerified, the default text stays and Message is never read,
                            // because that branch is an else.
                            if (errorJson.TryGetProperty("ErrorCode", out var errorCode))
                            {
                                if (errorCode.GetString() == "EmailNotVerified")
                                {
                                    errorMessage = "Email not verified. Please check your email and verify your account.";
                                }
                            }
                            else if (errorJson.TryGetProperty("Message", out var message))
                            {
                                var messageText = message.GetString();
                                if (!string.IsNullOrEmpty(messageText))
                                {
                                    errorMessage = messageText;
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.BadRequest)
                {
                    errorMessage = "Invalid request. Please check your username and password.";
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.InternalServerError)
                {
                    errorMessage = "Server error. Please try again later.";
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.RequestTimeout)
                {
                    errorMessage = "Request timed out. Please check your connection and try again.";
                }
                return (false, errorMessage);
            }

            // A success status whose body deserializes to null is reported as a failure; a JSON
            // error here instead reaches the general catch.
            var result = await response.Content.ReadFromJsonAsync<TokenResponse>();
            if (result == null)
            {
                return (false, "Invalid response from server");
            }
            // The username is recorded in memory and preferences before the secure-storage writes,
            // so if one of those writes throws, login reports failure while the username stays
            // recorded.
            _cachedUsername = username;
            _preferences.Set("currentUsername", username);
            
            // The four writes run concurrently; the stored password is what TryAutoLoginAsync
            // later replays.
            await Task.WhenAll(
                _secureStorage.SetAsync("username", username),
                _secureStorage.SetAsync("access_token", result.Token),
                _secureStorage.SetAsync("refresh_token", result.RefreshToken),
                _secureStorage.SetAsync("stored_password", password)
            );

            // Written in round-trip "O" format, which EnsureValidTokenAsync parses back; the
            // expiry is taken from the response, not decoded from the token.
            _preferences.Set("tokenExpiry", result.utcExp.ToString("O"));
            SetAuthorizationHeader(result.Token);

            return (true, string.Empty);
        }
        catch (HttpRequestException)
        {
            return (false, "Network error: Please check your connection and try again.");
        }
        catch (TaskCanceledException)
        {
            // HttpClient reports its own timeout as a TaskCanceledException, so timeouts land here
            // rather than in the general catch.
            return (false, "Request timed out. Please try again.");
        }
        catch (Exception ex)
        {
            return (false, $"Login failed: {ex.Message}");
        }
    }

    public async Task LogoutAsync()
    {
        // Memory, preferences and the header are cleared synchronously first, so they are reset
        // even if the secure-storage removals below fail.
        _cachedUsername = string.Empty;
        _preferences.Remove("tokenExpiry");
        _preferences.Remove("currentUsername");
        _httpClient.DefaultRequestHeaders.Authorization = null;
        
        try
        {
            // Remove is synchronous, so each call is wrapped in Task.Run to run them together; any
            // exception from them is swallowed.
            await Task.WhenAll(
                Task.Run(() => _secureStorage.Remove("access_token")),
                Task.Run(() => _secureStorage.Remove("refresh_token")),
                Task.Run(() => _secureStorage.Remove("username")),
                Task.Run(() => _secureStorage.Remove("stored_password"))
            );
        }
        catch
        {
        }
    }

    /// <summary>
    /// Drops only the tokens, expiry and header; the username and stored password remain, so
    /// GetCurrentUsernameAsync and TryAutoLoginAsync still work afterwards.
    /// </summary>
    public async Task ClearTokensOnlyAsync()
    {
        _preferences.Remove("tokenExpiry");
        _httpClient.DefaultRequestHeaders.Authorization = null;
        
        try
        {
            await Task.WhenAll(
                Task.Run(() => _secureStorage.Remove("access_token")),
                Task.Run(() => _secureStorage.Remove("refresh_token"))
            );
        }
        catch
        {
        }
    }

    /// <summary>
    /// Returns the stored access token without checking its expiry, or an empty string when none is
    /// stored or storage throws.
    /// </summary>
    public async Task<string> GetTokenAsync()
    {
        try
        {
            var token = await _secureStorage.GetAsync("access_token");
            return token ?? string.Empty;
        }
        catch
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// The result is computed synchronously and wrapped with Task.FromResult.
    /// </summary>
    public Task<string> GetCurrentUsernameAsync()
    {
        if (!string.IsNullOrEmpty(_cachedUsername))
        {
            return Task.FromResult(_cachedUsername);
        }
        
        var username = _preferences.Get("currentUsername", string.Empty);
        if (!string.IsNullOrEmpty(username))
        {
            _cachedUsername = username;
            return Task.FromResult(username);
        }
        
        try
        {
            var secureStorageTask = _secureStorage.GetAsync("username");
            var timeoutTask = Task.Delay(500);
            
            // Blocks the calling thread for up to 500 ms; if the delay finishes first, an empty
            // string is returned, nothing is cached and the storage read's later result is
            // ignored.
            if (Task.WhenAny(secureStorageTask, timeoutTask).Result == secureStorageTask)
            {
                // If the read faulted, Result throws an AggregateException, which the catch turns
                // into an empty string.
                var result = secureStorageTask.Result ?? string.Empty;
                if (!string.IsNullOrEmpty(result))
                {
                    _cachedUsername = result;
                    _preferences.Set("currentUsername", result);
                }
                return Task.FromResult(result);
            }
            
            return Task.FromResult(string.Empty);
        }
        catch
        {
            return Task.FromResult(string.Empty);
        }
    }
    
    public async Task SetCurrentUsernameAsync(string username)
    {
        if (!string.IsNullOrEmpty(username))
        {
            _cachedUsername = username;
            _preferences.Set("currentUsername", username);
            
            // A secure-storage failure is swallowed; memory and preferences already hold the new
            // name.
            try
            {
                await _secureStorage.SetAsync("username", username);
            }
            catch
            {
            }
        }
    }

    public async Task<bool> RefreshTokenAsync()
    {
        try
        {
            // The access token may be null and is then sent as null; only a missing refresh token
            // stops the call.
            var accessToken = await _secureStorage.GetAsync("access_token");
            var refreshToken = await _secureStorage.GetAsync("refresh_token");

            if (string.IsNullOrEmpty(refreshToken))
            {
                return false;
            }

            var model = new { accessToken, refreshToken };
            var response = await _httpClient.PostAsJsonAsync("api/Authenticate/refresh-token", model);

            // A rejected refresh leaves the stored tokens, expiry and header as they were.
            if (!response.IsSuccessStatusCode)
            {
                return false;
            }

            var result = await response.Content.ReadFromJsonAsync<TokenResponse>();
            if (result == null)
            {
                return false;
            }

            // Only the tokens, expiry and header are renewed; the username and stored password are
            // untouched.
            await Task.WhenAll(
                _secureStorage.SetAsync("access_token", result.Token),
                _secureStorage.SetAsync("refresh_token", result.RefreshToken)
            );

            _preferences.Set("tokenExpiry", result.utcExp.ToString("O"));
            SetAuthorizationHeader(result.Token);

            return true;
        }
        catch
        {
            return false;
        }
    }

    public async Task<bool> EnsureValidTokenAsync()
    {
        try
        {
            var token = await _secureStorage.GetAsync("access_token");
            // The expiry comes from preferences written at login or refresh, not from the token's
            // own claims.
            var expiryString = _preferences.Get("tokenExpiry", string.Empty);

            if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(expiryString))
            {
                return false;
            }

            // AssumeUniversal treats a value without an offset as UTC and AdjustToUniversal
            // converts one with an offset, so the comparison with UtcNow is like for like. An
            // unparseable value returns false without a refresh.
            if (DateTime.TryParse(expiryString, System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal,
                    out DateTime expiry))
            {
                // An expiry equal to the current time already counts as expired.
                if (expiry <= DateTime.UtcNow)
                {
                    return await RefreshTokenAsync();
                }
                
                // The header is re-applied because a token loaded from storage, for example after
                // a restart, is not yet on the HttpClient.
                SetAuthorizationHeader(token);
                return true;
            }

            return false;
        }
        catch
        {
            return false;
        }
    }

    private void SetAuthorizationHeader(string token)
    {
        _httpClient.DefaultRequestHeaders.Authorization = 
            new AuthenticationHeaderValue("Bearer", token);
    }

    public async Task<UserProfileDto?> GetUserProfileAsync()
    {
        // Besides the check, this call leaves a current bearer header on the client, which the GET
        // below relies on.
        if (!await EnsureValidTokenAsync())
        {
            return null;
        }

        try
        {
            var response = await _httpClient.GetAsync("api/authenticate/profile");
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            var result = await response.Content.ReadFromJsonAsync<UserProfileDto>();
            return result;
        }
        catch
        {
            return null;
        }
    }
    
    /// <summary>
    /// Only the password is written; GetStoredCredentialsAsync pairs it with the "username" entry
    /// that LoginAsync or SetCurrentUsernameAsync writes.
    /// </summary>
    public async Task StoreCredentialsAsync(string username, string password)
    {
        try
        {
            await _secureStorage.SetAsync("stored_password", password);
        }
        catch
        {
        }
    }
    
    public async Task<(string Username, string Password)?> GetStoredCredentialsAsync()
    {
        try
        {
            var username = await _secureStorage.GetAsync("username");
            var password = await _secureStorage.GetAsync("stored_password");
            
            // Both values must be non-empty, otherwise there is nothing to replay.
            if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
            {
                return (username, password);
            }
            
            return null;
        }
        catch
        {
            return null;
        }
    }
    
    public async Task ClearStoredCredentialsAsync()
    {
        try
        {
            // Only the password is removed, so GetStoredCredentialsAsync then returns null while
            // the stored username remains.
            await Task.Run(() => _secureStorage.Remove("stored_password"));
        }
        catch
        {
        }
    }
    
    public async Task<bool> TryAutoLoginAsync()
    {
        try
        {
            var credentials = await GetStoredCredentialsAsync();
            if (credentials == null)
            {
                return false;
            }
            
            var (username, password) = credentials.Value;
            // A full login rewrites the stored tokens, username and password; the error text is
            // discarded.
            var (success, _) = await LoginAsync(username, password);
            return success;
        }
        catch
        {
            return false;
        }
    }
}
