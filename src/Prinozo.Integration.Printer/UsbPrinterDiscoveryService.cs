/*
 * Finds USB printers by probing each serial port name the system reports, one after another: every
 * port is wrapped in a 9600-baud serial printer connection and tested, and ports that pass become
 * USB configurations carrying the same serial settings. Failures are swallowed per port and
 * overall, so the caller gets a list that may be empty or partial.
 */
using System.IO.Ports;

namespace Prinozo.Integration.Printer
{
    public class UsbPrinterDiscoveryService : IUsbPrinterDiscoveryService
    {
        public async Task<IEnumerable<PrinterConnectionConfig>> DiscoverUsbPrintersAsync()
        {
            var discoveredPrinters = new List<PrinterConnectionConfig>();

            // The outer catch covers the port listing failing, returning whatever was collected so
            // far.
            try
            {
                // Get all available serial ports
                var availablePorts = SerialPort.GetPortNames();

                foreach (var portName in availablePorts)
                {
                    try
                    {
                        // Test if the port is likely a printer
                        if (await TestForUsbPrinterAsync(portName))
                        {
                            // The properties record 9600 baud with 8 data bits, no parity and one
                            // stop bit; the probe itself passes only port name and baud rate.
                            var config = new PrinterConnectionConfig
                            {
                                ConnectionType = ConnectionType.USB,
                                DeviceIdentifier = portName,
                                Properties = new Dictionary<string, object>
                                {
                                    { "BaudRate", 9600 },
                                    { "DataBits", 8 },
                                    { "Parity", "None" },
                                    { "StopBits", "One" }
                                }
                            };

                            discoveredPrinters.Add(config);
                        }
                    }
                    catch
                    {
                        // Skip ports that can't be tested
                    }
                }
            }
            catch
            {
                // Don't throw - return what we found
            }

            return discoveredPrinters;
        }

        private async Task<bool> TestForUsbPrinterAsync(string portName)
        {
            try
            {
                // The using declaration disposes the probe connection even when the test throws,
                // and any exception counts as not a printer.
                using var connection = new UsbSerialPrinterConnection(portName, 9600);
                return await connection.TestConnectionAsync();
            }
            catch
            {
                return false;
            }
        }
    }
}
