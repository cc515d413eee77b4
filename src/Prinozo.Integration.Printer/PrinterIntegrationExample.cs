/*
 * Runs console demonstrations of the printer library against one network printer, whose address
 * and port are given at construction, plus whatever USB and Bluetooth printers discovery returns.
 * Each example builds PrintData lines and calls the print service with either an address and port
 * or a PrinterConnectionConfig. Only errors from the print or cash-drawer call are caught and
 * printed. The configuration service is held per instance and keeps its entries in memory. The
 * examples that print to the default printer therefore find one only after
 * ManagePrinterConfigurationsExample has run on the same instance, and RunAllExamples calls them
 * in that order.
 */
using Prinozo.Integration.Printer;

namespace Prinozo.Integration.Printer
{
    /// <summary>
    /// Example demonstrating how to use the enhanced PRINOZO.Integration.Printer library
    /// with network, USB, and Bluetooth printers
    /// </summary>
    public class PrinterIntegrationExample
    {
        /// <summary>
        /// Created with a null argument and re-initialized with a language and printer type at the
        /// start of every printing example.
        /// </summary>
        private readonly IPrintService _printService;
        private readonly IPrinterDiscoveryService _discoveryService;
        /// <summary>
        /// In-memory store shared by the configuration, cash drawer and barcode examples. A new
        /// PrinterIntegrationExample starts with no printers and no default.
        /// </summary>
        private readonly IPrinterConfigurationService _configService;
        private readonly string _printerAddress;
        private readonly int _printerPort;

        /// <summary>
        /// The network printer's address and port are settings, passed in by the program that runs the examples.
        /// </summary>
        public PrinterIntegrationExample(string printerAddress, int printerPort = 9100)
        {
            _printerAddress = printerAddress;
            _printerPort = printerPort;
            _printService = new PrintService(null);
            // The discovery and configuration services each build their own default factories and
            // discovery services, so they share no state.
            _discoveryService = new PrinterDiscoveryService();
            _configService = new PrinterConfigurationService();
        }

        /// <summary>
        /// Example: Discover all available printers
        /// </summary>
        public async Task DiscoverPrintersExample()
        {
            Console.WriteLine("Discovering all available printers...");
            
            // Network discovery returns nothing, so this lists only the USB and Bluetooth printers
            // that were found.
            var allPrinters = await _discoveryService.DiscoverAllPrintersAsync();
            
            foreach (var printer in allPrinters)
            {
                Console.WriteLine($"Found printer: {printer.ConnectionType} - {printer.DeviceIdentifier}");
                
                // Test connection
                var isWorking = await _discoveryService.TestPrinterConnectionAsync(printer);
                Console.WriteLine($"  Status: {(isWorking ? "Working" : "Not responding")}");
                
                // Get capabilities
                var capabilities = await _discoveryService.GetPrinterCapabilitiesAsync(printer);
                // GetPrinterCapabilitiesAsync opens a second connection of its own. For a printer
                // that does not answer, these lines show the capability defaults.
                Console.WriteLine($"  Model: {capabilities.PrinterModel}");
                Console.WriteLine($"  Supports Cash Drawer: {capabilities.SupportsCashDrawer}");
                Console.WriteLine($"  Supports Barcodes: {capabilities.SupportsBarcodes}");
                Console.WriteLine($"  Supports QR Codes: {capabilities.SupportsQRCodes}");
            }
        }

        /// <summary>
        /// Example: Print using legacy network method (backward compatibility)
        /// </summary>
        public async Task PrintUsingLegacyMethodExample()
        {
            Console.WriteLine("Printing using legacy network method...");
            
            // Initialize print service
            _printService.Initialize("en", PrinterType.Epson);
            
            var printData = new PrintData();
            printData.lines.Add(new PrintLine { text = "LEGACY PRINT TEST", align = "center", size = "large" });
            printData.lines.Add(PrintLine.CarriageReturn());
            printData.lines.Add(new PrintLine { text = "This uses the legacy IP-based method", align = "left", size = "small" });
            // DateTime.Now is formatted with the current culture's default format, so the printed
            // text varies with machine settings.
            printData.lines.Add(new PrintLine { text = "Date: " + DateTime.Now.ToString(), align = "left", size = "small" });
            
            // Only the print call is inside the try. An exception from Initialize propagates out
            // and stops RunAllExamples before the later examples run.
            try
            {
                // Targets the configured address and raw port with a 5000 timeout; failure is only logged.
                var result = await _printService.PrintAsync(printData, _printerAddress, _printerPort, 5000);
                // The returned value is shown as a count of printed lines.
                Console.WriteLine($"Printed {result} lines successfully");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Print failed: {ex.Message}");
            }
        }

