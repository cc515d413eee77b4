/*
 * Holds values only: every member is a settable auto-property with no checks or computation, so
 * the code that fills it decides the units and what each count means.
 */
namespace Prinozo.POS.Salon.Models;

/// <summary>A snapshot of the process's memory and garbage collection counts.</summary>
public class MemoryInfo
{
    public DateTime Timestamp { get; set; }
    public long WorkingSet { get; set; }
    public long PrivateMemory { get; set; }
    public long GcTotalMemory { get; set; }
    public int Gen0Collections { get; set; }
    public int Gen1Collections { get; set; }
    public int Gen2Collections { get; set; }
    public int ActiveViewModels { get; set; }
    public int ActiveSubscriptions { get; set; }
}
