using Microsoft.Extensions.Logging;
using Prinozo.POS.Salon.ViewModels;

namespace Prinozo.POS.Salon;

public static class MauiProgram
{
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
