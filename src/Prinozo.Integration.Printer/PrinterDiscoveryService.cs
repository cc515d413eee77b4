/*
 * Finds printers for each connection type, checks whether a printer answers, and works out what it
 * can do. Discovering all types runs the four per-type searches concurrently and concatenates
 * their results. The network search waits briefly and returns nothing; USB and both Bluetooth
 * searches go to injected or default services. Connection tests and capability probing each open a
 * fresh connection through the factory, dispose it before returning, and turn failures into false
 * or default capabilities. Capabilities are filled in two steps on one object: first guessed from
 * the DeviceName and Manufacturer properties, then overwritten by a probe that writes an ESC/POS
 * initialize command.
 */
namespace Prinozo.Integration.Printer
{
    /// <summary>
    /// Printer discovery service implementation
    /// </summary>
    public class PrinterDiscoveryService : IPrinterDiscoveryService
    {
        /// <summary>
        /// Builds connections from a PrinterConnectionConfig. The default factory creates its own
        /// USB and Bluetooth discovery services, separate from the ones held here.
        /// </summary>
        private readonly IPrinterConnectionFactory _connectionFactory;
        private readonly IUsbPrinterDiscoveryService _usbDiscoveryService;
        private readonly IBluetoothPrinterDiscoveryService _bluetoothDiscoveryService;

        public PrinterDiscoveryService(
            IPrinterConnectionFactory? connectionFactory = null,
            IUsbPrinterDiscoveryService? usbDiscoveryService = null,
            IBluetoothPrinterDiscoveryService? bluetoothDiscoveryService = null)
        {
            _connectionFactory = connectionFactory ?? new PrinterConnectionFactory();
            _usbDiscoveryService = usbDiscoveryService ?? new UsbPrinterDiscoveryService();
            _bluetoothDiscoveryService = bluetoothDiscoveryService ?? new BluetoothPrinterDiscoveryService();
        }

        /// <summary>
        /// Discover available printers on all connection types
        /// </summary>
        public async Task<IEnumerable<PrinterConnectionConfig>> DiscoverAllPrintersAsync()
        {
            var allPrinters = new List<PrinterConnectionConfig>();

            // Discover printers by type concurrently
            var results = await Task.WhenAll(
                DiscoverPrintersByTypeAsync(ConnectionType.Network),
                DiscoverPrintersByTypeAsync(ConnectionType.USB),
                DiscoverPrintersByTypeAsync(ConnectionType.Bluetooth),
                DiscoverPrintersByTypeAsync(ConnectionType.BluetoothLE));

            // Task.WhenAll returns results in argument order, so printers come out grouped as
            // network, USB, Bluetooth classic, then BLE. If any search throws, the exception
            // surfaces from the await and no list is returned.
            foreach (var printers in results)
            {
                allPrinters.AddRange(printers);
            }

            return allPrinters;
        }

        /// <summary>
        /// Discover available printers on a specific connection type
        /// </summary>
        public async Task<IEnumerable<PrinterConnectionConfig>> DiscoverPrintersByTypeAsync(ConnectionType connectionType)
        {
            // Only the selected arm is awaited. A type outside the four known ones gets an empty
            // list rather than an exception.
            return connectionType switch
            {
                ConnectionType.Network => await DiscoverNetworkPrintersAsync(),
                ConnectionType.USB => await _usbDiscoveryService.DiscoverUsbPrintersAsync(),
                ConnectionType.Bluetooth => await _bluetoothDiscoveryService.DiscoverBluetoothClassicPrintersAsync(),
                ConnectionType.BluetoothLE => await _bluetoothDiscoveryService.DiscoverBluetoothLePrintersAsync(),
                _ => new List<PrinterConnectionConfig>()
            };
        }

