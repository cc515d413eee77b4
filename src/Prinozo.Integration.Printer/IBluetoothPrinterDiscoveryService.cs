/*
 * Declares asynchronous discovery of classic and LE Bluetooth printers, each returning connection
 * configurations for found devices.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Prinozo.Integration.Printer
{
    public interface IBluetoothPrinterDiscoveryService
    {
        Task<IEnumerable<PrinterConnectionConfig>> DiscoverBluetoothClassicPrintersAsync();
        Task<IEnumerable<PrinterConnectionConfig>> DiscoverBluetoothLePrintersAsync();
    }
}
