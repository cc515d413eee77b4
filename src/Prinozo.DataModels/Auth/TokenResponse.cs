namespace Prinozo.DataModels.Auth
{
    /// <summary>
    /// What the login and refresh routes answer: the access token, the refresh token and the
    /// access token's expiry in UTC.
    /// </summary>
    public class TokenResponse
    {
        public string Token { get; set; } = string.Empty;
        public string RefreshToken { get; set; } = string.Empty;
        public DateTime utcExp { get; set; }
    }
}
