namespace Prinozo.POS.CheckIn.Services;

/// <summary>
/// Receives the exceptions that App catches globally (AppDomain, unobserved tasks, window).
/// </summary>
public interface IExceptionHandlingService
{
    Task HandleExceptionAsync(Exception? exception, string source);
}
