using System.Diagnostics;
using System.Reflection;
using Microsoft.Extensions.Logging;
using Prinozo.POS.Salon.ViewModels.Base;

namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Reads the process's memory figures and logs them, once or on a timer. A steady rise in live
/// view models between logs points at view models that are never disposed, as does a rise in
/// handlers on the discovery services' events (the scan view models release theirs when disposed).
/// </summary>
public class MemoryMonitoringService : IMemoryMonitoringService
{
    private readonly ILogger<MemoryMonitoringService> _logger;
    private readonly object[] _eventSources;
    private Timer? _timer;

    public MemoryMonitoringService(ILogger<MemoryMonitoringService> logger, IPrinterDiscoveryService printerDiscovery, IPaxDiscoveryService paxDiscovery)
    {
        _logger = logger;
        _eventSources = new object[] { printerDiscovery, paxDiscovery };
    }

    public void LogMemoryUsage(string context = "")
    {
        var info = GetDetailedMemoryInfo();
        _logger.LogInformation("Memory {Context}: working set {WorkingSet:N0} KB, GC heap {GcTotal:N0} KB, GC {Gen0}/{Gen1}/{Gen2}, live view models {ViewModels}",
            context, info.WorkingSet / 1024, info.GcTotalMemory / 1024, info.Gen0Collections, info.Gen1Collections, info.Gen2Collections, info.ActiveViewModels);
    }

    public long GetCurrentMemoryUsage() => GC.GetTotalMemory(false);

    public void StartPeriodicMonitoring(TimeSpan interval)
    {
        StopPeriodicMonitoring();
        _timer = new Timer(_ => LogMemoryUsage("periodic"), null, TimeSpan.Zero, interval);
    }

    public void StopPeriodicMonitoring()
    {
        _timer?.Dispose();
        _timer = null;
    }

    public void ForceGarbageCollection()
    {
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
    }

    public MemoryInfo GetDetailedMemoryInfo()
    {
        using var process = Process.GetCurrentProcess();
        return new MemoryInfo
        {
            Timestamp = DateTime.Now,
            WorkingSet = process.WorkingSet64,
            PrivateMemory = process.PrivateMemorySize64,
            GcTotalMemory = GC.GetTotalMemory(false),
            Gen0Collections = GC.CollectionCount(0),
            Gen1Collections = GC.CollectionCount(1),
            Gen2Collections = GC.CollectionCount(2),
            ActiveViewModels = BaseDisposableViewModel.ActiveCount,
            ActiveSubscriptions = _eventSources.Sum(source => source.GetType().GetEvents().Sum(e => (source.GetType()
                .GetField(e.Name, BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(source) as Delegate)?.GetInvocationList().Length ?? 0))
        };
    }
}
