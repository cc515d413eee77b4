/*
 * Declares JWT expiry checks and retrieval of a usable access token.
 */
namespace Prinozo.Mobile.Shared;

public interface ITokenService
{
    bool IsTokenValid(string token);
    Task<bool> HasValidTokens();
    Task<string?> GetValidAccessToken();
}
