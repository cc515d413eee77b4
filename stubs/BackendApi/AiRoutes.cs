// Stand-in for the AI model behind the backend's api/ai routes (not a real model): every reply is built from the
// prompt it is given. Replies are wrapped as the apps' ApiResponse<T> ({ success, message, data }).
using System.Text.Json.Nodes;

namespace BackendApi;

public static class AiRoutes
{
    public static IResult Ok(object? data) => Results.Json(new { success = true, message = "OK", data });

    /// <summary>
    /// A reply that restates the prompt's question (the support chat's "User question:" line, else the first
    /// line), so callers see it was read.
    /// </summary>
    public static string Reply(string? prompt)
    {
        var lines = (prompt ?? string.Empty).Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        var topic = lines.FirstOrDefault(l => l.StartsWith("User question:"))?["User question:".Length..].Trim()
            ?? lines.FirstOrDefault() ?? "your question";
        return $"About \"{topic}\": here is what I suggest, based on what you sent.";
    }

    public static void MapAiRoutes(this WebApplication app)
    {
        var api = app.MapGroup("/api/ai");
        api.MapGet("/status", () => Ok(true));
        api.MapPost("/chat", (JsonObject body) =>
            Ok(new { isServiceAvailable = true, content = Reply((string?)body["prompt"]) }));
    }
}
