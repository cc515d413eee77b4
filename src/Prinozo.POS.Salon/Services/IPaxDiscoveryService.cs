/*
 * Declares discovery of DiscoveredPaxTerminal devices. A full scan returns every terminal found,
 * an interactive scan returns one terminal or null, and a lookup fetches device info by IP
 * address. Events report scan progress, each terminal found, and subnet scan requests.
 */
using Prinozo.POS.Salon.Models;

namespace Prinozo.POS.Salon.Services
{
    public interface IPaxDiscoveryService
    {
        /// <summary>
        /// Each method takes a CancellationToken that defaults to none.
        /// </summary>
        System.Threading.Tasks.Task<List<DiscoveredPaxTerminal>> DiscoverPaxTerminalsAsync(System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<DiscoveredPaxTerminal?> DiscoverPaxTerminalsInteractiveAsync(System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<string> GetDeviceInfoAsync(string ipAddress, System.Threading.CancellationToken cancellationToken = default);

        event EventHandler<PaxScanProgressEventArgs> ScanProgress;
        event EventHandler<PaxTerminalFoundEventArgs> PaxTerminalFound;
        event EventHandler<SubnetScanRequestEventArgs> SubnetScanRequest;
    }
}
