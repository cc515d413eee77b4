/*
 * Progress of a printer scan: current IP, IPs scanned out of the total, percentage and printers
 * found.
 */
namespace Prinozo.POS.Salon.Models;

public class ScanProgressEventArgs : EventArgs
{
    public string CurrentIP { get; set; }
    public int FoundPrinters { get; set; }
    public double ProgressPercentage { get; set; }
    public int ScannedIPs { get; set; }
    public int TotalIPs { get; set; }
}
