// Stand-in for the backend's report routes the salon's analytics use, computed from the stored "orders" (SaleOrderDto
// as camelCase JSON with its saleOrderItems and payments): orders in a date range, sale totals per day and staff
// revenue (payout = each item's subtotal times the staff member's "commissionRate" (1 when not stored) plus its tip;
// hours = the menu durations of the services they did).
using System.Text.Json.Nodes;
using static BackendApi.CheckInRoutes;

namespace BackendApi;

public static class ReportRoutes
{
    public static void MapReportRoutes(this WebApplication app)
    {
        var store = app.Services.GetRequiredService<Store>();

        var api = app.MapGroup("/api");

        api.MapGet("/Order/GetByDateRange", (DateTime startDate, DateTime endDate, string? status) =>
        {
            lock (store) return Results.Json(new JsonArray(OrdersIn(store, startDate, endDate, status).Select(o => o.DeepClone()).ToArray()));
        });

        api.MapGet("/Order/GetSaleAmountReportPerDay", (DateTime startDate, DateTime endDate, string? status) =>
        {
            lock (store)
                return Results.Json(OrdersIn(store, startDate, endDate, status)
                    .GroupBy(o => LocalDate(o["time"])!.Value)
                    .OrderBy(g => g.Key)
                    .Select(g => new { date = g.Key.ToString("yyyy-MM-dd"), grandTotal = g.Sum(o => (decimal?)o["grandTotal"] ?? 0), orderCount = g.Count() }));
        });

        api.MapGet("/User/GetUserRevenue", (DateTime startDate, DateTime endDate) =>
        {
            lock (store)
            {
                var minutes = store["salonCategories"].OfType<JsonObject>()
                    .SelectMany(c => (c["products"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                    .GroupBy(p => (string?)p["name"] ?? string.Empty)
                    .ToDictionary(g => g.Key, g => TimeSpan.TryParse((string?)g.First()["duration"], out var d) ? d.TotalMinutes : 0);
                var rates = store["staff"].OfType<JsonObject>()
                    .GroupBy(s => (string?)s["fullName"] ?? string.Empty)
                    .ToDictionary(g => g.Key, g => (double?)g.First()["commissionRate"] ?? 1);
                return Results.Json(OrdersIn(store, startDate, endDate, "All")
                    .SelectMany(o => (o["saleOrderItems"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                    .GroupBy(i => (string?)i["techUserName"] ?? string.Empty)
                    .Where(g => g.Key != string.Empty)
                    .Select(g =>
                    {
                        var rate = rates.GetValueOrDefault(g.Key, 1);
                        return new
                        {
                            userName = g.Key,
                            commissionRate = rate,
                            totalPayout = g.Sum(i => ((decimal?)i["subtotal"] ?? 0) * (decimal)rate + ((decimal?)i["tip"] ?? 0)),
                            totalWorkingHours = g.Sum(i => minutes.GetValueOrDefault((string?)i["productName"] ?? string.Empty) * ((int?)i["quantity"] ?? 1)) / 60
                        };
                    }));
            }
        });
    }

    /// <summary>Orders whose local day lies in the range, with the status asked for ("All" or none: every status).</summary>
    private static List<JsonObject> OrdersIn(Store store, DateTime startDate, DateTime endDate, string? status) =>
        store["orders"].OfType<JsonObject>()
            .Where(o => LocalDate(o["time"]) is { } day && day >= startDate.Date && day <= endDate.Date)
            .Where(o => string.IsNullOrEmpty(status) || status == "All" || (string?)o["status"] == status)
            .OrderBy(o => DateTimeOffset.Parse(o["time"]!.ToString()))
            .ToList();
}
