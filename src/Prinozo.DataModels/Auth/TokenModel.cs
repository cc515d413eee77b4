namespace Prinozo.DataModels.Auth
{
    /// <summary>
    /// The token pair sent to and returned by the refresh-token route.
    /// </summary>
    public class TokenModel
    {
        public string? AccessToken { get; set; }
        public string? RefreshToken { get; set; }
    }
}