        /// <summary>
        /// Example: Print using new connection configuration (network)
        /// </summary>
        public async Task PrintUsingNewConnectionMethodExample()
        {
            Console.WriteLine("Printing using new connection method...");
            
            // Initialize print service
            _printService.Initialize("en", PrinterType.Epson);
            
            // Create connection configuration
            var connectionConfig = new PrinterConnectionConfig
            {
                ConnectionType = ConnectionType.Network,
                DeviceIdentifier = _printerAddress,
                Port = _printerPort
            };
            
            // Same content as the legacy example, but the target travels in a
            // PrinterConnectionConfig with empty Properties. The same overload is used below with
            // discovered USB and Bluetooth configs.
            var printData = new PrintData();
            printData.lines.Add(new PrintLine { text = "NEW CONNECTION TEST", align = "center", size = "large" });
            printData.lines.Add(PrintLine.CarriageReturn());
            printData.lines.Add(new PrintLine { text = "This uses the new connection abstraction", align = "left", size = "small" });
            printData.lines.Add(new PrintLine { text = "Connection: " + connectionConfig.ConnectionType.ToString(), align = "left", size = "small" });
            printData.lines.Add(new PrintLine { text = "Date: " + DateTime.Now.ToString(), align = "left", size = "small" });
            
            try
            {
                var result = await _printService.PrintAsync(printData, connectionConfig, 5000);
                Console.WriteLine($"Printed {result} lines successfully");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Print failed: {ex.Message}");
            }
        }

        /// <summary>
        /// Example: Print using USB printer
        /// </summary>
        public async Task PrintUsingUsbPrinterExample()
        {
            Console.WriteLine("Printing using USB printer...");
            
            // Initialize print service
            _printService.Initialize("en", PrinterType.Epson);
            
            // Get first available USB printer
            var usbPrinters = await _discoveryService.DiscoverPrintersByTypeAsync(ConnectionType.USB);
            // Takes the first USB printer in the order the USB discovery service returned them.
            // Its Properties, such as a BaudRate, travel with it into the print call.
            var firstUsbPrinter = usbPrinters.FirstOrDefault();
            
            // With no USB printer the example returns quietly instead of throwing, so
            // RunAllExamples continues.
            if (firstUsbPrinter == null)
            {
                Console.WriteLine("No USB printers found");
                return;
            }
            
            var printData = new PrintData();
            printData.lines.Add(new PrintLine { text = "USB PRINTER TEST", align = "center", size = "large" });
            printData.lines.Add(PrintLine.CarriageReturn());
            // For USB, the factory passes DeviceIdentifier to a serial connection together with
            // the baud rate, so it is printed here as the port.
            printData.lines.Add(new PrintLine { text = "Port: " + firstUsbPrinter.DeviceIdentifier, align = "left", size = "small" });
            printData.lines.Add(new PrintLine { text = "Date: " + DateTime.Now.ToString(), align = "left", size = "small" });
            
            try
            {
                // If the discovered config carries no usable BaudRate, whether missing,
                // non-numeric or of another type, the factory opens the connection at 9600.
                var result = await _printService.PrintAsync(printData, firstUsbPrinter, 5000);
                Console.WriteLine($"Printed {result} lines successfully to USB printer");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"USB print failed: {ex.Message}");
            }
        }

