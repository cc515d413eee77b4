/*
 * Asks whether to scan one subnet of several; the handler answers through ResponseTask.
 */
namespace Prinozo.POS.Salon.Models;

public class SubnetScanRequestEventArgs : EventArgs
{
    public TaskCompletionSource<bool> ResponseTask { get; set; }
    public int SubnetIndex { get; set; }
    public string SubnetRange { get; set; }
    public int TotalSubnets { get; set; }
}
