/*
 * Async get, set-with-expiry and remove by string key over a cache.
 */
namespace Prinozo.POS.CheckIn.Services;

public interface ICacheService
{
    Task<T?> GetAsync<T>(string key);
    Task SetAsync<T>(string key, T value, TimeSpan expiry);
    Task RemoveAsync(string key);
}
