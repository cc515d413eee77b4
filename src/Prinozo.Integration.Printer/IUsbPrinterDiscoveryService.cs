/*
 * Declares asynchronous discovery of USB printers, returning connection configurations for found
 * devices.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Prinozo.Integration.Printer
{
    public interface IUsbPrinterDiscoveryService
    {
        Task<IEnumerable<PrinterConnectionConfig>> DiscoverUsbPrintersAsync();
    }
}
