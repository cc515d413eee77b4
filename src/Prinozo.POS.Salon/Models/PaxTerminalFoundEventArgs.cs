/*
 * Reports a found terminal; the handler answers through ResponseTask's two-flag result.
 */
namespace Prinozo.POS.Salon.Models;

public class PaxTerminalFoundEventArgs : EventArgs
{
    public TaskCompletionSource<(bool, bool)> ResponseTask { get; set; }
    public DiscoveredPaxTerminal Terminal { get; set; }
}
