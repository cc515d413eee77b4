using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Storage;
using Prinozo.POS.CheckIn.Pages;
using Prinozo.POS.CheckIn.Services;
using Prinozo.POS.CheckIn.ViewModels;

namespace Prinozo.POS.CheckIn;

public static class MauiProgram
{
    /// <summary>
    /// The backend's address when the "ApiBaseUrl" preference is not set.
    /// </summary>
    public const string DefaultApiBaseUrl = "http://127.0.0.1:5080/";

    /// <summary>
    /// Builds the app. A host may hand over its platform services (preferences, alerts...);
    /// they are registered first, so the platform defaults below only fill what it left out.
    /// </summary>
    public static MauiApp CreateMauiApp(Action<IServiceCollection>? platformServices = null)
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>();
        builder.Logging.AddDebug();
        platformServices?.Invoke(builder.Services);

        builder.Services.TryAddSingleton<IPreferences>(_ => Preferences.Default);
        builder.Services.TryAddSingleton(sp => new HttpClient
        {
            BaseAddress = new Uri(sp.GetRequiredService<IPreferences>().Get("ApiBaseUrl", DefaultApiBaseUrl))
        });

        builder.Services.AddSingleton<IExceptionHandlingService, ExceptionHandlingService>();
        builder.Services.AddSingleton<ICacheService, CacheService>();
        builder.Services.AddSingleton<ITimeService, TimeService>();
        builder.Services.AddSingleton<ICustomerService, CustomerService>();
        builder.Services.AddSingleton<ICheckInService, CheckInService>();
        builder.Services.AddSingleton<SignInFlow>();

        builder.Services.AddTransient<CustomerSignInViewModel>();
        builder.Services.AddTransient<NewCustomerRegistrationViewModel>();
        builder.Services.AddTransient<ServiceSelectionViewModel>();
        builder.Services.AddTransient<PassCardQRViewModel>();
        builder.Services.AddTransient<CustomerSignInListViewModel>();

        builder.Services.AddTransient<CustomerSignInPage>();
        builder.Services.AddTransient<NewCustomerRegistrationPage>();
        builder.Services.AddTransient<PassCardQRPage>();
        builder.Services.AddTransient<CustomerSignInListPage>();

        return builder.Build();
    }
}
