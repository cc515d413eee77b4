/*
 * Reports a found printer; the handler answers through ResponseTask's two-flag result.
 */
namespace Prinozo.POS.Salon.Models;

public class PrinterFoundEventArgs : EventArgs
{
    public DiscoveredPrinter Printer { get; set; }
    public TaskCompletionSource<(bool, bool)> ResponseTask { get; set; }
}
