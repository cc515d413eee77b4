/*
 * In-memory cache over MemoryCache with a default lifetime for each entry. GetOrCreateAsync runs
 * the factory only on a miss. ClearAsync swaps in a fresh instance before disposing the old one,
 * so later calls never reach a disposed cache.
 */
using Microsoft.Extensions.Caching.Memory;

namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Keeps fetched data in memory for a while (30 minutes unless the caller says otherwise).
/// </summary>
public class CacheService : ICacheService
{
    private static readonly TimeSpan DefaultExpiration = TimeSpan.FromMinutes(30);
    private MemoryCache _cache = new(new MemoryCacheOptions());

    public async Task<T> GetOrCreateAsync<T>(string key, Func<Task<T>> factory, TimeSpan? expiration = null)
    {
        if (_cache.TryGetValue(key, out T? cached))
            return cached!;
        var value = await factory();
        // Null results are returned but not stored, so the next call runs the factory again.
        if (value != null)
            _cache.Set(key, value, expiration ?? DefaultExpiration);
        return value;
    }

    public Task<T> GetAsync<T>(string key)
    {
        return Task.FromResult(_cache.TryGetValue(key, out T? value) ? value! : default!);
    }

    public Task SetAsync<T>(string key, T value, TimeSpan? expiration = null)
    {
        _cache.Set(key, value, expiration ?? DefaultExpiration);
        return Task.CompletedTask;
    }

    public Task RemoveAsync(string key)
    {
        _cache.Remove(key);
        return Task.CompletedTask;
    }

    public Task ClearAsync()
    {
        // The field is replaced first, so only the detached instance gets disposed.
        var old = _cache;
        _cache = new MemoryCache(new MemoryCacheOptions());
        old.Dispose();
        return Task.CompletedTask;
    }

    public Task CleanupOldCacheAsync()
    {
        // A zero percentage makes Compact drop only entries that have already expired.
        _cache.Compact(0);
        return Task.CompletedTask;
    }
}
