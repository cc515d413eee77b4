// Stand-in for the backend's database: the seed file's named collections, kept in memory.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace BackendApi;

/// <summary>
/// The stand-in's data: named collections of JSON objects, loaded from the seed file and kept in memory.
/// Callers lock the store while they read or change it.
/// </summary>
public class Store
{
    private readonly JsonObject _data;

    private Store(JsonObject data) => _data = data;

    public static Store Load(string path) =>
        new(File.Exists(path) ? JsonNode.Parse(PlaceSeedTimes(File.ReadAllText(path)))!.AsObject() : new JsonObject());

    /// <summary>
    /// Seed times written "today HH:mm", "today-N HH:mm" or "tomorrow HH:mm" (local) are placed on the day the stand-in
    /// starts, N days before it or the day after it, and stored in UTC.
    /// </summary>
    private static string PlaceSeedTimes(string seed) => Regex.Replace(seed, @"""(today|tomorrow)(-\d+)? (\d\d?:\d\d)""", m =>
        $"\"{DateTime.Today.AddDays(m.Groups[1].Value == "tomorrow" ? 1 : m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0)
            .Add(TimeSpan.Parse(m.Groups[3].Value)).ToUniversalTime():yyyy-MM-ddTHH:mm:ssZ}\"");

    /// <summary>The named collection, created empty when the seed has none.</summary>
    public JsonArray this[string name]
    {
        get
        {
            if (_data[name] is not JsonArray items)
                _data[name] = items = new JsonArray();
            return items;
        }
    }

    /// <summary>Adds the item with the next free integer "id" and returns it.</summary>
    public JsonObject Add(string name, JsonObject item)
    {
        var items = this[name];
        item["id"] = items.Select(i => (int?)i?["id"] ?? 0).DefaultIfEmpty(0).Max() + 1;
        items.Add(item);
        return item;
    }
}
