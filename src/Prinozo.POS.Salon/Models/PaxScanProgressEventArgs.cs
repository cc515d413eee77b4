/*
 * Progress of a terminal scan: current IP, IPs scanned out of the total, percentage and terminals
 * found.
 */
namespace Prinozo.POS.Salon.Models;

public class PaxScanProgressEventArgs : EventArgs
{
    public string CurrentIP { get; set; }
    public int FoundTerminals { get; set; }
    public double ProgressPercentage { get; set; }
    public int ScannedIPs { get; set; }
    public int TotalIPs { get; set; }
}
