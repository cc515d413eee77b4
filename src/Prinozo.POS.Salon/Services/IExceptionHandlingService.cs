/*
 * Declares exception handling and error display as async calls, plus a synchronous LogException
 * for non-async call sites.
 */
using System;
using System.Threading.Tasks;

namespace Prinozo.POS.Salon.Services;

public interface IExceptionHandlingService
{
    Task HandleExceptionAsync(Exception exception, string source);
    void LogException(Exception exception, string source);
    Task ShowErrorMessageAsync(string title, string message);
}
