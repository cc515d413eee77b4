namespace Prinozo.POS.Salon.Models;

/// <summary>A marketing campaign as the salon API sends it (SalonApiService passes it through whole).</summary>
public class MarketingCampaignViewModel
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Status { get; set; }
}
