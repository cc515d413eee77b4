/*
 * Describes Bluetooth Classic and Bluetooth LE printers as PrinterConnectionConfig entries. Both
 * public discovery methods await a one-millisecond delay and return an empty list. Private helpers
 * pick out printer-like device names by keyword and probe a device by opening a connection to it,
 * reporting false on any error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Prinozo.Integration.Printer
{
    public class BluetoothPrinterDiscoveryService : IBluetoothPrinterDiscoveryService
    {
        /// <summary>
        /// Discover Bluetooth Classic (RFCOMM) printers
        /// Note: Requires platform-specific implementation
        /// </summary>
        public async Task<IEnumerable<PrinterConnectionConfig>> DiscoverBluetoothClassicPrintersAsync()
        {
            var discoveredPrinters = new List<PrinterConnectionConfig>();

            // The short await gives the method a real asynchronous step before it returns the
            // empty list.
            await Task.Delay(1);

            return discoveredPrinters;
        }

        /// <summary>
        /// Discover Bluetooth LE printers
        /// </summary>
        public async Task<IEnumerable<PrinterConnectionConfig>> DiscoverBluetoothLePrintersAsync()
        {
            var discoveredPrinters = new List<PrinterConnectionConfig>();

            await Task.Delay(1);

            return discoveredPrinters;
        }

        private static bool IsPrinterDevice(string deviceName)
        {
            // Common printer name patterns
            var printerKeywords = new[]
            {
                "printer",
                "pos",
                "thermal",
                "receipt",
                "epson",
                "star",
                "citizen",
                "zebra",
                "bixolon"
            };

            // Matching uses string.Contains with no case option, so it is case-sensitive. For
            // example, "pos-58" matches "pos", but "POS-58" matches nothing.
            return printerKeywords.Any(keyword => 
                deviceName.Contains(keyword));
        }

        private async Task<bool> TestBluetoothClassicPrinterAsync(string deviceAddress)
        {
            try
            {
                // The connection is disposed when this scope ends, after the test result has been
                // awaited. Any exception from creating or testing it is turned into false.
                using var connection = new BluetoothPrinterConnection(deviceAddress);
                return await connection.TestConnectionAsync();
            }
            catch
            {
                return false;
            }
        }

        private async Task<bool> TestBluetoothLePrinterAsync(string deviceId)
        {
            try
            {
                // Works like the Classic probe, but takes a device id rather than an address.
                using var connection = new BlePrinterConnection(deviceId);
                return await connection.TestConnectionAsync();
            }
            catch
            {
                return false;
            }
        }
    }
}
