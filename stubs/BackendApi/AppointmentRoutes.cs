// Stand-in for the backend's appointment book (api/Appointment/...), on the stored collection "appointments"
// (AppointmentDto as camelCase JSON, times in UTC). A day asked for is the client's day in the zone its
// X-Timezone header names.
using System.Text.Json.Nodes;

namespace BackendApi;

public static class AppointmentRoutes
{
    public static void MapAppointmentRoutes(this WebApplication app)
    {
        var store = app.Services.GetRequiredService<Store>();

        var api = app.MapGroup("/api/Appointment");

        api.MapGet("/GetByDate", (DateTime date, HttpRequest request) =>
        {
            var zone = TimeZoneInfo.TryFindSystemTimeZoneById(request.Headers["X-Timezone"].ToString(), out var found) ? found : TimeZoneInfo.Local;
            lock (store)
                return Results.Json(new JsonArray(store["appointments"]
                    .Where(a => DateTimeOffset.TryParse((string?)(a?["startTime"] ?? a?["time"]), out var start)
                                && TimeZoneInfo.ConvertTime(start, zone).Date == date.Date)
                    .Select(a => a!.DeepClone()).ToArray()));
        });

        api.MapGet("/GetById", (int id) =>
        {
            lock (store)
                return Find(store, id) is { } appointment ? Results.Json(appointment.DeepClone()) : Results.NotFound();
        });

        api.MapPost("/Add", (JsonObject appointment) =>
        {
            if (appointment["startTime"] == null) return Results.BadRequest("Start time is required");
            appointment = (JsonObject)Camel(appointment);
            appointment["status"] ??= "Pending";
            lock (store) return Results.Json(store.Add("appointments", appointment).DeepClone());
        });

        api.MapPut("/UpdateStatus", (int id, string status) =>
        {
            lock (store)
            {
                if (Find(store, id) is not { } appointment) return Results.NotFound();
                appointment["status"] = status;
                return Results.Json(appointment.DeepClone());
            }
        });
    }

    /// <summary>The app posts its DTOs with PascalCase names; they are kept camelCase like the rest of the store.</summary>
    private static JsonNode? Camel(JsonNode? node) => node switch
    {
        JsonObject o => new JsonObject(o.Select(p => KeyValuePair.Create(char.ToLowerInvariant(p.Key[0]) + p.Key[1..], Camel(p.Value)))),
        JsonArray a => new JsonArray(a.Select(Camel).ToArray()),
        _ => node?.DeepClone()
    };

    private static JsonObject? Find(Store store, int id) =>
        store["appointments"].OfType<JsonObject>().FirstOrDefault(a => (int?)a["id"] == id);
}
