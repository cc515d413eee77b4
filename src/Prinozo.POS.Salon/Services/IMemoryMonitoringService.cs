using System;

namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Service for monitoring memory usage and detecting memory leaks
/// </summary>
public interface IMemoryMonitoringService
{
    /// <summary>
    /// Logs current memory usage and performs leak detection
    /// </summary>
    void LogMemoryUsage(string context = "");

    /// <summary>
    /// Gets current memory usage in bytes
    /// </summary>
    long GetCurrentMemoryUsage();

    /// <summary>
    /// Starts periodic memory monitoring
    /// </summary>
    void StartPeriodicMonitoring(TimeSpan interval);

    /// <summary>
    /// Stops periodic memory monitoring
    /// </summary>
    void StopPeriodicMonitoring();

    /// <summary>
    /// Forces garbage collection to free up memory
    /// </summary>
    void ForceGarbageCollection();

    /// <summary>
    /// Gets detailed memory information
    /// </summary>
    MemoryInfo GetDetailedMemoryInfo();
}
