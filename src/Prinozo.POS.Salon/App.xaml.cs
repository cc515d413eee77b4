/*
 * Sets up the application by storing the injected shell view model and exception-handling service,
 * routing process-wide unhandled and unobserved-task exceptions to that service, and building the
 * shell as the main page. On start it asks the version service whether an update exists and, if
 * so, shows the update popup through the navigation service. When the window is created, it uses
 * reflection to look for an ExceptionHandler property on Window and, if one exists, sets it to
 * forward exceptions to the same service.
 */
using System.Threading.Tasks;
using Prinozo.POS.Salon.Services;
using Prinozo.POS.Salon.ViewModels;
using Microsoft.Maui.Controls;

namespace Prinozo.POS.Salon;

public partial class App : Application
{
    private readonly ShellViewModel _shellViewModel;
    private readonly IExceptionHandlingService _exceptionHandler;
    
    public App(
        ShellViewModel shellViewModel,
        IExceptionHandlingService exceptionHandler)
    {
        InitializeComponent();
        
        // Store references
        _shellViewModel = shellViewModel;
        _exceptionHandler = exceptionHandler;

        // Set up global exception handling
        AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
        TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;
        
        MainPage = new AppShell(_shellViewModel);
    }
    
    private void CurrentDomainOnUnhandledException(object sender, System.UnhandledExceptionEventArgs e)
    {
        // ExceptionObject is typed as object, so if it is not an Exception the cast yields null,
        // and that null is passed on to the handler.
        var exception = e.ExceptionObject as System.Exception;
        // Fire and forget
        _exceptionHandler.HandleExceptionAsync(exception, "Unhandled AppDomain Exception")
            .ConfigureAwait(false);
    }
    
    private void TaskSchedulerOnUnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs e)
    {
        // Fire and forget
        _exceptionHandler.HandleExceptionAsync(e.Exception, "Unobserved Task Exception")
            .ConfigureAwait(false);
            
        // Marks the exception as observed so the runtime treats it as handled rather than
        // escalating it.
        e.SetObserved();
    }

    protected override async void OnStart()
    {
        base.OnStart();
        // Offer the update dialog when the backend has a newer version
        if (await ViewModelLocator.Get<IVersionService>().CheckForUpdatesAsync())
            await ViewModelLocator.Get<INavigationService>().ShowPopUpAsync(Views.UpdateDialog.CreatePopup(ViewModelLocator.Get<UpdateDialogViewModel>()));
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
        
        // Attach the window-level exception handler when the property is available
        try
        {
            // The property is found by name at run time, so this compiles whether or not Window
            // declares it, and the catch below swallows any failure to set it.
            if (typeof(Window).GetProperty("ExceptionHandler") != null)
            {
                typeof(Window).GetProperty("ExceptionHandler")?.SetValue(window, 
                    new System.Func<System.Exception, Task<bool>>(async (exception) => 
                    {
                        await _exceptionHandler.HandleExceptionAsync(exception, "Window Exception");
                        // The delegate always returns true once the service has finished handling
                        // the exception.
                        return true;
                    }));
            }
        }
        catch (Exception)
        {
            // If the handler can't be attached, just continue
            // We already have our global exception handlers set up
        }
        
        return window;
    }
}
