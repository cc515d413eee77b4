/*
 * Decides whether the stored access token is usable by decoding it and comparing its expiry with
 * the current UTC time. When the token has expired, it falls back to
 * IAuthService.RefreshTokenAsync, which writes new tokens back to the same storage.
 */
using System.IdentityModel.Tokens.Jwt;
using Microsoft.Maui.Storage;

namespace Prinozo.Mobile.Shared;

public class TokenService : ITokenService
{
    private readonly ISecureStorage _secureStorage;
    private readonly IAuthService _authService;

    public TokenService(ISecureStorage secureStorage, IAuthService authService)
    {
        _secureStorage = secureStorage;
        _authService = authService;
    }

    public bool IsTokenValid(string accessToken)
    {
        if (string.IsNullOrEmpty(accessToken))
        {
            return false;
        }

        var handler = new JwtSecurityTokenHandler();
        try
        {
            // ReadJwtToken only decodes the token, so anything that isn't a well-formed JWT throws
            // and is treated as invalid.
            var jwtToken = handler.ReadJwtToken(accessToken);
            return jwtToken.ValidTo > DateTime.UtcNow;
        }
        catch
        {
            return false;
        }
    }

    public async Task<bool> HasValidTokens()
    {
        var accessToken = await _secureStorage.GetAsync("access_token");
        
        if (IsTokenValid(accessToken))
        {
            return true;
        }

        try
        {
            return await _authService.RefreshTokenAsync();
        }
        catch
        {
            return false;
        }
    }

    public async Task<string?> GetValidAccessToken()
    {
        var accessToken = await _secureStorage.GetAsync("access_token");
        
        if (IsTokenValid(accessToken))
        {
            return accessToken;
        }

        var refreshToken = await _secureStorage.GetAsync("refresh_token");
        // The refresh token must itself decode as an unexpired JWT; otherwise null is returned
        // without attempting a refresh.
        if (!IsTokenValid(refreshToken))
        {
            return null;
        }

        try
        {
            var refreshSuccess = await _authService.RefreshTokenAsync();
            if (refreshSuccess)
            {
                // Storage is read again because RefreshTokenAsync saves the new token there rather
                // than returning it.
                return await _secureStorage.GetAsync("access_token");
            }
        }
        catch
        {
        }

        return null;
    }
}
