/*
 * Declares the client contract for marketing campaign calls (list, fetch one by id, create,
 * update, delete, launch and cancel), each wrapping its result in MarketingApiResponse and taking
 * an optional cancellation token.
 */
using Prinozo.POS.Salon.Models;

namespace Prinozo.POS.Salon.Services
{
    /// <summary>
    /// Client for POS SalonApi endpoints (marketing campaigns, etc.).
    /// </summary>
    public interface ISalonApiService
    {
        #region Marketing Campaigns

        Task<MarketingApiResponse<List<MarketingCampaignViewModel>>> GetMarketingCampaignsAsync(CancellationToken cancellationToken = default);
        Task<MarketingApiResponse<MarketingCampaignViewModel>> GetMarketingCampaignAsync(Guid id, CancellationToken cancellationToken = default);
        /// <summary>
        /// Create and update share CreateMarketingCampaignRequest; update adds the id of the
        /// campaign to change.
        /// </summary>
        Task<MarketingApiResponse<MarketingCampaignViewModel>> CreateMarketingCampaignAsync(CreateMarketingCampaignRequest request, CancellationToken cancellationToken = default);
        Task<MarketingApiResponse<MarketingCampaignViewModel>> UpdateMarketingCampaignAsync(Guid id, CreateMarketingCampaignRequest request, CancellationToken cancellationToken = default);
        /// <summary>
        /// Delete, launch and cancel carry only a bool in Data; SalonApiService reports their
        /// failures through Success and Message rather than by throwing.
        /// </summary>
        Task<MarketingApiResponse<bool>> DeleteMarketingCampaignAsync(Guid id, CancellationToken cancellationToken = default);
        Task<MarketingApiResponse<bool>> LaunchMarketingCampaignAsync(Guid id, CancellationToken cancellationToken = default);
        Task<MarketingApiResponse<bool>> CancelMarketingCampaignAsync(Guid id, CancellationToken cancellationToken = default);

        #endregion
    }
}
