/*
 * Declares printer discovery across all connection types or just one, plus operations that take a
 * discovered configuration to test its connection or query the printer's capabilities.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Prinozo.Integration.Printer
{
    public interface IPrinterDiscoveryService
    {
        Task<IEnumerable<PrinterConnectionConfig>> DiscoverAllPrintersAsync();
        Task<IEnumerable<PrinterConnectionConfig>> DiscoverPrintersByTypeAsync(ConnectionType connectionType);
        Task<bool> TestPrinterConnectionAsync(PrinterConnectionConfig config);
        Task<PrinterCapabilities> GetPrinterCapabilitiesAsync(PrinterConnectionConfig config);
    }
}
