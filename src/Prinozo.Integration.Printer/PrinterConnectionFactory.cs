namespace Prinozo.Integration.Printer
{
    /// <summary>
    /// Printer connection configuration
    /// </summary>
    public class PrinterConnectionConfig
    {
        public ConnectionType ConnectionType { get; set; }
        public string DeviceIdentifier { get; set; } = string.Empty;
        /// <summary>
        /// 9100 is the usual raw TCP port for network receipt printers; only network connections
        /// use it.
        /// </summary>
        public int Port { get; set; } = 9100;
        /// <summary>
        /// Values are untyped: the USB path reads "BaudRate" when it is boxed as an int or stored as a numeric string.
        /// </summary>
        public Dictionary<string, object> Properties { get; set; } = new();
    }

    /// <summary>
    /// Printer connection factory
    /// </summary>
    public class PrinterConnectionFactory : IPrinterConnectionFactory
    {
        private readonly IUsbPrinterDiscoveryService _usbDiscoveryService;
        private readonly IBluetoothPrinterDiscoveryService _bluetoothDiscoveryService;

        public PrinterConnectionFactory(
            IUsbPrinterDiscoveryService? usbDiscoveryService = null,
            IBluetoothPrinterDiscoveryService? bluetoothDiscoveryService = null)
        {
            _usbDiscoveryService = usbDiscoveryService ?? new UsbPrinterDiscoveryService();
            _bluetoothDiscoveryService = bluetoothDiscoveryService ?? new BluetoothPrinterDiscoveryService();
        }

        /// <summary>
        /// Create a printer connection
        /// </summary>
        public IPrinterConnection CreateConnection(PrinterConnectionConfig config)
        {
            // Any value not listed here throws, so adding a ConnectionType member needs a matching
            // case here.
            return config.ConnectionType switch
            {
                ConnectionType.Network => new NetworkPrinterConnection(config.DeviceIdentifier, config.Port),
                ConnectionType.USB => CreateUsbConnection(config),
                ConnectionType.Bluetooth => new BluetoothPrinterConnection(config.DeviceIdentifier),
                ConnectionType.BluetoothLE => new BlePrinterConnection(config.DeviceIdentifier),
                _ => throw new ArgumentException($"Unknown connection type: {config.ConnectionType}")
            };
        }

        /// <summary>
        /// Create USB printer connection with optional configuration
        /// </summary>
        private IPrinterConnection CreateUsbConnection(PrinterConnectionConfig config)
        {
            // 9600 is a common default serial speed for receipt printers over a USB serial
            // adapter.
            var baudRate = 9600; // Default baud rate

            // A baud rate saved as a string, as PrinterConfigurationService stores it, is parsed;
            // a missing or unparsable value falls back to 9600.
            if (config.Properties.TryGetValue("BaudRate", out var baudRateObj) && (baudRateObj is int baudRateInt || (baudRateObj is string baudRateStr && int.TryParse(baudRateStr, out baudRateInt))))
            {
                baudRate = baudRateInt;
            }

            return new UsbSerialPrinterConnection(config.DeviceIdentifier, baudRate);
        }

        /// <summary>
        /// Discover all available printer connections
        /// </summary>
        public async Task<IEnumerable<PrinterConnectionConfig>> DiscoverPrintersAsync(ConnectionType? filterType = null)
        {
            // A null filter runs every transport one after another; a value runs only that
            // transport.
            var discoveredPrinters = new List<PrinterConnectionConfig>();
            
            // Discover network printers
            if (!filterType.HasValue || filterType == ConnectionType.Network)
            {
                // The network branch only waits and adds no printers, so network results are
                // always empty here.
                await Task.Delay(100);
            }

            // Discover USB printers
            if (!filterType.HasValue || filterType == ConnectionType.USB)
            {
                var usbPrinters = await _usbDiscoveryService.DiscoverUsbPrintersAsync();
                discoveredPrinters.AddRange(usbPrinters);
            }

            // Discover Bluetooth printers
            if (!filterType.HasValue || filterType == ConnectionType.Bluetooth)
            {
                // Bluetooth and Bluetooth LE are filtered separately, so asking for Bluetooth does
                // not include LE devices.
                var classicBtPrinters = await _bluetoothDiscoveryService.DiscoverBluetoothClassicPrintersAsync();
                discoveredPrinters.AddRange(classicBtPrinters);
            }
            
            // Discover Bluetooth LE printers
            if (!filterType.HasValue || filterType == ConnectionType.BluetoothLE)
            {
                var bleBtPrinters = await _bluetoothDiscoveryService.DiscoverBluetoothLePrintersAsync();
                discoveredPrinters.AddRange(bleBtPrinters);
            }

            return discoveredPrinters;
        }
    }
}