        /// <summary>
        /// Example: Print using Bluetooth printer
        /// </summary>
        public async Task PrintUsingBluetoothPrinterExample()
        {
            Console.WriteLine("Printing using Bluetooth printer...");
            
            // Initialize print service
            _printService.Initialize("en", PrinterType.Epson);
            
            // Get first available Bluetooth printer
            var bluetoothPrinters = await _discoveryService.DiscoverPrintersByTypeAsync(ConnectionType.Bluetooth);
            // Only classic Bluetooth is searched here; BLE printers are not tried by this example.
            var firstBluetoothPrinter = bluetoothPrinters.FirstOrDefault();
            
            if (firstBluetoothPrinter == null)
            {
                Console.WriteLine("No Bluetooth printers found");
                return;
            }
            
            var printData = new PrintData();
            printData.lines.Add(new PrintLine { text = "BLUETOOTH PRINTER TEST", align = "center", size = "large" });
            printData.lines.Add(PrintLine.CarriageReturn());
            printData.lines.Add(new PrintLine { text = "Device: " + firstBluetoothPrinter.DeviceIdentifier, align = "left", size = "small" });
            printData.lines.Add(new PrintLine { text = "Date: " + DateTime.Now.ToString(), align = "left", size = "small" });
            
            try
            {
                // For a Bluetooth config, the factory builds the connection from DeviceIdentifier
                // alone, and Port is ignored.
                var result = await _printService.PrintAsync(printData, firstBluetoothPrinter, 5000);
                Console.WriteLine($"Printed {result} lines successfully to Bluetooth printer");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Bluetooth print failed: {ex.Message}");
            }
        }

        /// <summary>
        /// Example: Manage printer configurations
        /// </summary>
        public async Task ManagePrinterConfigurationsExample()
        {
            Console.WriteLine("Managing printer configurations...");
            
            // 1. Discover available printers; network discovery finds none, so the configured network printer comes first
            var availablePrinters = (await _discoveryService.DiscoverAllPrintersAsync()).Prepend(new PrinterConnectionConfig
            {
                ConnectionType = ConnectionType.Network, DeviceIdentifier = _printerAddress, Port = _printerPort
            });
            
            // 2. Save discovered printers as configurations
            foreach (var printer in availablePrinters.Take(3)) // Just save first 3 for demo
            {
                // With the network entry prepended and Take(3), this saves the configured network
                // printer plus at most two discovered ones, USB before Bluetooth classic before
                // BLE. Properties are not copied, so a discovered BaudRate is not stored.
                var config = new PrinterConfig
                {
                    Name = $"Printer {printer.ConnectionType} {printer.DeviceIdentifier}",
                    ConnectionType = printer.ConnectionType,
                    DeviceIdentifier = printer.DeviceIdentifier,
                    Port = printer.Port,
                    PrinterType = PrinterType.Epson, // Default type
                    IsActive = true
                };
                
                // Save returns the same object with its Id already assigned by the service, so the
                // result is not needed.
                await _configService.SavePrinterConfigAsync(config);
                Console.WriteLine($"Added printer configuration: {config.Name}");
            }
            
            // 3. Get all configured printers
            var configuredPrinters = await _configService.GetPrintersAsync();
            // Count() enumerates the deferred query once and the loop below enumerates it again.
            // Both see the same entries because nothing is saved in between.
            Console.WriteLine($"\nConfigured printers ({configuredPrinters.Count()}):");
            
            foreach (var printer in configuredPrinters)
            {
                Console.WriteLine($"  ID: {printer.Id}, Name: {printer.Name}, Type: {printer.ConnectionType}");
                
                // Test the printer configuration
                var isWorking = await _configService.TestPrinterConfigAsync(printer.Id);
                // Each test looks the entry up again by Id and opens a new connection through the
                // configuration service's own discovery service.
                Console.WriteLine($"    Status: {(isWorking ? "Working" : "Not responding")}");
            }
            
            // 4. Set default printer (if any printers were configured)
            var firstPrinter = configuredPrinters.FirstOrDefault();
            // FirstOrDefault enumerates the query again and returns the first active entry in list
            // order, the prepended network printer. That entry becomes the default used by the
            // cash drawer and barcode examples.
            if (firstPrinter != null)
            {
                // The bool result is ignored; the entry was just read as active, so the call
                // succeeds.
                await _configService.SetDefaultPrinterAsync(firstPrinter.Id);
                Console.WriteLine($"Set {firstPrinter.Name} as default printer");
            }
        }

