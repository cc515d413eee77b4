/*
 * Routes uncaught exceptions to one injected handling service from AppDomain unhandled exceptions,
 * unobserved task faults and, where supported, window exceptions. The constructor wires the first
 * two before creating the shell, and CreateWindow adds the window handler for each window.
 */
using Prinozo.POS.CheckIn.Services;

namespace Prinozo.POS.CheckIn;

public partial class App : Application
{
    private readonly IExceptionHandlingService _exceptionHandler;

    public App(IExceptionHandlingService exceptionHandler)
    {
        InitializeComponent();
        _exceptionHandler = exceptionHandler;

        // Set up global exception handlers
        AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
        TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;

        MainPage = new AppShell();
    }

    private void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        var exception = e.ExceptionObject as Exception;
        // The handler's task is discarded because event handlers are synchronous, and the
        // exception is null when the thrown object is not an Exception.
        _ = _exceptionHandler.HandleExceptionAsync(exception, "Unhandled AppDomain Exception");
    }

    private void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
    {
        _ = _exceptionHandler.HandleExceptionAsync(e.Exception, "Unobserved Task Exception");
        // Marking the exception observed after handing it off stops the runtime from treating the
        // fault as unhandled.
        e.SetObserved();
    }

    protected override void OnStart()
    {
        base.OnStart();
    }

    protected override void OnSleep()
    {
        base.OnSleep();
    }

    protected override void OnResume()
    {
        base.OnResume();
    }

    protected override Window CreateWindow(IActivationState? activationState)
    {
        var window = base.CreateWindow(activationState);

        // Set up window-level exception handler using reflection for compatibility
        try
        {
            // The property is found by reflection, so a Window type without it gets no handler.
            if (typeof(Window).GetProperty("ExceptionHandler") != null)
            {
                typeof(Window).GetProperty("ExceptionHandler")?.SetValue(window, new Func<Exception, Task<bool>>(async exception =>
                {
                    await _exceptionHandler.HandleExceptionAsync(exception, "Window Exception");
                    return true; // Indicates the exception was handled
                }));
            }
        }
        catch (Exception)
        {
            // Silently fail if window exception handling is not supported
        }

        return window;
    }
}
