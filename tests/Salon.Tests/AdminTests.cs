using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using BackendApi;
using CommunityToolkit.Maui.Views;
using MauiHost;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Prinozo.Mobile.Shared;
using Prinozo.POS.Salon.Models;
using Prinozo.POS.Salon.Services;
using Prinozo.POS.Salon.ViewModels;
using Xunit;

namespace Salon.Tests;

/// <summary>Update check, memory diagnostics, marketing campaigns and exception handling, against the API stand-in.</summary>
public sealed class AdminTests : IDisposable
{
    private readonly string _downloads = Directory.CreateTempSubdirectory("salon-downloads-").FullName;
    private readonly WebApplicationFactory<Program> _api;
    private readonly Screen _screen = new() { Quiet = TimeSpan.FromMilliseconds(150) };

    public AdminTests()
    {
        _api = new WebApplicationFactory<Program>().WithWebHostBuilder(web => web
            .UseSetting("downloads", _downloads)
            .ConfigureLogging(logging => logging.ClearProviders()));
    }

    /// <summary>Starts the salon in the host stand-in; the backend says <paramref name="latestVersion"/> is the newest.</summary>
    private void Start(string? latestVersion)
    {
        var store = _api.Services.GetRequiredService<Store>();
        lock (store)
        {
            store["adminAppVersion"].Clear();
            store["adminAppVersion"].Add(new JsonObject { ["version"] = latestVersion });
        }
        PopupExtensions.OpenPopups.Clear();
        _screen.Preferences.Set("ApiBaseUrl", "http://localhost/");
        _screen.Preferences.Set("SalonApiEndpoint", "http://localhost/api");
        _screen.Start(Prinozo.POS.Salon.MauiProgram.CreateMauiApp, services => services
            .AddHttpClient(SharedConstants.HttpClientName).ConfigurePrimaryHttpMessageHandler(() => _api.Server.CreateHandler()));
        _screen.Loop.RunUntilQuiet(_screen.Quiet);
    }

    private void Do(string line) => Assert.Null(_screen.Do(line));

    private T Service<T>() where T : notnull => _screen.Services.GetRequiredService<T>();

    /// <summary>Waits for a call made off the app's UI thread (the test thread is that thread).</summary>
    private static T Off<T>(Func<Task<T>> call) => Task.Run(call).GetAwaiter().GetResult();

    public void Dispose() => _api.Dispose();

    [Fact]
    public void S18_a_newer_version_is_offered_downloaded_and_handed_to_the_installer()
    {
        File.WriteAllText(Path.Combine(_downloads, "SalonG2.apk"), "package");
        Start("9.0.0");
        Assert.Contains("New Version Available", _screen.Render());

        Do("tap Update Now");

        Assert.Empty(PopupExtensions.OpenPopups);
        Assert.Contains(_screen.Reports, r => r.StartsWith("opened ") && r.Contains("SalonG2.apk (7 bytes)"));
    }

    [Fact]
    public void A_failed_download_is_shown_and_nothing_is_installed()
    {
        Start("9.0.0");

        Do("tap Update Now");

        Assert.Contains("Failed to download update", _screen.Render());
        Assert.DoesNotContain(_screen.Reports, r => r.StartsWith("opened "));
    }

    [Theory]
    [InlineData("1.0.1", true)]
    [InlineData("1.0.0", false)]
    [InlineData("0.9.9", false)]
    [InlineData(null, false)]
    public void Only_a_newer_server_version_is_an_update(string? latest, bool update)
    {
        Start(latest);
        Assert.Equal(update, Off(() => Service<IVersionService>().CheckForUpdatesAsync()));
        Assert.Equal(update, PopupExtensions.OpenPopups.Count == 1);
    }

    [Fact]
    public void Download_progress_rises_to_one()
    {
        File.WriteAllBytes(Path.Combine(_downloads, "big.apk"), new byte[300_000]);
        Start(null);
        var seen = new Progress();
        var path = Path.Combine(_downloads, "copy.apk");

        Off(async () => { await Service<IDownloadService>().DownloadFileAsync("downloads/big.apk", path, seen); return 0; });

        Assert.Equal(300_000, new FileInfo(path).Length);
        Assert.Contains(seen.Values, p => p is > 0 and < 1);
        Assert.Equal(seen.Values.Order(), seen.Values);
        Assert.Equal(1, seen.Values[^1]);
    }

