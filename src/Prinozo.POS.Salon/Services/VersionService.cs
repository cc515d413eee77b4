/*
 * Decides whether a newer app build is published and, when asked, downloads and installs it. The
 * current version comes from the running assembly, and the latest comes from a settings endpoint
 * whose path starts with a store name kept in preferences. CheckForUpdatesAsync compares the two.
 * DownloadAndInstallUpdateAsync writes an APK into the cache directory through the download
 * service, then passes that same path back to it for installation. A failed version lookup is
 * logged and returned as an empty string, while download or install failures are logged and
 * rethrown wrapped.
 */
using System.Net.Http.Json;
using System.Reflection;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;

namespace Prinozo.POS.Salon.Services
{
    public class VersionService : IVersionService
    {
        private readonly HttpClient _httpClient;
        private readonly ILogger<VersionService> _logger;
        private readonly IDownloadService _downloadService;
        private readonly INavigationService _navigationService;

        public VersionService(
            HttpClient httpClient,
            ILogger<VersionService> logger,
            IDownloadService downloadService,
            INavigationService navigationService)
        {
            _httpClient = httpClient;
            _logger = logger;
            _downloadService = downloadService;
            _navigationService = navigationService;
        }

        public Task<string> GetCurrentAppVersionAsync()
        {
            // Get version from assembly
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            return Task.FromResult($"{version.Major}.{version.Minor}.{version.Build}");
        }

        public async Task<string> GetLatestAppVersionAsync()
        {
            try
            {
                // The store name, "demosalon" by default, is the first path segment, giving a
                // relative request such as "demosalon/api/Setting/GetAppVersion".
                var response = await _httpClient.GetAsync($"{Preferences.Default.Get("AppVersionStoreName", "demosalon")}/api/Setting/GetAppVersion");
                if (response.IsSuccessStatusCode)
                {
                    var versionInfo = JsonConvert.DeserializeObject<VersionInfo>(await response.Content.ReadAsStringAsync());
                    // A null body or a missing Version gives the same empty string as any other
                    // failure, so callers need only one check.
                    return versionInfo?.Version ?? string.Empty;
                }
                _logger.LogError("Failed to get latest version: {StatusCode}", response.StatusCode);
                return string.Empty;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting latest version");
                return string.Empty;
            }
        }

        public async Task<bool> CheckForUpdatesAsync()
        {
            var currentVersion = await GetCurrentAppVersionAsync();
            var latestVersion = await GetLatestAppVersionAsync();

            // An empty latest version means the lookup failed, and that is reported as no update
            // rather than as an error.
            if (string.IsNullOrEmpty(latestVersion))
                return false;

            // System.Version compares each part as a number, so "2.10.0" is greater than "2.9.0"
            // even though an ordinal string compare would say otherwise.
            return Version.Parse(latestVersion) > Version.Parse(currentVersion);
        }

        public async Task DownloadAndInstallUpdateAsync()
        {
            try
            {
                var downloadUrl = Preferences.Default.Get("UpdateDownloadUrl", "downloads/SalonG2.apk");
                var downloadPath = Path.Combine(FileSystem.CacheDirectory, "SalonG2.apk");
                _logger.LogInformation("Starting download from {Url} to {Path}", downloadUrl, downloadPath);
                
                // Ensure directory exists
                Directory.CreateDirectory(Path.GetDirectoryName(downloadPath));
                
                // Delete existing file if it exists
                if (File.Exists(downloadPath))
                {
                    File.Delete(downloadPath);
                    _logger.LogInformation("Deleted existing APK file");
                }
                
                // Create progress reporter
                var progress = new Progress<double>(percent => 
                {
                    // Log every 10% increment
                    if (Math.Round(percent * 100) % 10 == 0)
                    {
                        _logger.LogInformation("Download progress: {Progress}%", Math.Round(percent * 100));
                    }
                });
                
                // Download with progress reporting
                await _downloadService.DownloadFileAsync(downloadUrl, downloadPath, progress);
                
                _logger.LogInformation("Download completed successfully");
                
                // Install the APK directly
                _logger.LogInformation("Starting APK installation");
                // This runs only after the awaited download has finished, and it uses the same
                // cache path the download wrote to.
                await _downloadService.InstallApkAsync(downloadPath);
                _logger.LogInformation("APK installation started");
            }
            catch (HttpRequestException httpEx)
            {
                _logger.LogError(httpEx, "HTTP error downloading update: {StatusCode}, {Message}", 
                    httpEx.StatusCode, httpEx.Message);
                // This catch is listed before the general one because it is more specific. An
                // exception thrown here leaves the try statement and is not caught again by the
                // catch below.
                throw new Exception($"Failed to download update: {httpEx.Message}", httpEx);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error downloading and installing update");
                // The original exception is kept as InnerException, and its message is folded into
                // the new one.
                throw new Exception($"Update failed: {ex.Message}", ex);
            }
        }
    }

    /// <summary>
    /// Newtonsoft fills this from the response JSON and matches the Version property name
    /// case-insensitively by default.
    /// </summary>
    public class VersionInfo
    {
        public string Version { get; set; }
    }
}
