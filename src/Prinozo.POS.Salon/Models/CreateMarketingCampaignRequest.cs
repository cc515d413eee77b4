/*
 * Request to create a marketing campaign; it carries only a name.
 */
namespace Prinozo.POS.Salon.Models;

public class CreateMarketingCampaignRequest
{
    public string Name { get; set; }
}
