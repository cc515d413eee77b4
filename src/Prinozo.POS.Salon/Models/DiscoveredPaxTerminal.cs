/*
 * A terminal found on the network: IP address, serial number and details.
 */
namespace Prinozo.POS.Salon.Models;

public class DiscoveredPaxTerminal
{
    public string IpAddress { get; set; }
    public string SerialNumber { get; set; }
    public string DetailedInfo { get; set; }
}
