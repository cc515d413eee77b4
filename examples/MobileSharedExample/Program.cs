// Sign-in against the backend (e.g. the stand-in in stubs/BackendApi, user admin/admin123): login, profile, refresh,
// stored credentials, auto-login and logout, and the signed-in user as PrinozoAuthStateProvider sees it.
// The backend address is a setting: dotnet run --project examples/MobileSharedExample -- http://127.0.0.1:5080/
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Storage;
using MobileSharedExample;
using Prinozo.Mobile.Shared;

var baseAddress = new Uri(args.ElementAtOrDefault(0) ?? "http://127.0.0.1:5080/");
var storage = new MemoryStorage();
// The app host's part: the static SecureStorage.Default the provider reads is this storage.
typeof(SecureStorage).GetMethod("SetDefault", BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, [storage]);
var services = new ServiceCollection();
services.AddHttpClient(SharedConstants.HttpClientName, client => client.BaseAddress = baseAddress);
using var provider = services.BuildServiceProvider();
var auth = new AuthService(new HttpClient { BaseAddress = baseAddress }, storage, storage);
var tokens = new TokenService(storage, auth);
var authState = new PrinozoAuthStateProvider(provider.GetRequiredService<IHttpClientFactory>());

async Task ShowUser(string step)
{
    var user = (await authState.GetAuthenticationStateAsync()).User;
    Console.WriteLine($"{step}: {(user.Identity!.IsAuthenticated ? "signed in as " + user.FindFirst("name")!.Value : "anonymous")}");
}

Console.WriteLine($"Login with a wrong password: {await auth.LoginAsync("admin", "wrong")}");
Console.WriteLine($"Login: {await auth.LoginAsync("admin", "admin123")}");
var profile = await auth.GetUserProfileAsync();
Console.WriteLine($"Profile: {profile?.UserName} {profile?.FirstName} {profile?.LastName} <{profile?.Email}>");
await ShowUser("Auth state");
var before = await auth.GetTokenAsync();
Console.WriteLine($"Refresh: {await auth.RefreshTokenAsync()}, new token: {before != await auth.GetTokenAsync()}, valid: {await tokens.HasValidTokens()}");
Console.WriteLine($"Stored credentials: {await auth.GetStoredCredentialsAsync()}");
await auth.ClearTokensOnlyAsync();
Console.WriteLine($"Tokens cleared, valid token: {await tokens.GetValidAccessToken() != null}; auto-login: {await auth.TryAutoLoginAsync()}, user {await auth.GetCurrentUsernameAsync()}");
await auth.LogoutAsync();
Console.WriteLine($"Logout: stored credentials {(await auth.GetStoredCredentialsAsync())?.ToString() ?? "none"}");
await ShowUser("Auth state");
