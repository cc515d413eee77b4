/*
 * Keeps cache entries in a thread-safe dictionary, each entry holding its value and a UTC expiry
 * time. Reads return only a live entry of the requested type and evict anything else under that
 * key. Writes overwrite, and RemoveAsync evicts directly. All calls finish synchronously and
 * return completed tasks.
 */
using System.Collections.Concurrent;

namespace Prinozo.POS.CheckIn.Services;

/// <summary>
/// In-memory cache; an entry past its expiry reads as missing.
/// </summary>
public class CacheService : ICacheService
{
    private readonly ConcurrentDictionary<string, (object? Value, DateTime Expires)> _entries = new();

    public Task<T?> GetAsync<T>(string key)
    {
        // A hit needs the key present, the expiry still in the future and the value of type T; a
        // stored null never matches "is T", so it reads as missing.
        if (_entries.TryGetValue(key, out var entry) && entry.Expires > DateTime.UtcNow && entry.Value is T value)
        {
            return Task.FromResult<T?>(value);
        }

        // Any miss removes the key, so a live entry read with the wrong type is evicted too.
        _entries.TryRemove(key, out _);
        return Task.FromResult<T?>(default);
    }

    public Task SetAsync<T>(string key, T value, TimeSpan expiry)
    {
        // Overwrites any existing entry; a zero or negative expiry stores an entry that already
        // reads as missing.
        _entries[key] = (value, DateTime.UtcNow + expiry);
        return Task.CompletedTask;
    }

    public Task RemoveAsync(string key)
    {
        _entries.TryRemove(key, out _);
        return Task.CompletedTask;
    }
}
