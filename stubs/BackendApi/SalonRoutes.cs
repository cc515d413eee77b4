// Stand-in for the backend's routes the salon app calls when it starts: the store's service menu
// (collection "salonCategories", each with its "products") and its staff (collection "staff").
namespace BackendApi;

public static class SalonRoutes
{
    public static void MapSalonRoutes(this WebApplication app)
    {
        var store = app.Services.GetRequiredService<Store>();
        var api = app.MapGroup("/api");

        api.MapGet("/Menu/GetCategoriesIncludeProducts", () =>
        {
            lock (store) return Results.Json(store["salonCategories"].DeepClone());
        });

        api.MapGet("/User/GetAll", () =>
        {
            lock (store) return Results.Json(store["staff"].DeepClone());
        });
    }
}
