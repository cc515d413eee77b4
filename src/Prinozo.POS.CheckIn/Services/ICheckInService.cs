using Prinozo.POS.CheckIn.Models;

namespace Prinozo.POS.CheckIn.Services;

/// <summary>
/// The kiosk's own backend data: the service menu, the promo video and the pass card of a sign-in.
/// </summary>
public interface ICheckInService
{
    Task<List<ServiceCategoryModel>> GetServiceCategoriesAsync();
    Task<string> GetVideoUrlAsync();
    Task<(string Url, bool EmailSent)> CreatePassCardAsync(int signInId);
}
