// Stand-in for the backend's admin routes the salon calls: the latest app version (collection "adminAppVersion"),
// the update packages (files in the folder given by --downloads, default "downloads" beside the seed) and the
// marketing campaigns (collection "adminCampaigns", identified by GUID, answered as { success, message, data }).
using System.Text.Json.Nodes;

namespace BackendApi;

public static class AdminRoutes
{
    public static void MapAdminRoutes(this WebApplication app)
    {
        var store = app.Services.GetRequiredService<Store>();
        var downloads = app.Configuration["downloads"] ?? Path.Combine(AppContext.BaseDirectory, "downloads");

        app.MapGet("/api/Setting/GetAppVersion", () =>
        {
            lock (store) return Results.Json(new { version = (string?)store["adminAppVersion"].LastOrDefault()?["version"] });
        });

        app.MapGet("/downloads/{name}", (string name) =>
        {
            var path = Path.Combine(downloads, Path.GetFileName(name));
            return File.Exists(path) ? Results.File(path, "application/octet-stream", name) : Results.NotFound();
        });

        var campaigns = app.MapGroup("/api/marketing/campaigns");
        JsonObject? Find(Guid id) => store["adminCampaigns"].OfType<JsonObject>().FirstOrDefault(c => (Guid?)c["id"] == id);
        IResult NotFound(Guid id) => Results.NotFound(new { success = false, message = $"Campaign {id} not found" });

        campaigns.MapGet("", () =>
        {
            lock (store) return AiRoutes.Ok(store["adminCampaigns"].DeepClone());
        });
        campaigns.MapGet("/{id:guid}", (Guid id) =>
        {
            lock (store) return Find(id) is { } campaign ? AiRoutes.Ok(campaign.DeepClone()) : NotFound(id);
        });
        campaigns.MapPost("", (JsonObject body) =>
        {
            body["id"] = Guid.NewGuid();
            body["status"] = "Draft";
            lock (store) store["adminCampaigns"].Add(body);
            return AiRoutes.Ok(body.DeepClone());
        });
        campaigns.MapPut("/{id:guid}", (Guid id, JsonObject body) =>
        {
            lock (store)
            {
                if (Find(id) is not { } campaign) return NotFound(id);
                foreach (var (key, value) in body.Where(p => p.Key is not ("id" or "status")).ToList())
                    campaign[key] = value?.DeepClone();
                return AiRoutes.Ok(campaign.DeepClone());
            }
        });
        campaigns.MapDelete("/{id:guid}", (Guid id) =>
        {
            lock (store) return store["adminCampaigns"].Remove(Find(id)) ? AiRoutes.Ok(true) : NotFound(id);
        });
        campaigns.MapPost("/{id:guid}/launch", (Guid id) => SetStatus(id, "Launched"));
        campaigns.MapPost("/{id:guid}/cancel", (Guid id) => SetStatus(id, "Cancelled"));

        IResult SetStatus(Guid id, string status)
        {
            lock (store)
            {
                if (Find(id) is not { } campaign) return NotFound(id);
                campaign["status"] = status;
                return AiRoutes.Ok(true);
            }
        }
    }
}
