using System.Text.Json.Nodes;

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
        new(File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path))!.AsObject() : new JsonObject());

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
