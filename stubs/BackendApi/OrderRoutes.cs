// Stand-in for the backend's order, payment, gift card, promo code and settings routes (not the real service).
// "orders" holds SaleOrderDto-shaped JSON with its "saleOrderItems" and "payments": every payment added or removed
// recomputes the order's balanceDue, tips, paid and status. Gift cards ("orderGiftCards") keep their balance and
// transactions; promo codes ("orderPromoCodes") are checked for expiry, single use, minimum amount and customer;
// settings ("orderSettings") are stored by name with their JSON text as the value. Also the customer's reward points.
using System.Globalization;
using System.Text.Json.Nodes;

namespace BackendApi;

public static class OrderRoutes
{
    public static void MapOrderRoutes(this WebApplication app)
    {
        var store = app.Services.GetRequiredService<Store>();
        var api = app.MapGroup("api");

        JsonObject? Find(string collection, Func<JsonObject, bool> match) => store[collection].OfType<JsonObject>().FirstOrDefault(match);
        JsonObject? Order(int id) => Find("orders", o => (int?)o["id"] == id);
        IEnumerable<(JsonObject Order, JsonObject Payment)> Payments() =>
            store["orders"].OfType<JsonObject>().SelectMany(o => o["payments"]!.AsArray().OfType<JsonObject>().Select(p => (o, p)));

        api.MapGet("/Order/GetById", (int id) => { lock (store) return Order(id) is { } o ? Results.Json(o) : Results.NotFound(); });
        api.MapPost("/Order/Add", (JsonObject order) =>
        {
            lock (store)
            {
                order["payments"] = new JsonArray();
                var added = store.Add("orders", order);
                added["orderNumber"] = $"SO{(int)added["id"]!:00000}";
                return Results.Json(Recompute(added));
            }
        });

        api.MapPost("/Payment/Add", (int orderId, JsonObject payment) =>
        {
            lock (store)
            {
                if (Order(orderId) is not { } order) return Results.NotFound($"Order {orderId} not found");
                payment["id"] = Payments().Select(p => (int?)p.Payment["id"] ?? 0).DefaultIfEmpty(0).Max() + 1;
                payment["saleOrderId"] = orderId;
                payment["time"] ??= DateTime.Now;
                order["payments"]!.AsArray().Add(payment);
                Recompute(order);
                return Results.Json((int)payment["id"]!);
            }
        });
        api.MapDelete("/Payment/Remove", (int id) =>
        {
            lock (store)
            {
                if (Payments().FirstOrDefault(p => (int?)p.Payment["id"] == id) is not { Order: not null } found) return Results.NotFound();
                found.Order["payments"]!.AsArray().Remove(found.Payment);
                Recompute(found.Order);
                return Results.Ok();
            }
        });

        api.MapGet("/GiftCard/GetByCode", (string code) => { lock (store) return Find("orderGiftCards", g => (string?)g["cardNumber"] == code) is { } g ? Results.Json(g) : Results.NotFound(); });
        api.MapPost("/GiftCard/AddTransaction", (int id, JsonObject transaction) =>
        {
            lock (store)
            {
                if (Find("orderGiftCards", g => (int?)g["id"] == id) is not { } card) return Results.NotFound();
                var balance = (decimal)card["currentBalance"]! + ((decimal?)transaction["amount"] ?? 0);
                if (balance < 0) return Results.BadRequest($"Gift card {card["cardNumber"]} has only {(decimal)card["currentBalance"]!:0.00}");
                card["currentBalance"] = balance;
                ((card["transactions"] ??= new JsonArray()) as JsonArray)!.Add(transaction);
                return Results.Ok();
            }
        });

        api.MapGet("/PromoCode/Validate", (string code, decimal orderAmount, int? customerId) =>
        {
            lock (store) return Results.Json(Validate(Find("orderPromoCodes", p => string.Equals((string?)p["code"], code, StringComparison.OrdinalIgnoreCase)), orderAmount, customerId));
        });
        api.MapPost("/PromoCode/Redeem", (string code, int orderId, decimal orderAmount, int? customerId) =>
        {
            lock (store)
            {
                var promo = Find("orderPromoCodes", p => string.Equals((string?)p["code"], code, StringComparison.OrdinalIgnoreCase));
                var check = Validate(promo, orderAmount, customerId);
                if (!(bool)check["isValid"]!) return Results.BadRequest((string?)check["message"]);
                promo!["redeemedOrderId"] = orderId;
                return Results.Json(promo);
            }
        });

        api.MapGet("/Setting/GetByName", (string name) => { lock (store) return Find("orderSettings", s => (string?)s["name"] == name) is { } s ? Results.Json(s) : Results.NotFound(); });
        api.MapPut("/Setting/Save", (JsonObject setting) =>
        {
            lock (store)
            {
                if (Find("orderSettings", s => (string?)s["name"] == (string?)setting["name"]) is { } old) old["value"] = setting["value"]?.DeepClone();
                else store.Add("orderSettings", setting);
                return Results.Ok();
            }
        });

        api.MapGet("/Customer/GetById", (int id) => { lock (store) return Find("customers", c => (int?)c["id"] == id) is { } c ? Results.Json(c) : Results.NotFound(); });
        api.MapPut("/Customer/UpdateRewardPoints", (int id, string rewardpoints) =>
        {
            lock (store)
            {
                if (Find("customers", c => (int?)c["id"] == id) is not { } customer) return Results.NotFound();
                customer["currentRewardPoints"] = decimal.Parse(rewardpoints, CultureInfo.InvariantCulture);
                return Results.Ok();
            }
        });
    }

    /// <summary>What is paid (every payment's base amount: sales, redemptions, discounts) against the grand total.</summary>
    private static JsonObject Recompute(JsonObject order)
    {
        var payments = order["payments"]!.AsArray().OfType<JsonObject>().ToList();
        var balance = ((decimal?)order["grandTotal"] ?? 0) - payments.Sum(p => (decimal?)p["baseAmount"] ?? 0);
        order["tips"] = payments.Sum(p => (decimal?)p["tip"] ?? 0);
        order["balanceDue"] = Math.Max(balance, 0);
        order["paid"] = balance <= 0.01m;
        order["status"] = balance <= 0.01m ? "Paid" : "Open";
        return order;
    }

    private static JsonObject Validate(JsonObject? promo, decimal orderAmount, int? customerId)
    {
        JsonObject Refused(string message) => new() { ["isValid"] = false, ["message"] = message, ["discountAmount"] = 0 };
        if (promo == null) return Refused("Promo code not found");
        if ((DateTime?)promo["expiryDate"] is { } expiry && expiry < DateTime.Now) return Refused("Promo code has expired");
        if (promo["redeemedOrderId"] != null) return Refused("Promo code has already been used");
        if ((int?)promo["customerId"] is { } owner && owner != customerId) return Refused("Promo code belongs to another customer");
        var minimum = (decimal?)promo["minOrderAmount"] ?? 0;
        if (orderAmount < minimum) return Refused($"Order must be at least {minimum.ToString("0.00", CultureInfo.InvariantCulture)}");
        var percent = (decimal?)promo["discountPercent"] ?? 0;
        var discount = Math.Min(percent > 0 ? Math.Round(orderAmount * percent / 100, 2) : (decimal?)promo["discountAmount"] ?? 0, orderAmount);
        return new() { ["isValid"] = true, ["message"] = $"{promo["code"]} applied", ["discountAmount"] = discount };
    }
}
