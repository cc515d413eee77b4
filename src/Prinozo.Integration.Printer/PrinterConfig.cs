/*
 * Describes one configured printer: how to reach it, its type and model, whether it is active or
 * default, and free-form string properties.
 */
using System.Collections.Generic;

namespace Prinozo.Integration.Printer
{
    public class PrinterConfig
    {
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public ConnectionType ConnectionType { get; set; }
        public string DeviceIdentifier { get; set; } = string.Empty;
        /// <summary>
        /// Port starts at 9100 and IsActive at true when not assigned.
        /// </summary>
        public int Port { get; set; } = 9100;
        public PrinterType PrinterType { get; set; }
        public string Model { get; set; } = string.Empty;
        public bool IsActive { get; set; } = true;
        public bool IsDefault { get; set; }
        public Dictionary<string, string> Properties { get; set; } = new();
    }
}
