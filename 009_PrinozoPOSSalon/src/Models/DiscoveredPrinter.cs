namespace Prinozo.POS.Salon.Models;

public class DiscoveredPrinter
{
    public string IpAddress { get; set; }
    public string DisplayName { get; set; }
}
