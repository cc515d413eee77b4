// Stand-in for the device's secure storage and preferences (MAUI Essentials has no implementation off-device): values
// kept in memory for the life of the process.
using Microsoft.Maui.Storage;

namespace MobileSharedExample;

public class MemoryStorage : ISecureStorage, IPreferences
{
    private readonly Dictionary<string, object?> _values = new();

    public Task<string?> GetAsync(string key) => Task.FromResult(_values.GetValueOrDefault(key) as string);
    public Task SetAsync(string key, string value) { _values[key] = value; return Task.CompletedTask; }
    public bool Remove(string key) { lock (_values) return _values.Remove(key); }
    public void RemoveAll() => _values.Clear();
    public bool ContainsKey(string key, string? sharedName = null) => _values.ContainsKey(key);
    public void Remove(string key, string? sharedName = null) => Remove(key);
    public void Clear(string? sharedName = null) => _values.Clear();
    public void Set<T>(string key, T value, string? sharedName = null) => _values[key] = value;
    public T Get<T>(string key, T defaultValue, string? sharedName = null) =>
        _values.TryGetValue(key, out var value) ? (T)value! : defaultValue;
}
