/*
 * Keeps printer configurations in an in-memory list owned by the instance and hands out ids from a
 * counter. The list only grows or has a slot replaced: deletion just clears IsActive, so every
 * lookup except saving filters on active entries. Saving assigns ids to new or unknown entries,
 * and when the saved entry is the default it clears the flag on all others. SetDefaultPrinterAsync
 * resets every flag before setting one. Testing turns a stored entry into a
 * PrinterConnectionConfig and hands it to the discovery service. Every method finishes
 * synchronously and wraps its result in a completed task.
 */
using Prinozo.Integration.Printer;

namespace Prinozo.Integration.Printer
{
    /// <summary>
    /// Printer configuration service that manages printer configurations
    /// </summary>
    public class PrinterConfigurationService : IPrinterConfigurationService
    {
        /// <summary>
        /// Only TestPrinterConfigAsync uses this. When none is injected, a new
        /// PrinterDiscoveryService is built, and it creates its own connection factory.
        /// </summary>
        private readonly IPrinterDiscoveryService _discoveryService;
        private readonly IPrinterConnectionFactory _connectionFactory;
        /// <summary>
        /// Entries stay here after deletion. List order is insertion order, which is the order
        /// GetPrintersAsync and the first-match lookups see.
        /// </summary>
        private readonly List<PrinterConfig> _printers = new();
        /// <summary>
        /// Starts at 1 so that an Id of 0 can mark an unsaved entry. It only grows, so ids are
        /// never reused, even after a soft delete.
        /// </summary>
        private int _nextId = 1;

        public PrinterConfigurationService(
            IPrinterDiscoveryService? discoveryService = null,
            IPrinterConnectionFactory? connectionFactory = null)
        {
            // Null arguments fall back to concrete defaults, so a parameterless construction works
            // without any injection.
            _discoveryService = discoveryService ?? new PrinterDiscoveryService();
            _connectionFactory = connectionFactory ?? new PrinterConnectionFactory();
        }

        /// <summary>
        /// Get all printer configurations
        /// </summary>
        public Task<IEnumerable<PrinterConfig>> GetPrintersAsync()
        {
            // The Where is deferred and is evaluated each time the caller enumerates it. It
            // therefore reflects saves and deletes made after this call returns.
            return Task.FromResult(_printers.Where(p => p.IsActive));
        }

        /// <summary>
        /// Save printer configuration
        /// </summary>
        public Task<PrinterConfig> SavePrinterConfigAsync(PrinterConfig config)
        {
            // An Id of 0 marks a new entry. For example, on a fresh instance two unsaved configs
            // get ids 1 and 2, and _nextId becomes 3.
            if (config.Id == 0)
            {
                // New printer
                config.Id = _nextId++;
                _printers.Add(config);
            }
            else
            {
                // Update existing printer
                var existingIndex = _printers.FindIndex(p => p.Id == config.Id);
                if (existingIndex >= 0)
                {
                    // The stored object is replaced by the caller's instance rather than copied
                    // into. Later changes the caller makes to that object show up in the list.
                    _printers[existingIndex] = config;
                }
                else
                {
                    // Printer not found, add as new
                    config.Id = _nextId++;
                    // An unknown non-zero id is not kept: the entry gets the next counter value,
                    // so callers must read the Id back from the returned config.
                    _printers.Add(config);
                }
            }

            // If this printer is set as default, ensure no other printer is default
            if (config.IsDefault)
            {
                // Runs after the add or replace, so the saved entry is excluded by id. Every other
                // entry loses the flag, inactive ones included.
                var otherPrinters = _printers.Where(p => p.Id != config.Id);
                foreach (var p in otherPrinters)
                {
                    p.IsDefault = false;
                }
            }

            return Task.FromResult(config);
        }

        /// <summary>
        /// Delete printer configuration
        /// </summary>
        public Task<bool> DeletePrinterConfigAsync(int printerId)
        {
            // Matches inactive entries too, so deleting an already deleted id still returns true.
            var printer = _printers.FirstOrDefault(p => p.Id == printerId);
            if (printer != null)
            {
                // Soft delete - mark as inactive
                printer.IsActive = false;
                // IsDefault is left as it is. GetDefaultPrinterAsync also requires IsActive, so a
                // deleted default stops being returned and no other entry takes its place.
                return Task.FromResult(true);
            }
            return Task.FromResult(false);
        }

