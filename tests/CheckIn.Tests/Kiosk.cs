using System.Net.Http.Json;
using MauiHost;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Prinozo.DataModels.Dto;
using Prinozo.POS.CheckIn;
using Prinozo.POS.CheckIn.Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CheckIn.Tests;

/// <summary>
/// The kiosk app started by the host stand-in against a fresh in-memory backend stand-in.
/// </summary>
public sealed class Kiosk : IDisposable
{
    public WebApplicationFactory<Program> Api { get; } =
        new WebApplicationFactory<Program>().WithWebHostBuilder(web => web.ConfigureLogging(logging => logging.ClearProviders()));
    public Screen Screen { get; } = new() { Quiet = TimeSpan.FromMilliseconds(150) };

    public Kiosk(params string[] preferences)
    {
        // Each preference is written as "key=value"; only the text between the first and second
        // '=' becomes the value.
        foreach (var setting in preferences.Select(p => p.Split('=')))
            Screen.Preferences.Set(setting[0], setting[1]);
        Screen.Start(MauiProgram.CreateMauiApp, services => services.AddSingleton(Api.CreateClient()));
    }

    public void Do(params string[] lines)
    {
        // Screen.Do must return null for every line; any other result fails the test at that line.
        foreach (var line in lines) Assert.Null(Screen.Do(line));
    }

    public void Dial(string digits) => Do(digits.Select(d => $"tap {d}").ToArray());

    public T Page<T>() => Assert.IsType<T>(Screen.CurrentPage);

    public T Backend<T>(string url) => Off(() => Api.CreateClient().GetFromJsonAsync<T>(url))!;

    /// <summary>Waits for a call made off the kiosk's UI thread (the test thread is that thread).</summary>
    public static T Off<T>(Func<Task<T>> call) => Task.Run(call).GetAwaiter().GetResult();

    public List<CustomerSignInDto> SignInsToday() => Off(() => Screen.Services.GetRequiredService<ICustomerService>().GetSignInsByStatusAndDateAsync("Pending", DateTime.Today));

    public void Dispose() => Api.Dispose();
}
