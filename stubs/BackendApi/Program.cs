// Stand-in for the product's backend server (not the real service): an ASP.NET Core app on 127.0.0.1 that keeps its
// data in memory, seeded from seed.json. Every route takes an optional store-name prefix ("{store}/api/...").
// Start: dotnet run --project stubs/BackendApi [-- --urls http://127.0.0.1:5080 --seed path/to/seed.json]
using BackendApi;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://127.0.0.1:5080");
builder.Services.AddSingleton(Store.Load(builder.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json")));
var app = builder.Build();

// "{store}/api/..." is served as "api/...": the store name only selects the tenant on the real server.
app.Use((context, next) =>
{
    var segments = context.Request.Path.Value!.Split('/', StringSplitOptions.RemoveEmptyEntries);
    if (segments.Length > 1 && segments[0] != "api" && segments[1].Equals("api", StringComparison.OrdinalIgnoreCase))
        context.Request.Path = "/" + string.Join('/', segments.Skip(1));
    return next(context);
});
app.UseRouting(); // after the prefix is stripped, so routes match the stripped path

app.MapCheckInRoutes();

app.MapAuthRoutes();
app.MapSpinRoutes();
app.MapSalonRoutes();
app.MapAiRoutes();
app.MapAdminRoutes();
app.MapCustomerRoutes();
app.MapReportRoutes();
app.MapAppointmentRoutes();
app.MapOrderRoutes();
app.Run();

public partial class Program;
