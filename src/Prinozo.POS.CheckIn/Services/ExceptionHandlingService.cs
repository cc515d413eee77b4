using Microsoft.Extensions.Logging;

namespace Prinozo.POS.CheckIn.Services;

/// <summary>
/// Logs each exception App hands over, with the place it came from.
/// </summary>
public class ExceptionHandlingService : IExceptionHandlingService
{
    private readonly ILogger<ExceptionHandlingService> _logger;

    public ExceptionHandlingService(ILogger<ExceptionHandlingService> logger)
    {
        _logger = logger;
    }

    public Task HandleExceptionAsync(Exception? exception, string source)
    {
        _logger.LogError(exception, "{Source}: {Message}", source, exception?.Message ?? "(no exception object)");
        return Task.CompletedTask;
    }
}