        /// <summary>
        /// Test printer configuration
        /// </summary>
        public async Task<bool> TestPrinterConfigAsync(int printerId)
        {
            // An inactive or unknown id yields false without any connection attempt.
            var printer = _printers.FirstOrDefault(p => p.Id == printerId && p.IsActive);
            if (printer == null)
            {
                return false;
            }

            // Property values are copied and boxed as objects. A stored "BaudRate" string is
            // parsed back by the factory's USB path, so "19200" becomes 19200.
            var connectionConfig = new PrinterConnectionConfig
            {
                ConnectionType = printer.ConnectionType,
                DeviceIdentifier = printer.DeviceIdentifier,
                Port = printer.Port,
                Properties = printer.Properties.ToDictionary(kvp => kvp.Key, kvp => (object)kvp.Value)
            };

            return await _discoveryService.TestPrinterConnectionAsync(connectionConfig);
        }

        /// <summary>
        /// Get default printer configuration
        /// </summary>
        public Task<PrinterConfig?> GetDefaultPrinterAsync()
        {
            // Returns the first active entry carrying the flag, in list order, or null when there
            // is none.
            return Task.FromResult(_printers.FirstOrDefault(p => p.IsDefault && p.IsActive));
        }

        /// <summary>
        /// Get printer configuration by ID
        /// </summary>
        public Task<PrinterConfig?> GetPrinterConfigAsync(int printerId)
        {
            return Task.FromResult(_printers.FirstOrDefault(p => p.Id == printerId && p.IsActive));
        }

        /// <summary>
        /// Set default printer
        /// </summary>
        public Task<bool> SetDefaultPrinterAsync(int printerId)
        {
            // Only an active entry can become the default. Otherwise nothing is changed and the
            // result is false.
            var printer = _printers.FirstOrDefault(p => p.Id == printerId && p.IsActive);
            if (printer == null)
            {
                return Task.FromResult(false);
            }

            // Reset all printers to not be default
            foreach (var p in _printers)
            {
                // Clears the flag on every entry, inactive ones included, before setting the
                // chosen one, so exactly one entry holds it afterwards.
                p.IsDefault = false;
            }

            // Set this printer as default
            printer.IsDefault = true;

            return Task.FromResult(true);
        }

        /// <summary>
        /// Create printer configuration from discovered printer info
        /// </summary>
        public PrinterConfig CreatePrinterConfigFromDiscovered(PrinterConnectionConfig discovered, string name)
        {
            // Builds a config without adding it to the list; a later SavePrinterConfigAsync stores
            // it. Property values become strings, and a null value becomes an empty string.
            var config = new PrinterConfig
            {
                Name = name,
                ConnectionType = discovered.ConnectionType,
                DeviceIdentifier = discovered.DeviceIdentifier,
                Port = discovered.Port,
                Properties = discovered.Properties.ToDictionary(kvp => kvp.Key, kvp => kvp.Value?.ToString() ?? string.Empty)
            };

            // Try to determine model from device identifier or properties
            if (discovered.Properties.TryGetValue("DeviceName", out var deviceName))
            {
                // Only a string DeviceName is used. A value of any other type leaves Model and
                // PrinterType untouched.
                if (deviceName is string deviceNameStr)
                {
                    config.Model = deviceNameStr;
            
                    // Detect printer type from device name
                    var lowerName = deviceNameStr.ToLower();
                    // Matching uses the lower-cased name, and Epson is tested first. So "Star
                    // TSP100" maps to EpsonClone, while a name containing both "epson" and "star"
                    // maps to Epson. A name matching neither test leaves PrinterType as
                    // PrinterConfig initializes it.
                    if (lowerName.Contains("epson"))
                    {
                        config.PrinterType = PrinterType.Epson;
                    }
                    else if (lowerName.Contains("star") || lowerName.Contains("citizen") || lowerName.Contains("clone"))
                    {
                        config.PrinterType = PrinterType.EpsonClone;
                    }
                }
            }

            return config;
        }
    }
}
