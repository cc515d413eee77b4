/*
 * A printer found on the network, by IP address, port and display name.
 */
namespace Prinozo.POS.Salon.Models;

public class DiscoveredPrinter
{
    public string IpAddress { get; set; }
    public int Port { get; set; }
    public string DisplayName { get; set; }
}
