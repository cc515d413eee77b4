/*
 * A suggested service bundle: its services, bundle and separate prices, potential revenue and
 * reasoning.
 */
namespace Prinozo.POS.Salon.Models;

public class ServiceBundle
{
    public string BundleName { get; set; }
    public decimal BundlePrice { get; set; }
    public decimal IndividualPrice { get; set; }
    public decimal PotentialRevenue { get; set; }
    public string Reasoning { get; set; }
    public List<string> Services { get; set; }
}
