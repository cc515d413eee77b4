namespace Prinozo.POS.Salon.Services
{
    /// <summary>
    /// Service for handling time zone conversions
    /// </summary>
    public interface ITimeZoneService
    {
        /// <summary>
        /// Gets the current time zone identifier for the client
        /// </summary>
        string GetClientTimeZoneId();

        /// <summary>
        /// Sets the current time zone identifier for the client
        /// </summary>
        void SetClientTimeZoneId(string timeZoneId);

        /// <summary>
        /// Converts a UTC time to the client's local time
        /// </summary>
        DateTime ConvertToClientTime(DateTime utcTime);

        /// <summary>
        /// Converts a client time to UTC
        /// </summary>
        DateTime ConvertToUtc(DateTime clientTime);

        /// <summary>
        /// Converts a nullable UTC time to nullable client time
        /// </summary>
        DateTime? ConvertToClientTime(DateTime? utcTime);

        /// <summary>
        /// Converts a nullable client time to nullable UTC time
        /// </summary>
        DateTime? ConvertToUtc(DateTime? clientTime);

        /// <summary>
        /// Gets all available time zone identifiers
        /// </summary>
        IEnumerable<string> GetAvailableTimeZones();

        /// <summary>
        /// Gets the current UTC time
        /// </summary>
        DateTime GetUtcNow();

        /// <summary>
        /// Gets the current time in the client's time zone
        /// </summary>
        DateTime GetClientNow();

        /// <summary>
        /// Gets the current local time
        /// </summary>
        DateTime GetLocalTime();

        /// <summary>
        /// Converts a UTC time to local time
        /// </summary>
        DateTime ConvertToLocalTime(DateTime utcTime);
    }
}
