/*
 * Contract for signing in, keeping and refreshing tokens, tracking the current username and
 * storing credentials for automatic re-login; AuthService implements it and TokenService consumes
 * it.
 */
using Prinozo.DataModels.Dto;

namespace Prinozo.Mobile.Shared;

public interface IAuthService
{
    Task<(bool Success, string ErrorMessage)> LoginAsync(string username, string password);
    Task<UserProfileDto?> GetUserProfileAsync();
    Task<bool> RefreshTokenAsync();
    Task LogoutAsync();
    Task ClearTokensOnlyAsync();
    Task<bool> EnsureValidTokenAsync();
    Task<string> GetCurrentUsernameAsync();
    Task SetCurrentUsernameAsync(string username);
    Task<string> GetTokenAsync();
    Task StoreCredentialsAsync(string username, string password);
    Task<(string Username, string Password)?> GetStoredCredentialsAsync();
    Task ClearStoredCredentialsAsync();
    Task<bool> TryAutoLoginAsync();
}