    [Fact]
    public void S19_memory_figures_refresh_after_a_forced_collection_and_monitoring_logs()
    {
        Start(null);
        Do("go //MemoryDiagnosticsPage");
        var figures = Assert.IsType<MemoryDiagnosticsViewModel>(_screen.CurrentPage.BindingContext);
        var collections = figures.Gen2Collections;

        Do("tap Force GC");
        Do("tap Start Monitoring");
        Do("tap Stop Monitoring");

        Assert.True(figures.Gen2Collections > collections);
        Assert.Contains(_screen.Reports, r => r.Contains("Memory periodic"));

        var handlers = figures.ActiveSubscriptionsCount;
        var scan = Service<PrinterScanViewModel>(); // attaches ScanProgress, PrinterFound, SubnetScanRequest
        Do("tap Refresh");
        Assert.Equal(handlers + 3, figures.ActiveSubscriptionsCount);
        scan.Dispose();
        Do("tap Refresh");
        Assert.Equal(handlers, figures.ActiveSubscriptionsCount);
    }

    [Fact]
    public void S20_campaigns_are_created_changed_launched_cancelled_and_deleted()
    {
        Start(null);
        var api = Service<ISalonApiService>();

        var created = Off(() => api.CreateMarketingCampaignAsync(new CreateMarketingCampaignRequest { Name = "Summer nails" })).Data;
        Assert.Equal("Summer gel nails", Off(() => api.UpdateMarketingCampaignAsync(created.Id, new CreateMarketingCampaignRequest { Name = "Summer gel nails" })).Data.Name);
        Assert.True(Off(() => api.LaunchMarketingCampaignAsync(created.Id)).Data);
        Assert.Equal("Launched", Off(() => api.GetMarketingCampaignAsync(created.Id)).Data.Status);
        Assert.True(Off(() => api.CancelMarketingCampaignAsync(created.Id)).Data);
        Assert.Equal("Cancelled", Off(() => api.GetMarketingCampaignsAsync()).Data.Single(c => c.Id == created.Id).Status);
        Assert.True(Off(() => api.DeleteMarketingCampaignAsync(created.Id)).Data);

        var gone = Off(() => api.GetMarketingCampaignAsync(created.Id));
        Assert.False(gone.Success);
        Assert.Contains("404", gone.Message);
    }

    [Fact]
    public void The_campaign_list_is_cached_until_the_app_changes_a_campaign()
    {
        Start(null);
        var api = Service<ISalonApiService>();
        var store = _api.Services.GetRequiredService<Store>();
        Assert.Single(Off(() => api.GetMarketingCampaignsAsync()).Data);

        lock (store) store["adminCampaigns"].Add(new JsonObject { ["id"] = Guid.NewGuid(), ["name"] = "Made elsewhere" });
        Assert.Single(Off(() => api.GetMarketingCampaignsAsync()).Data);

        Off(() => api.CreateMarketingCampaignAsync(new CreateMarketingCampaignRequest { Name = "Autumn colours" }));
        Assert.Equal(3, Off(() => api.GetMarketingCampaignsAsync()).Data.Count);
    }

    [Fact]
    public void S22_an_unobserved_task_failure_is_logged_and_shown()
    {
        Start(null);

        LoseFailedTask("the printer went away");
        GC.Collect();
        GC.WaitForPendingFinalizers();
        _screen.Loop.RunUntilQuiet(_screen.Quiet);

        Assert.Contains(_screen.Reports, r => r.StartsWith("log Error: Unobserved Task Exception") && r.Contains("the printer went away"));
        Assert.Contains("--- alert: Error ---", _screen.Render());
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void LoseFailedTask(string message) => Task.FromException(new InvalidOperationException(message));

    private sealed class Progress : IProgress<double>
    {
        public List<double> Values { get; } = new();
        public void Report(double value) => Values.Add(value);
    }
}
