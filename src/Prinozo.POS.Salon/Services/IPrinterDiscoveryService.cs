using Prinozo.POS.Salon.Models;

namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Finds network printers and prints test pages so staff can tell them apart.
/// </summary>
public interface IPrinterDiscoveryService
{
    /// <summary>
    /// Discovers network printers on the local network
    /// </summary>
    /// <param name="cancellationToken">Cancellation token for long-running operations</param>
    /// <returns>List of discovered printers</returns>
    Task<List<DiscoveredPrinter>> DiscoverPrintersAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Discovers printers with interactive progress dialog
    /// </summary>
    /// <param name="cancellationToken">Cancellation token for long-running operations</param>
    /// <returns>Selected printer or null if cancelled</returns>
    Task<DiscoveredPrinter?> DiscoverPrintersInteractiveAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Prints test pages to all discovered printers to help identify them
    /// </summary>
    /// <param name="printers">List of printers to print test pages to</param>
    /// <param name="cancellationToken">Cancellation token for long-running operations</param>
    /// <returns>Number of test pages printed successfully</returns>
    Task<int> PrintTestPagesToAllPrintersAsync(List<DiscoveredPrinter> printers, CancellationToken cancellationToken = default);

    /// <summary>
    /// Prints a test page to a specific printer
    /// </summary>
    /// <param name="printer">Printer to print test page to</param>
    /// <param name="cancellationToken">Cancellation token for the print operation</param>
    /// <returns>True if test page was printed successfully</returns>
    Task<bool> PrintTestPageAsync(DiscoveredPrinter printer, CancellationToken cancellationToken = default);

    /// <summary>
    /// ScanProgress and PrinterFound fire during discovery. SubnetScanRequest is raised to ask the
    /// listener for the subnet to scan, matching the terminal discovery service.
    /// </summary>
    event EventHandler<ScanProgressEventArgs> ScanProgress;
    event EventHandler<PrinterFoundEventArgs> PrinterFound;
    event EventHandler<SubnetScanRequestEventArgs> SubnetScanRequest;
}
