/*
 * Printer settings: type, language, network flag, IP and port, a separate receipt printer IP, and
 * last update time.
 */
namespace Prinozo.POS.Salon.Models;

public class PrinterSetting
{
    public string IpAddress { get; set; }
    public string Language { get; set; }
    public DateTime LastUpdated { get; set; }
    public int Port { get; set; }
    public string PrinterType { get; set; }
    public string ReceiptPrinterIpAddress { get; set; }
    public bool UseNetworkPrinter { get; set; }
}
