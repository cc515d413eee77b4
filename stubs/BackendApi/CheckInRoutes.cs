// Stand-in for the backend's check-in routes (customers by phone, today's appointments, sign-ins,
// the kiosk's service menu, promo video and pass cards), on the stored collections "customers",
// "appointments", "customerSignIns", "checkInCategories", "checkInSettings" and "checkInEmails".
using System.Text.Json.Nodes;

namespace BackendApi;

public static class CheckInRoutes
{
    public static void MapCheckInRoutes(this WebApplication app)
    {
        var store = app.Services.GetRequiredService<Store>();

        var api = app.MapGroup("/api");

        api.MapGet("/Customer/GetByPhone", (string phone) =>
        {
            lock (store)
            {
                var customer = store["customers"].FirstOrDefault(c => Digits(c?["phone"]) == Digits(phone));
                return customer == null ? Results.NotFound() : Results.Json(customer.DeepClone());
            }
        });

        api.MapGet("/Customer/SearchByPhone", (string phoneNumberPart) =>
        {
            lock (store)
                return Results.Json(new JsonArray(store["customers"]
                    .Where(c => Digits(c?["phone"]).Contains(Digits(phoneNumberPart))).Take(10).Select(c => c!.DeepClone()).ToArray()));
        });

        api.MapGet("/Customer/GetAll", () =>
        {
            lock (store) return Results.Json(store["customers"].DeepClone());
        });

        api.MapPost("/Customer/Add", (JsonObject customer) =>
        {
            if (Digits(customer["phone"]).Length == 0) customer["phone"] = customer["phoneNumber"]?.DeepClone(); // the salon's form sends phoneNumber
            if (Digits(customer["phone"]).Length == 0) return Results.BadRequest("Phone number is required");
            lock (store) return Results.Json(store.Add("customers", customer).DeepClone());
        });

        api.MapGet("/Appointment/CheckAppointmentByPhoneAndDate", (string phoneNumber, DateTime date) =>
        {
            lock (store)
            {
                var appointments = store["appointments"]
                    .Where(a => Digits(a?["customerPhone"]) == Digits(phoneNumber) && LocalDate(a?["time"]) == date.Date)
                    .Select(a => WallClock(a!.DeepClone(), "time", "startTime", "endTime")).ToArray();
                return Results.Json(new JsonObject
                {
                    ["hasAppointment"] = appointments.Length > 0,
                    ["appointments"] = new JsonArray(appointments)
                });
            }
        });

        api.MapPost("/CustomerSignIn/SignIn", (JsonObject signIn) =>
        {
            if (Digits(signIn["phone"]).Length == 0) return Results.BadRequest("Phone number is required");
            signIn["status"] ??= "Pending";
            signIn["time"] ??= DateTime.UtcNow;
            signIn.Remove("fullName");
            lock (store) return Results.Json(store.Add("customerSignIns", signIn).DeepClone());
        });

        api.MapGet("/CustomerSignIn/GetAllByStatus", (string status, DateTime date) =>
        {
            lock (store) return Results.Json(SignInsOn(store, date, status));
        });

        api.MapGet("/CheckIn/GetServiceCategories", () =>
        {
            lock (store) return Results.Json(store["checkInCategories"].DeepClone());
        });

        api.MapGet("/CheckIn/GetVideoUrl", () =>
        {
            lock (store) return Results.Json(new JsonObject { ["videoUrl"] = store["checkInSettings"].FirstOrDefault()?["videoUrl"]?.DeepClone() });
        });

        // The pass card's link names this server's pass card page (no app code opens it, so it is not served here);
        // a sign-in with an email address also gets the link by email (kept in "checkInEmails", as no mail is sent from this machine).
        api.MapPost("/CheckIn/CreatePassCard", (int signInId, HttpRequest request) =>
        {
            lock (store)
            {
                var signIn = store["customerSignIns"].FirstOrDefault(s => (int?)s?["id"] == signInId);
                if (signIn == null) return Results.NotFound();
                var url = $"{request.Scheme}://{request.Host}/api/CheckIn/PassCard?signInId={signInId}";
                var email = (string?)signIn["emailAddress"];
                if (!string.IsNullOrWhiteSpace(email))
                    store.Add("checkInEmails", new JsonObject { ["to"] = email, ["subject"] = "Your pass card", ["body"] = url });
                return Results.Json(new JsonObject { ["url"] = url, ["emailSent"] = !string.IsNullOrWhiteSpace(email) });
            }
        });
    }

    private static JsonArray SignInsOn(Store store, DateTime date, string status) =>
        new(store["customerSignIns"]
            .Where(s => LocalDate(s?["time"]) == date.Date && string.Equals((string?)s?["status"], status, StringComparison.OrdinalIgnoreCase))
            .Select(s => s!.DeepClone()).ToArray());

    internal static string Digits(JsonNode? value) => Digits(value?.ToString());

    internal static string Digits(string? value) => new((value ?? string.Empty).Where(char.IsDigit).ToArray());

    /// <summary>Stored times are UTC; the date asked for is the kiosk's local business day.</summary>
    internal static DateTime? LocalDate(JsonNode? time) =>
        DateTimeOffset.TryParse(time?.ToString(), out var value) ? value.LocalDateTime.Date : null;

    /// <summary>The kiosk shows an appointment's times as they come, so they go out as the shop's wall-clock time.</summary>
    private static JsonNode WallClock(JsonNode item, params string[] fields)
    {
        foreach (var field in fields)
            if (DateTimeOffset.TryParse(item[field]?.ToString(), out var value)) item[field] = value.LocalDateTime.ToString("yyyy-MM-ddTHH:mm:ss");
        return item;
    }
}
