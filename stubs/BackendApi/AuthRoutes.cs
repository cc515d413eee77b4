// Stand-in for the backend's sign-in service (api/authenticate/...): checks the users of the seed file ("users":
// username, password, email, firstName, lastName) and hands out JWTs signed with a key made at start.
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using Microsoft.IdentityModel.Tokens;

namespace BackendApi;

public static class AuthRoutes
{
    private static readonly SymmetricSecurityKey Key = new(RandomNumberGenerator.GetBytes(32));
    private static readonly JwtSecurityTokenHandler Handler = new() { MapInboundClaims = false };

    public static void MapAuthRoutes(this WebApplication app)
    {
        var store = app.Services.GetRequiredService<Store>();
        var minutes = int.Parse(app.Configuration["tokenMinutes"] ?? "60");

        app.MapPost("api/authenticate/login", (JsonObject body) =>
        {
            var user = FindUser(store, (string?)body["username"]);
            if (user == null || (string?)user["password"] != (string?)body["password"])
                return Results.Json(new JsonObject { ["Message"] = "The username or password is incorrect" }, statusCode: 401);
            return Results.Ok(Tokens((string)user["username"]!, minutes));
        });

        app.MapPost("api/authenticate/refresh-token", (JsonObject body) =>
        {
            var refresh = Validate((string?)body["refreshToken"]);
            if (refresh?.FindFirst("token_use")?.Value != "refresh" || FindUser(store, refresh.FindFirst("sub")!.Value) == null)
                return Results.Json(new JsonObject { ["Message"] = "Invalid refresh token" }, statusCode: 401);
            return Results.Ok(Tokens(refresh.FindFirst("sub")!.Value, minutes));
        });

        app.MapGet("api/authenticate/profile", (HttpRequest request) =>
        {
            var access = Validate(request.Headers.Authorization.ToString().Replace("Bearer ", ""));
            var user = access?.FindFirst("token_use")?.Value == "access" ? FindUser(store, access.FindFirst("sub")!.Value) : null;
            if (user == null)
                return Results.Unauthorized();
            return Results.Ok(new
            {
                userName = (string?)user["username"], email = (string?)user["email"],
                firstName = (string?)user["firstName"], lastName = (string?)user["lastName"],
            });
        });
    }

    private static JsonObject? FindUser(Store store, string? username)
    {
        lock (store)
            return store["users"].OfType<JsonObject>().FirstOrDefault(u =>
                string.Equals((string?)u["username"], username, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>Both the login reply (token, utcExp) and the token pair (accessToken, refreshToken).</summary>
    private static object Tokens(string username, int minutes)
    {
        var expires = DateTime.UtcNow.AddMinutes(minutes);
        var token = Jwt(username, "access", expires);
        return new { token, accessToken = token, refreshToken = Jwt(username, "refresh", expires.AddDays(7)), utcExp = expires };
    }

    private static string Jwt(string username, string use, DateTime expires) => Handler.WriteToken(new JwtSecurityToken(
        claims: [new Claim("sub", username), new Claim("name", username), new Claim("token_use", use),
            new Claim("jti", Guid.NewGuid().ToString())],
        expires: expires,
        signingCredentials: new SigningCredentials(Key, SecurityAlgorithms.HmacSha256)));

    private static ClaimsPrincipal? Validate(string? jwt)
    {
        try
        {
            return Handler.ValidateToken(jwt, new TokenValidationParameters
            {
                IssuerSigningKey = Key, ValidateIssuer = false, ValidateAudience = false, ClockSkew = TimeSpan.Zero,
            }, out _);
        }
        catch (Exception)
        {
            return null;
        }
    }
}
