/*
 * Builds the app's dependency container and returns the built MauiApp. Host-supplied platform
 * services go in first, then fallback preferences and storage, the API HttpClient, app services,
 * keyed payment services, view models and pages. After the build, the provider is published to
 * ViewModelLocator and every registered hosted service is started. Services and the shell live as
 * single instances, while view models and pages are made fresh on each resolve.
 */
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using IPrintService = Prinozo.Integration.Printer.IPrintService;
using PrintService = Prinozo.Integration.Printer.PrintService;
using Prinozo.Integration.SPin.Extensions;
using Prinozo.Integration.Valor.Services;
using Prinozo.Mobile.Shared;
using Prinozo.POS.Salon.Pages;
using Prinozo.POS.Salon.Popups;
using Prinozo.POS.Salon.ViewModels;

namespace Prinozo.POS.Salon;

public static class MauiProgram
{
    /// <summary>The backend the app talks to unless Preferences["ApiBaseUrl"] says otherwise.</summary>
    public const string DefaultApiBaseUrl = "http://127.0.0.1:5080/";

    /// <summary>
    /// Builds the app. A host may hand over its platform services (preferences, alerts...);
    /// they are registered first, so the platform defaults below only fill what it left out.
    /// </summary>
    public static MauiApp CreateMauiApp(Action<IServiceCollection>? platformServices = null)
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>();
        platformServices?.Invoke(builder.Services);

        // The factory lambdas defer reading Preferences.Default and SecureStorage.Default until
        // the service is first resolved, and each is then created once.
        builder.Services.TryAddSingleton<IPreferences>(_ => Preferences.Default);
        builder.Services.TryAddSingleton<ISecureStorage>(_ => SecureStorage.Default);
        // The base address is read each time the factory creates this client: a stored ApiBaseUrl
        // wins, otherwise the default is used. A malformed stored value makes new Uri throw
        // UriFormatException at client creation. Relative request paths append to the base only
        // when it ends in '/'.
        builder.Services.AddHttpClient(SharedConstants.HttpClientName, (sp, client) =>
            client.BaseAddress = new Uri(sp.GetRequiredService<IPreferences>().Get("ApiBaseUrl", DefaultApiBaseUrl)));
        // This plain HttpClient singleton is built from the named client on first resolve, so a
        // base address changed afterwards does not reach it until the container is rebuilt.
        builder.Services.AddSingleton(sp => sp.GetRequiredService<IHttpClientFactory>().CreateClient(SharedConstants.HttpClientName));
        builder.Services.AddMemoryCache();

        builder.Services.AddSingleton<App>();
        builder.Services.AddSingleton<AppShell>();
        builder.Services.AddSingleton<ShellViewModel>();

        // Shared sign-in (Prinozo.Mobile.Shared) and printing (Prinozo.Integration.Printer)
        builder.Services.AddSingleton<IAuthService, AuthService>();
        builder.Services.AddSingleton<ITokenService, TokenService>();
        builder.Services.AddSingleton<IPrintService, PrintService>();

