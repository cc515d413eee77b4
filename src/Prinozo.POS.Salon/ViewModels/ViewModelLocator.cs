namespace Prinozo.POS.Salon.ViewModels;

/// <summary>Hands out view models from the app's service container, for pages built without one.</summary>
public static class ViewModelLocator
{
    /// <summary>The app's services; MauiProgram sets them when it builds the app.</summary>
    public static IServiceProvider Services { get; set; } = null!;

    public static T Get<T>() where T : notnull => Services.GetRequiredService<T>();

    public static PrinterScanViewModel PrinterScanViewModel => Get<PrinterScanViewModel>();
}
