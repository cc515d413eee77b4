namespace Prinozo.POS.Salon.Services
{
    /// <summary>
    /// Service for checking app version and managing updates
    /// </summary>
    public interface IVersionService
    {
        /// <summary>
        /// Gets the current installed app version
        /// </summary>
        /// <returns>Current app version string (e.g., "1.0.0.1")</returns>
        Task<string> GetCurrentAppVersionAsync();

        /// <summary>
        /// Gets the latest available app version from the server
        /// </summary>
        /// <returns>Latest app version string</returns>
        Task<string> GetLatestAppVersionAsync();

        /// <summary>
        /// Checks if an app update is available
        /// </summary>
        Task<bool> CheckForUpdatesAsync();

        /// <summary>
        /// Downloads and installs the latest app version
        /// </summary>
        /// <returns>Task representing the async operation</returns>
        Task DownloadAndInstallUpdateAsync();
    }
}
