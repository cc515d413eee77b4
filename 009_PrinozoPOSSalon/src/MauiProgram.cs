using Microsoft.Extensions.Logging;
using Prinozo.POS.Salon.ViewModels;

namespace Prinozo.POS.Salon;

public static class MauiProgram
{
    /// <summary>The backend the app talks to unless Preferences["ApiBaseUrl"] says otherwise.</summary>
    public const string DefaultApiBaseUrl = "http://127.0.0.1:5080/";

    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>();

        builder.Services.AddSingleton<App>();
        builder.Services.AddSingleton<AppShell>();
        builder.Services.AddSingleton<ShellViewModel>();
        builder.Services.AddSingleton<IExceptionHandlingService, ExceptionHandlingService>();

        return builder.Build();
    }
}
