// Stand-in for the backend's customer report routes and customer update: rows computed from the stored
// collections "customers", "customerSignIns" and "orders" (a visit is a day with a sign-in or an order).
using System.Globalization;
using System.Text.Json.Nodes;
using static BackendApi.CheckInRoutes;

namespace BackendApi;

public static class CustomerRoutes
{
    public static void MapCustomerRoutes(this WebApplication app)
    {
        var store = app.Services.GetRequiredService<Store>();

        var api = app.MapGroup("/api/customer");

        api.MapGet("/GetAllCustomerReport", (int? page, int? pageSize, string? sortBy, bool? sortAscending, string? searchText) =>
        {
            lock (store)
            {
                var rows = Rows(store, DateTime.MinValue, DateTime.MaxValue).Where(r => Matches(r, searchText));
                return Results.Json(Page(Sort(rows, sortBy ?? "FullName", sortAscending ?? true), page ?? 1, pageSize ?? 20));
            }
        });

        api.MapGet("/GetCustomerReportByDateRange", (DateTime startDate, DateTime endDate, int? page, int? pageSize) =>
        {
            lock (store)
            {
                var rows = Rows(store, startDate.Date.ToUniversalTime(), endDate.Date.AddDays(1).ToUniversalTime()).Where(r => (int)r["totalVisits"]! > 0);
                return Results.Json(Page(Sort(rows, "LastVisit", false), page ?? 1, pageSize ?? 20));
            }
        });

        // Customers who came at least once but not within the last periodInDays days.
        api.MapGet("/GetNonVisitCustomerReport", (int? periodInDays, int? page, int? pageSize, string? sortBy, bool? sortAscending) =>
        {
            var since = DateTime.UtcNow.AddDays(-(periodInDays ?? 30));
            lock (store)
            {
                var rows = Rows(store, DateTime.MinValue, DateTime.MaxValue)
                    .Where(r => r["lastVisit"] != null && (DateTime)r["lastVisit"]! < since);
                return Results.Json(Page(Sort(rows, sortBy ?? "DaysSinceLastVisit", sortAscending ?? false), page ?? 1, pageSize ?? 20));
            }
        });

        // Reward points change only through their own route, so a form's zero does not wipe them.
        api.MapPut("/update", (int id, JsonObject customer) =>
        {
            lock (store)
            {
                var stored = store["customers"].OfType<JsonObject>().FirstOrDefault(c => (int?)c["id"] == id);
                if (stored == null) return Results.NotFound($"Customer {id} not found");
                foreach (var (key, value) in customer.ToList())
                    if (key is not ("id" or "customerId" or "currentRewardPoints") && value != null)
                        stored[key] = value.DeepClone();
                if (customer["phoneNumber"] != null) stored["phone"] = customer["phoneNumber"]!.DeepClone();
                return Results.Json(stored.DeepClone());
            }
        });
    }

    /// <summary>One CustomerReportDto per stored customer, counting only visits in [from, to).</summary>
    private static List<JsonObject> Rows(Store store, DateTime from, DateTime to)
    {
        var visits = store["customerSignIns"].Concat(store["orders"]).OfType<JsonObject>()
            .Select(v => (customer: (int?)v["customerId"], phone: Digits(v["phone"]), time: Time(v["time"]), total: Number(v["grandTotal"])))
            .Where(v => v.time >= from && v.time < to).ToList();
        return store["customers"].OfType<JsonObject>().Select(c =>
        {
            var id = (int)c["id"]!;
            var phone = Digits(c["phone"]);
            var mine = visits.Where(v => v.customer == id || (v.customer == null && phone.Length > 0 && v.phone == phone)).ToList();
            var row = new JsonObject
            {
                ["customerId"] = id,
                ["fullName"] = string.Join(" ", new[] { c["firstName"], c["middleName"], c["lastName"] }
                    .Select(n => (string?)n).Where(n => !string.IsNullOrWhiteSpace(n))),
                ["lastVisit"] = mine.Count == 0 ? null : mine.Max(v => v.time),
                ["daysSinceLastVisit"] = mine.Count == 0 ? null : (int)(DateTime.UtcNow - mine.Max(v => v.time)).TotalDays,
                ["totalVisits"] = mine.Select(v => v.time.ToLocalTime().Date).Distinct().Count(),
                ["totalPurchaseAmount"] = mine.Sum(v => v.total),
                ["currentRewardPoints"] = c["currentRewardPoints"]?.DeepClone() ?? 0
            };
            foreach (var key in new[] { "firstName", "middleName", "lastName", "countryCode", "phone", "birthInfo", "gender", "remark" })
                row[key] = c[key]?.DeepClone();
            return row;
        }).ToList();
    }

    private static bool Matches(JsonObject row, string? text) =>
        string.IsNullOrWhiteSpace(text)
        || ((string?)row["fullName"] ?? "").Contains(text.Trim(), StringComparison.OrdinalIgnoreCase)
        || (Digits(text).Length > 0 && Digits(row["phone"]).Contains(Digits(text)));

    /// <summary>Sorts by a CustomerReportDto member name; DaysSinceLastVisit is LastVisit the other way round.</summary>
    private static IEnumerable<JsonObject> Sort(IEnumerable<JsonObject> rows, string sortBy, bool ascending)
    {
        if (sortBy.Equals("DaysSinceLastVisit", StringComparison.OrdinalIgnoreCase))
            (sortBy, ascending) = ("LastVisit", !ascending);
        var key = char.ToLowerInvariant(sortBy[0]) + sortBy[1..];
        Func<JsonObject, IComparable?> value = key switch
        {
            "lastVisit" => r => r["lastVisit"] == null ? DateTime.MinValue : (DateTime)r["lastVisit"]!,
            "totalVisits" or "currentRewardPoints" or "totalPurchaseAmount" => r => Number(r[key]),
            _ => r => ((string?)r[key] ?? "").ToLowerInvariant()
        };
        return ascending ? rows.OrderBy(value) : rows.OrderByDescending(value);
    }

    private static JsonObject Page(IEnumerable<JsonObject> rows, int page, int pageSize)
    {
        var all = rows.ToList();
        return new JsonObject
        {
            ["items"] = new JsonArray(all.Skip((Math.Max(page, 1) - 1) * pageSize).Take(pageSize).Select(r => (JsonNode)r).ToArray()),
            ["totalCount"] = all.Count,
            ["page"] = page,
            ["pageSize"] = pageSize
        };
    }

    private static DateTime Time(JsonNode? node) =>
        DateTime.TryParse((string?)node?.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var time)
            ? time : DateTime.MinValue;

    private static decimal Number(JsonNode? node) =>
        decimal.TryParse(node?.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out var number) ? number : 0;
}
