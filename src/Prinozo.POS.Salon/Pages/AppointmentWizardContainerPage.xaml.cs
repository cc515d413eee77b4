using Prinozo.POS.Salon.Services;
using Prinozo.POS.Salon.ViewModels;

namespace Prinozo.POS.Salon.Pages;

/// <summary>
/// Container page for the appointment wizard with swipeable/persistent navigation
/// </summary>
public partial class AppointmentWizardContainerPage : ContentPage
{
    private readonly AppointmentWizardContainerViewModel _viewModel;
    private readonly IServiceProvider _serviceProvider;

    public AppointmentWizardContainerPage(
        AppointmentWizardContainerViewModel viewModel,
        IServiceProvider serviceProvider)
    {
        InitializeComponent();

        _viewModel = viewModel;
        _serviceProvider = serviceProvider;
        BindingContext = _viewModel;

        UpdateStepDescription(_viewModel.CurrentStep);

        // Listen for step changes to update UI
        _viewModel.PropertyChanged += (s, e) =>
        {
            // Content is rebuilt only when CurrentStep changes, never on other property changes.
            if (e.PropertyName == nameof(_viewModel.CurrentStep))
            {
                UpdateStepDescription(_viewModel.CurrentStep);
                LoadStepContent(_viewModel.CurrentStep);
            }
        };
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Load initial step content
        LoadStepContent(_viewModel.CurrentStep);
    }

    private void UpdateStepDescription(int step)
    {
    }

    private void LoadStepContent(int step)
    {
        try
        {
            // Each call builds a new page and view model, so step state that is not held in
            // WizardData is lost when the user moves back and forth.
            ContentPage? stepPage = step switch
            {
                1 => CreateServiceSelectionPage(),
                2 => CreateDateStaffSelectionPage(),
                3 => CreateTimeSlotSelectionPage(),
                4 => CreateCustomerInfoPage(),
                _ => null
            };

            if (stepPage != null)
            {
                // Clear existing content
                ContentGrid.Children.Clear();
                
                // Extract content from the ContentPage and add to our Grid
                // We must manually move the Content to avoid the "visual parent" conflict
                var content = stepPage.Content;
                if (content != null)
                {
                    // CRITICAL: Detach first to break the visual tree link in the temporary page
                    stepPage.Content = null; 
                    
                    // Assign BindingContext using the page's context (which should be the ViewModel)
                    // This ensures that bindings within the child view (like {Binding Services}) work correctly
                    // without needing to set the BindingContext explicitly before the child has its own
                    content.BindingContext = stepPage.BindingContext;
                    
                    // Now add to our Grid
                    ContentGrid.Children.Add(content);
                }

                // Call OnAppearing on the step page if it has one for additional logic
                try 
                {
                    // Protected OnAppearing is looked up by reflection because the step page is
                    // never pushed onto the navigation stack, so MAUI never raises its lifecycle.
                    // Only a parameterless non-public instance method matches; if none exists the
                    // call is skipped.
                    var onAppearingMethod = stepPage.GetType().GetMethod("OnAppearing", 
                        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic,
                        null, Type.EmptyTypes, null);
                    onAppearingMethod?.Invoke(stepPage, null);
                }
                catch (Exception) 
                {
                    // Ignore if specific OnAppearing logic fails, as binding might still work
                }
            }
        }
        catch (Exception)
        {
            // The step content could not be loaded - fail silently
        }
    }

    private ServiceSelectionStepPage CreateServiceSelectionPage()
    {
        var menuService = _serviceProvider.GetRequiredService<IMenuService>();
        var dialogService = _serviceProvider.GetRequiredService<IDialogService>();
        // Every step view model gets the same WizardData instance from the container, which is how
        // choices carry from one step to the next.
        var viewModel = new ServiceSelectionStepViewModel(menuService, dialogService, _viewModel.WizardData);
        return new ServiceSelectionStepPage(viewModel);
    }

    private DateStaffSelectionStepPage CreateDateStaffSelectionPage()
    {
        var userService = _serviceProvider.GetRequiredService<IUserService>();
        var dialogService = _serviceProvider.GetRequiredService<IDialogService>();
        var timeService = _serviceProvider.GetRequiredService<ITimeService>();
        var viewModel = new DateStaffSelectionStepViewModel(userService, dialogService, timeService, _viewModel.WizardData);
        return new DateStaffSelectionStepPage(viewModel);
    }

    private TimeSlotSelectionStepPage CreateTimeSlotSelectionPage()
    {
        var timeSlotService = _serviceProvider.GetRequiredService<ITimeSlotService>();
        var dialogService = _serviceProvider.GetRequiredService<IDialogService>();
        var viewModel = new TimeSlotSelectionStepViewModel(timeSlotService, dialogService, _viewModel.WizardData);
        return new TimeSlotSelectionStepPage(viewModel);
    }

    private CustomerInfoStepPage CreateCustomerInfoPage()
    {
        var customerService = _serviceProvider.GetRequiredService<ICustomerService>();
        var dialogService = _serviceProvider.GetRequiredService<IDialogService>();
        var viewModel = new CustomerInfoStepViewModel(customerService, dialogService, _viewModel.WizardData);
        return new CustomerInfoStepPage(viewModel);
    }
}
