/*
 * Shows a snapshot from IMemoryMonitoringService, taken when the model is created and again on
 * each Refresh. It also lets the user force a collection and start or stop the service's periodic
 * monitoring every minute. The shown figures change only when Refresh runs.
 */
namespace Prinozo.POS.Salon.ViewModels;

/// <summary>Shows the memory figures of IMemoryMonitoringService and starts/stops its periodic log.</summary>
public partial class MemoryDiagnosticsViewModel : ObservableObject
{
    private readonly IMemoryMonitoringService _memoryMonitoringService;

    [ObservableProperty] private long workingSetKB;
    [ObservableProperty] private long privateMemoryKB;
    [ObservableProperty] private long gcTotalMemoryKB;
    [ObservableProperty] private DateTime lastUpdated;
    [ObservableProperty] private int gen0Collections;
    [ObservableProperty] private int gen1Collections;
    [ObservableProperty] private int gen2Collections;
    [ObservableProperty] private int activeViewModelsCount;
    [ObservableProperty] private int activeSubscriptionsCount;

    public MemoryDiagnosticsViewModel(IMemoryMonitoringService memoryMonitoringService)
    {
        _memoryMonitoringService = memoryMonitoringService;
        Refresh();
    }

    [RelayCommand]
    private void Refresh()
    {
        var info = _memoryMonitoringService.GetDetailedMemoryInfo();
        // The figures are divided by 1024 with integer division, so 1,535 becomes 1.
        WorkingSetKB = info.WorkingSet / 1024;
        PrivateMemoryKB = info.PrivateMemory / 1024;
        GcTotalMemoryKB = info.GcTotalMemory / 1024;
        LastUpdated = info.Timestamp;
        Gen0Collections = info.Gen0Collections;
        Gen1Collections = info.Gen1Collections;
        Gen2Collections = info.Gen2Collections;
        ActiveViewModelsCount = info.ActiveViewModels;
        ActiveSubscriptionsCount = info.ActiveSubscriptions;
    }

    [RelayCommand]
    private void ForceGC()
    {
        // Refreshed right after so the shown figures include the effect of the collection.
        _memoryMonitoringService.ForceGarbageCollection();
        Refresh();
    }

    [RelayCommand]
    private void StartMonitoring() => _memoryMonitoringService.StartPeriodicMonitoring(TimeSpan.FromMinutes(1));

    [RelayCommand]
    private void StopMonitoring() => _memoryMonitoringService.StopPeriodicMonitoring();
}