        /// <summary>
        /// Test printer connection
        /// </summary>
        public async Task<bool> TestPrinterConnectionAsync(PrinterConnectionConfig config)
        {
            // Any failure becomes false instead of an exception, including the factory's
            // ArgumentException for an unknown connection type.
            try
            {
                // The using disposes the connection when the method returns, so each test opens
                // and closes its own connection.
                using var connection = _connectionFactory.CreateConnection(config);
                return await connection.TestConnectionAsync();
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Get printer capabilities
        /// </summary>
        public async Task<PrinterCapabilities> GetPrinterCapabilitiesAsync(PrinterConnectionConfig config)
        {
            // Created before the try so that every exit path returns an object holding the type's
            // default values, including a failed or throwing connection.
            var capabilities = new PrinterCapabilities();

            try
            {
                using var connection = _connectionFactory.CreateConnection(config);
                
                // A printer that does not answer gets no name-based guesses at all, even when its
                // DeviceName is known.
                if (!await connection.TestConnectionAsync())
                {
                    return capabilities;
                }

                // Try to get printer information from discovered properties
                ExtractCapabilitiesFromProperties(config, capabilities);
                
                // Try to send a status check command to get more detailed info
                await TestPrinterCapabilitiesAsync(connection, capabilities);
            }
            catch
            {
                // Return default capabilities if we can't connect
            }

            return capabilities;
        }

        /// <summary>
        /// Discover network printers (placeholder implementation)
        /// </summary>
        private async Task<IEnumerable<PrinterConnectionConfig>> DiscoverNetworkPrintersAsync()
        {
            // Waits 100 ms and returns an empty list, so network printers never appear in
            // discovery results.
            await Task.Delay(100);
            return new List<PrinterConnectionConfig>();
        }

        /// <summary>
        /// Extract printer capabilities from discovered properties
        /// </summary>
        private void ExtractCapabilitiesFromProperties(PrinterConnectionConfig config, PrinterCapabilities capabilities)
        {
            // Only a string DeviceName is read, and matching uses its lower-cased form. For
            // example, "Citizen CT-S310 thermal" sets Manufacturer to Citizen plus cash drawer,
            // barcodes and cutting. The thermal branch then sets width 42, graphics and four
            // character sets, leaving QR codes unset.
            if (config.Properties.TryGetValue("DeviceName", out var deviceName))
            {
                if (deviceName is string deviceNameStr)
                {
                    capabilities.PrinterModel = deviceNameStr;
                    
                    // Infer capabilities based on printer model
                    var lowerName = deviceNameStr.ToLower();
                    // Brands are checked in order and only the first match applies. The
                    // thermal/pos/receipt check below is independent and can add to any brand.
                    if (lowerName.Contains("epson"))
                    {
                        capabilities.Manufacturer = "Epson";
                        capabilities.SupportsCashDrawer = true;
                        capabilities.SupportsBarcodes = true;
                        capabilities.SupportsQRCodes = true;
                        capabilities.SupportsCutting = true;
                    }
                    else if (lowerName.Contains("star"))
                    {
                        capabilities.Manufacturer = "Star Micronics";
                        capabilities.SupportsCashDrawer = true;
                        capabilities.SupportsBarcodes = true;
                        capabilities.SupportsQRCodes = true;
                        capabilities.SupportsCutting = true;
                    }
                    else if (lowerName.Contains("citizen"))
                    {
                        capabilities.Manufacturer = "Citizen";
                        capabilities.SupportsCashDrawer = true;
                        capabilities.SupportsBarcodes = true;
                        capabilities.SupportsCutting = true;
                    }

                    // Common thermal printer characteristics
                    if (lowerName.Contains("thermal") || lowerName.Contains("pos") || lowerName.Contains("receipt"))
                    {
                        capabilities.MaxPrintWidth = 42; // 80mm paper
                        capabilities.SupportsGraphics = true;
                        capabilities.SupportedCharacterSets.AddRange(new[] { "UTF-8", "ASCII", "CP850", "CP437" });
                    }
                }
            }

            // Runs after the name rules, so an explicit Manufacturer string replaces the brand
            // guessed from the name.
            if (config.Properties.TryGetValue("Manufacturer", out var manufacturer))
            {
                if (manufacturer is string manufacturerStr)
                {
                    capabilities.Manufacturer = manufacturerStr;
                }
            }
        }

        /// <summary>
        /// Test printer capabilities by sending status commands
        /// </summary>
        private async Task TestPrinterCapabilitiesAsync(IPrinterConnection connection, PrinterCapabilities capabilities)
        {
            // Any error while getting the stream, writing or flushing lands in the catch. The
            // catch keeps the flags set by the name rules and appends ASCII to the character sets.
            try
            {
                // The stream belongs to the connection. leaveOpen stops disposal of the writer
                // from closing it, and the caller's using on the connection handles cleanup.
                var stream = await connection.GetStreamAsync();
                
                // Send a basic ESC/POS command to check if printer responds
                using var writer = new StreamWriter(stream, System.Text.Encoding.UTF8, -1, leaveOpen: true);
                // Nothing is read back after this write. If writing and flushing do not throw, the
                // printer is treated as supporting every feature set below.
                await writer.WriteAsync("\x1B@"); // ESC @ - Initialize printer
                await writer.FlushAsync();
                
                // Wait a bit for response
                await Task.Delay(100);
                
                // Set default capabilities for ESC/POS printers
                capabilities.SupportsBarcodes = true;
                // These assignments overwrite the name-based guesses. For example, a Citizen
                // printer that reaches this point reports QR support after all.
                capabilities.SupportsQRCodes = true;
                capabilities.SupportsCutting = true;
                capabilities.SupportsCashDrawer = true;
                capabilities.SupportsGraphics = true;
                
                // Guarded so that the four sets already added by the thermal rule are not added a
                // second time.
                if (!capabilities.SupportedCharacterSets.Any())
                {
                    capabilities.SupportedCharacterSets.AddRange(new[] { "UTF-8", "ASCII", "CP850", "CP437" });
                }
            }
            catch
            {
                // If we can't communicate with printer, use conservative defaults
                capabilities.SupportedCharacterSets.Add("ASCII");
            }
        }
    }
}