        /// <summary>
        /// Example: Open cash drawer using configured printer
        /// </summary>
        public async Task OpenCashDrawerExample()
        {
            Console.WriteLine("Opening cash drawer...");
            
            // Initialize print service
            _printService.Initialize("en", PrinterType.Epson);
            
            // Get default printer configuration
            var defaultPrinter = await _configService.GetDefaultPrinterAsync();
            // Null until ManagePrinterConfigurationsExample has set a default on this instance.
            if (defaultPrinter == null)
            {
                Console.WriteLine("No default printer configured");
                return;
            }
            
            // Convert to connection config
            var connectionConfig = new PrinterConnectionConfig
            {
                ConnectionType = defaultPrinter.ConnectionType,
                DeviceIdentifier = defaultPrinter.DeviceIdentifier,
                Port = defaultPrinter.Port
            };
            
            try
            {
                // The config built above copies only type, identifier and port. Stored Properties
                // are dropped, so a USB default would open at 9600.
                await _printService.OpenCashDrawerAsync(connectionConfig, 5000);
                Console.WriteLine("Cash drawer opened successfully");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Failed to open cash drawer: {ex.Message}");
            }
        }

        /// <summary>
        /// Example: Print with barcodes and QR codes
        /// </summary>
        public async Task PrintWithBarcodesExample()
        {
            Console.WriteLine("Printing with barcodes and QR codes...");
            
            // Initialize print service
            _printService.Initialize("en", PrinterType.Epson);
            
            // Get default printer configuration
            var defaultPrinter = await _configService.GetDefaultPrinterAsync();
            // Same lookup as the cash drawer example; without a default, nothing is printed.
            if (defaultPrinter == null)
            {
                Console.WriteLine("No default printer configured");
                return;
            }
            
            // Convert to connection config
            var connectionConfig = new PrinterConnectionConfig
            {
                ConnectionType = defaultPrinter.ConnectionType,
                DeviceIdentifier = defaultPrinter.DeviceIdentifier,
                Port = defaultPrinter.Port
            };
            
            // Lines with a type field carry barcode, QR and image content in their text; the other
            // lines set only alignment and size.
            var printData = new PrintData();
            printData.lines.Add(new PrintLine { text = "BARCODE & QR TEST", align = "center", size = "large" });
            printData.lines.Add(PrintLine.CarriageReturn());
            printData.lines.Add(new PrintLine { text = "Order #12345", align = "center", size = "medium" });
            printData.lines.Add(PrintLine.CarriageReturn());
            printData.lines.Add(new PrintLine { text = "12345678901", type = "barcode", align = "center" }); // Barcode
            printData.lines.Add(PrintLine.CarriageReturn());
            printData.lines.Add(new PrintLine { text = "https://example.com/order/12345", type = "qr", align = "center" }); // QR Code
            printData.lines.Add(PrintLine.CarriageReturn());
            printData.lines.Add(new PrintLine { text = "Thank you for your order!", align = "center", size = "medium" });
            // The image line passes a data URI with base64 content as its text.
            printData.lines.Add(new PrintLine { text = "data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAAAAAA6mKC9AAAADUlEQVR42mNgGAXIAAABEAABf80DtQAAAABJRU5ErkJggg==", type = "image", align = "center" }); // Image
            
            try
            {
                // connectionConfig comes from the default configuration, so this prints wherever
                // the configuration example set the default.
                var result = await _printService.PrintAsync(printData, connectionConfig, 5000);
                Console.WriteLine($"Printed receipt with barcodes successfully ({result} lines)");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Print with barcodes failed: {ex.Message}");
            }
        }

        /// <summary>
        /// Run all printer examples
        /// </summary>
        public async Task RunAllExamples()
        {
            Console.WriteLine("=== PRINOZO Printer Integration Examples ===\n");
            
            // Discovery
            await DiscoverPrintersExample();
            // The examples run one after another. Configuration must come before the cash drawer
            // and barcode examples, which read the default printer it sets. An exception raised
            // outside an example's try ends the whole run.
            Console.WriteLine();
            
            // Configuration
            await ManagePrinterConfigurationsExample();
            Console.WriteLine();
            
            // Network printing
            await PrintUsingLegacyMethodExample();
            Console.WriteLine();
            await PrintUsingNewConnectionMethodExample();
            Console.WriteLine();
            
            // USB printing
            await PrintUsingUsbPrinterExample();
            Console.WriteLine();
            
            // Bluetooth printing
            await PrintUsingBluetoothPrinterExample();
            Console.WriteLine();
            
            // Cash drawer functionality
            await OpenCashDrawerExample();
            Console.WriteLine();
            
            // Advanced printing features
            await PrintWithBarcodesExample();
            Console.WriteLine();
            
            Console.WriteLine("=== Examples completed ===");
        }
    }
}