        // Services
        builder.Services.AddSingleton<IExceptionHandlingService, ExceptionHandlingService>();
        builder.Services.AddSingleton<IDialogService, DialogService>();
        builder.Services.AddSingleton<INavigationService, NavigationService>();
        builder.Services.AddSingleton<ICacheService, CacheService>();
        builder.Services.AddSingleton<ITimeService, TimeService>();
        builder.Services.AddSingleton<ITimeZoneService, TimeZoneService>();
        builder.Services.AddSingleton<ISettingService, SettingService>();
        builder.Services.AddSingleton<IMenuService, MenuService>();
        builder.Services.AddSingleton<IOrderService, OrderService>();
        builder.Services.AddSingleton<IUserService, UserService>();
        builder.Services.AddSingleton<ICustomerService, CustomerService>();
        builder.Services.AddSingleton<IAppointmentService, AppointmentService>();
        builder.Services.AddSingleton<IDeepSeekService, ApiDeepSeekService>();
        builder.Services.AddSingleton<IKnowledgeBaseService, KnowledgeBaseService>();
        builder.Services.AddSingleton<IAISupportService, AISupportService>();
        // These two are registered by concrete type only, so consumers must ask for the class
        // itself rather than an interface.
        builder.Services.AddSingleton<AIOptimizationService>();
        builder.Services.AddSingleton<AISalesAnalyticsService>();
        builder.Services.AddSingleton<IMonthlyCacheService, MonthlyCacheService>();
        builder.Services.AddSingleton<IPdfExportService, PdfExportService>();
        builder.Services.AddSingleton<ISalonPrintService, SalonPrintService>();
        builder.Services.AddSingleton<ISalonApiSettingsService, SalonApiSettingsService>();
        builder.Services.AddSingleton<ISalonApiService, SalonApiService>();
        builder.Services.AddSingleton<IMemoryMonitoringService, MemoryMonitoringService>();
        builder.Services.AddSingleton<ITimeSlotService, TimeSlotService>();
        builder.Services.AddSingleton<ISmsService, SmsService>();
        // Registered as IHostedService, which is how the startup loop below finds and starts it.
        builder.Services.AddHostedService<AppointmentWorkerService>();
        builder.Services.AddSingleton<IPrinterDiscoveryService, PrinterDiscoveryService>();
        builder.Services.AddSingleton<IPaxDiscoveryService, PaxDiscoveryService>();
        builder.Services.AddSingleton<IGiftCardService, GiftCardService>();
        builder.Services.AddSingleton<IPromoCodeService, PromoCodeService>();
        builder.Services.AddSingleton<IDownloadService, DownloadService>();
        builder.Services.AddSingleton<IVersionService, VersionService>();
        builder.Services.AddSingleton<PaymentServiceFactory>();
        // Passed an empty configure action; the base URL comes from the options Configure call
        // that follows, which reads IPreferences from the container.
        builder.Services.AddSpinServices(_ => { });
        // A stored SpinApiBaseUrl wins; otherwise ApiBaseUrl (or the default) gets 'api/spin' by
        // plain concatenation. A base ending in '/' gives '.../api/spin', while one without the
        // slash runs the segment straight on. The fallback string is built even when
        // SpinApiBaseUrl exists.
        builder.Services.AddOptions<SpinApiSettings>().Configure<IPreferences>((settings, preferences) =>
            settings.BaseUrl = preferences.Get("SpinApiBaseUrl", preferences.Get("ApiBaseUrl", DefaultApiBaseUrl) + "api/spin"));
        builder.Services.AddSingleton<IValorService, ValorService>();
        // Payment services are keyed and transient, so each keyed resolve makes a new instance.
        // Two keys come from TerminalType member names via nameof, so renaming a member changes
        // its key. The third is a literal string that a caller must match exactly.
        builder.Services.AddKeyedTransient<IPaymentService, SpinPaymentService>(nameof(TerminalType.Dejavoo));
        builder.Services.AddKeyedTransient<IPaymentService, ValorPaymentService>(nameof(TerminalType.ValorPay));
        builder.Services.AddKeyedTransient<IPaymentService, PaymentService>("PAX");
        builder.Services.AddSingleton<PaymentServiceInitializer>();

        // View models
        builder.Services.AddTransient<AIAppointmentOptimizationViewModel>();
        builder.Services.AddTransient<AIAnalyticsDashboardViewModel>();
        builder.Services.AddTransient<SupportChatViewModel>();
        builder.Services.AddTransient<MemoryDiagnosticsViewModel>();
        builder.Services.AddTransient<PrinterScanViewModel>();
        builder.Services.AddTransient<PaxScanViewModel>();
        builder.Services.AddTransient<PaymentViewModel>();
        builder.Services.AddTransient<AppointmentViewModel>();
        builder.Services.AddTransient<CustomerReportViewModel>();
        builder.Services.AddTransient<NonVisitCustomerReportViewModel>();
        builder.Services.AddTransient<CrmCustomersViewModel>();
        builder.Services.AddTransient<SalesAnalyticsViewModel>();
        builder.Services.AddTransient<AppointmentWizardContainerViewModel>();
        builder.Services.AddTransient<OrderViewModel>();
        builder.Services.AddTransient<UpdateDialogViewModel>();
        builder.Services.AddTransient<StaffPerformanceGraphViewModel>();
        builder.Services.AddTransient<PromoCodePopupViewModel>();
        builder.Services.AddTransient<CreditCardPaymentViewModel>();

        // Pages and popups
        builder.Services.AddTransient<AIAppointmentOptimizationPage>();
        builder.Services.AddTransient<MemoryDiagnosticsPage>();
        builder.Services.AddTransient<SupportChatPage>();
        builder.Services.AddTransient<CustomerReportPage>();
        builder.Services.AddTransient<NonVisitCustomerReportPage>();
        builder.Services.AddTransient<CustomerListPage>();
        builder.Services.AddTransient<SalesAnalyticsPage>();
        builder.Services.AddTransient<AppointmentPage>();
        builder.Services.AddTransient<AppointmentWizardContainerPage>();
        builder.Services.AddTransient<OrderPage>();
        builder.Services.AddTransient<AIAnalyticsDashboardPage>();
        builder.Services.AddTransient<PrinterScanPage>();
        builder.Services.AddTransient<PaxScanPage>();
        builder.Services.AddTransient<PaymentPage>();
        builder.Services.AddTransient<CreditCardPaymentPage>();
        builder.Services.AddTransient<PromoCodePopup>();
        builder.Services.AddTransient<StandAlonePaymentPopup>();
        builder.Services.AddTransient<StaffPerformanceGraphPopup>();
        builder.Services.AddTransient<Prinozo.POS.Salon.Controls.SupportChatWidget>();

        var app = builder.Build();
        // Published before the hosted services start, so code reached through the locator sees the
        // built provider; anything reading it before this line would not.
        ViewModelLocator.Services = app.Services;
        // Background work (the SMS appointment reminders) starts with the app.
        foreach (var service in app.Services.GetServices<Microsoft.Extensions.Hosting.IHostedService>())
            service.StartAsync(CancellationToken.None);
        return app;
    }
}
