/*
 * Holds a printer's model, maker, feature flags, print width and supported character sets, with a
 * keyed bag for other properties.
 */
using System.Collections.Generic;

namespace Prinozo.Integration.Printer
{
    public class PrinterCapabilities
    {
        public string PrinterModel { get; set; } = string.Empty;
        public string Manufacturer { get; set; } = string.Empty;
        public bool SupportsCashDrawer { get; set; }
        public bool SupportsColor { get; set; }
        public bool SupportsBarcodes { get; set; }
        public bool SupportsQRCodes { get; set; }
        public bool SupportsGraphics { get; set; }
        public bool SupportsCutting { get; set; }
        /// <summary>
        /// Starts at 42 unless set, and both collections start empty rather than null.
        /// </summary>
        public int MaxPrintWidth { get; set; } = 42;
        public List<string> SupportedCharacterSets { get; set; } = new();
        public Dictionary<string, object> AdditionalProperties { get; set; } = new();
    }
}
