namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Downloads a file with progress (0 to 1) and hands a downloaded installer to the system to open.
/// </summary>
public class DownloadService : IDownloadService
{
    private readonly HttpClient _httpClient;

    public DownloadService(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public async Task DownloadFileAsync(string url, string destinationPath, IProgress<double> progress)
    {
        using var response = await _httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
        response.EnsureSuccessStatusCode();
        var total = response.Content.Headers.ContentLength ?? -1;
        await using var source = await response.Content.ReadAsStreamAsync();
        await using var target = File.Create(destinationPath);
        var buffer = new byte[81920];
        long done = 0;
        int read;
        while ((read = await source.ReadAsync(buffer)) > 0)
        {
            await target.WriteAsync(buffer.AsMemory(0, read));
            done += read;
            if (total > 0)
                progress?.Report((double)done / total);
        }
        if (total <= 0)
            progress?.Report(1);
    }

    public Task InstallApkAsync(string apkPath) =>
        Launcher.Default.OpenAsync(new OpenFileRequest("Install update", new ReadOnlyFile(apkPath)));
}
