using Microsoft.Extensions.Logging;

namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Logs an exception and shows its message to the user in an alert on the shell.
/// </summary>
public class ExceptionHandlingService : IExceptionHandlingService
{
    private readonly ILogger<ExceptionHandlingService> _logger;

    public ExceptionHandlingService(ILogger<ExceptionHandlingService> logger)
    {
        _logger = logger;
    }

    public async Task HandleExceptionAsync(Exception exception, string source)
    {
        LogException(exception, source);
        await ShowErrorMessageAsync("Error", exception?.Message ?? $"An unknown error occurred ({source}).");
    }

    public void LogException(Exception exception, string source)
    {
        _logger.LogError(exception, "{Source}", source);
    }

    public async Task ShowErrorMessageAsync(string title, string message)
    {
        var shell = Shell.Current;
        if (shell == null)
            return;
        await shell.Dispatcher.DispatchAsync(() => shell.DisplayAlertAsync(title, message, "OK"));
    }
}
