using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using CommunityToolkit.Maui.Views;
using Prinozo.POS.Salon.Models;
using Prinozo.POS.Salon.Services;
using Prinozo.POS.Salon.ViewModels;
using Xunit;

namespace Salon.Tests;

/// <summary>Update check, memory diagnostics, marketing campaigns and exception handling, against the API stand-in.</summary>
public sealed class AdminTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test and calls Dispose after it, so this harness, with
    /// its store and screen, lives for exactly one test.
    /// </summary>
    private readonly Salon _salon = new();

    /// <summary>Starts the salon; the backend says <paramref name="latestVersion"/> is the newest.</summary>
    private void Start(string? latestVersion)
    {
        lock (_salon.Store) _salon.Store["adminAppVersion"].Add(new JsonObject { ["version"] = latestVersion });
        _salon.Start();
    }

    public void Dispose() => _salon.Dispose();

    [Fact]
    public void S18_a_newer_version_is_offered_downloaded_and_handed_to_the_installer()
    {
        File.WriteAllText(Path.Combine(_salon.Downloads, "SalonG2.apk"), "package");
        Start("9.0.0");
        Assert.Contains("New Version Available", _salon.Shown);

        _salon.Do("tap Update Now");

        // Tapping Update Now closes the popup and passes the downloaded file, by name and size, to
        // whatever opens it.
        Assert.Empty(PopupExtensions.OpenPopups);
        Assert.Contains(_salon.Screen.Reports, r => r.StartsWith("opened ") && r.Contains("SalonG2.apk (7 bytes)"));
    }

    [Fact]
    public void A_failed_download_is_shown_and_nothing_is_installed()
    {
        // Downloads holds no SalonG2.apk in this test, so the download fails.
        Start("9.0.0");

        _salon.Do("tap Update Now");

        Assert.Contains("Failed to download update", _salon.Shown);
        Assert.DoesNotContain(_salon.Screen.Reports, r => r.StartsWith("opened "));
    }

    /// <summary>
    /// 1.0.1 counts as newer and so as an update, while 1.0.0 and a missing version do not. A popup
    /// is open only when an update is reported.
    /// </summary>
    [Theory]
    [InlineData("1.0.1", true)]
    [InlineData("1.0.0", false)]
    [InlineData(null, false)]
    public void Only_a_newer_server_version_is_an_update(string? latest, bool update)
    {
        Start(latest);
        Assert.Equal(update, Salon.Off(() => _salon.Service<IVersionService>().CheckForUpdatesAsync()));
        Assert.Equal(update, PopupExtensions.OpenPopups.Count == 1);
    }

    [Fact]
    public void Download_progress_rises_to_one()
    {
        // 300,000 zero bytes give a download long enough to report progress between start and end.
        File.WriteAllBytes(Path.Combine(_salon.Downloads, "big.apk"), new byte[300_000]);
        Start(null);
        var seen = new Progress();
        var path = Path.Combine(_salon.Downloads, "copy.apk");

        // The lambda returns 0 only so that the download, which has no result of its own, has a
        // value to hand back through Off.
        Salon.Off(async () => { await _salon.Service<IDownloadService>().DownloadFileAsync("downloads/big.apk", path, seen); return 0; });

        Assert.Equal(300_000, new FileInfo(path).Length);
        // At least one fraction strictly between 0 and 1 must appear, the sequence must never
        // decrease, and the last report must be exactly 1.
        Assert.Contains(seen.Values, p => p is > 0 and < 1);
        Assert.Equal(seen.Values.Order(), seen.Values);
        Assert.Equal(1, seen.Values[^1]);
    }

    [Fact]
    public void S19_memory_figures_refresh_after_a_forced_collection_and_monitoring_logs()
    {
        Start(null);
        _salon.Do("go //MemoryDiagnosticsPage");
        var figures = _salon.Model<MemoryDiagnosticsViewModel>();
        // The Gen2 count is taken before Force GC, so the increase can be asserted afterwards.
        var collections = figures.Gen2Collections;

        _salon.Do("tap Force GC", "tap Start Monitoring", "tap Stop Monitoring");

        Assert.True(figures.Gen2Collections > collections);
        Assert.Contains(_salon.Screen.Reports, r => r.Contains("Memory periodic"));

        var handlers = figures.ActiveSubscriptionsCount;
        var scan = _salon.Service<PrinterScanViewModel>(); // attaches ScanProgress, PrinterFound, SubnetScanRequest
        // The subscription figure is taken after each Refresh. It is three higher while the scan
        // model lives and returns to the earlier count once that model is disposed.
        _salon.Do("tap Refresh");
        Assert.Equal(handlers + 3, figures.ActiveSubscriptionsCount);
        scan.Dispose();
        _salon.Do("tap Refresh");
        Assert.Equal(handlers, figures.ActiveSubscriptionsCount);
    }

    [Fact]
    public void S20_campaigns_are_created_changed_launched_cancelled_and_deleted()
    {
        Start(null);
        var api = _salon.Service<ISalonApiService>();

        // One campaign goes through its whole life. Each step checks the Data it returns, and the
        // final fetch after deletion must fail with 404 in its message.
        var created = Salon.Off(() => api.CreateMarketingCampaignAsync(new CreateMarketingCampaignRequest { Name = "Summer nails" })).Data;
        Assert.Equal("Summer gel nails", Salon.Off(() => api.UpdateMarketingCampaignAsync(created.Id, new CreateMarketingCampaignRequest { Name = "Summer gel nails" })).Data.Name);
        Assert.True(Salon.Off(() => api.LaunchMarketingCampaignAsync(created.Id)).Data);
        Assert.Equal("Launched", Salon.Off(() => api.GetMarketingCampaignAsync(created.Id)).Data.Status);
        Assert.True(Salon.Off(() => api.CancelMarketingCampaignAsync(created.Id)).Data);
        Assert.Equal("Cancelled", Salon.Off(() => api.GetMarketingCampaignsAsync()).Data.Single(c => c.Id == created.Id).Status);
        Assert.True(Salon.Off(() => api.DeleteMarketingCampaignAsync(created.Id)).Data);

        var gone = Salon.Off(() => api.GetMarketingCampaignAsync(created.Id));
        Assert.False(gone.Success);
        Assert.Contains("404", gone.Message);
    }

    [Fact]
    public void The_campaign_list_is_cached_until_the_app_changes_a_campaign()
    {
        Start(null);
        var api = _salon.Service<ISalonApiService>();
        Assert.Single(Salon.Off(() => api.GetMarketingCampaignsAsync()).Data);

        // A campaign added straight to the backend store is not seen, because the list is served
        // from the cache.
        lock (_salon.Store) _salon.Store["adminCampaigns"].Add(new JsonObject { ["id"] = Guid.NewGuid(), ["name"] = "Made elsewhere" });
        Assert.Single(Salon.Off(() => api.GetMarketingCampaignsAsync()).Data);

        Salon.Off(() => api.CreateMarketingCampaignAsync(new CreateMarketingCampaignRequest { Name = "Autumn colours" }));
        // Creating a campaign through the API drops the cache. The next fetch therefore sees the
        // original, the external one and the new one: 3.
        Assert.Equal(3, Salon.Off(() => api.GetMarketingCampaignsAsync()).Data.Count);
    }

    [Fact]
    public void S22_an_unobserved_task_failure_is_logged_and_shown()
    {
        Start(null);

        // The failed task is dropped without being observed. A collection and the pending
        // finalizers let the runtime raise its unobserved-task event before the screen is checked
        // for the log and alert.
        LoseFailedTask("the printer went away");
        GC.Collect();
        GC.WaitForPendingFinalizers();
        _salon.Do("show");

        Assert.Contains(_salon.Screen.Reports, r => r.StartsWith("log Error: Unobserved Task Exception") && r.Contains("the printer went away"));
        Assert.Contains("--- alert: Error ---", _salon.Shown);
    }

    /// <summary>
    /// NoInlining keeps the task inside its own frame, so the test method holds no reference that
    /// would keep it alive through the collection.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void LoseFailedTask(string message) => Task.FromException(new InvalidOperationException(message));

    /// <summary>
    /// Records each reported value in the order it arrives, so the test can check both the sequence
    /// and the last value.
    /// </summary>
    private sealed class Progress : IProgress<double>
    {
        public List<double> Values { get; } = new();
        public void Report(double value) => Values.Add(value);
    }
}
