using Prinozo.POS.Salon.ViewModels;
using Prinozo.POS.Salon.Controls;
using Prinozo.DataModels.Dto;

namespace Prinozo.POS.Salon.Pages;

public partial class AppointmentPage : ContentPage
{
    private readonly AppointmentViewModel _viewModel;
    private AppointmentPanel? _appointmentPanel;

    public AppointmentPage(AppointmentViewModel viewModel)
    {
        InitializeComponent();

        _viewModel = viewModel;
        BindingContext = _viewModel;

        // Initialize the appointments layout
        UpdateAppointmentsLayout();

        // Handle window size changes
        SizeChanged += OnPageSizeChanged;

        // Hook into Loaded event to access named controls
        Loaded += OnPageLoaded;
    }

    /// <summary>
    /// Named panels are looked up here rather than in the constructor. Each found panel routes its
    /// AppointmentTapped to the same handler, and a missing panel is skipped.
    /// </summary>
    private void OnPageLoaded(object? sender, EventArgs e)
    {
        // Get reference to the appointment panel
        _appointmentPanel = this.FindByName<AppointmentPanel>("AppointmentPanel");
        if (_appointmentPanel != null)
        {
            _appointmentPanel.AppointmentTapped -= OnAppointmentTapped;
            _appointmentPanel.AppointmentTapped += OnAppointmentTapped;
            System.Console.WriteLine("Successfully connected to AppointmentPanel");
        }
        else
        {
            System.Console.WriteLine("Could not find AppointmentPanel control");
        }
        
        // Connect to Staff View panel and Week View panel
        var staffPanel = this.FindByName<StaffAppointmentsPanel>("StaffAppointmentsPanel");
        if (staffPanel != null)
        {
            staffPanel.Resources["AppointmentTemplate"] = CreateAppointmentCardTemplate();
            staffPanel.AppointmentTapped -= OnAppointmentTapped;
            staffPanel.AppointmentTapped += OnAppointmentTapped;
            System.Console.WriteLine("Successfully connected to StaffAppointmentsPanel");
        }
        
        var weekPanel = this.FindByName<WeekDayAppointmentsPanel>("WeekDayAppointmentsPanel");
        if (weekPanel != null)
        {
            weekPanel.AppointmentTapped -= OnAppointmentTapped;
            weekPanel.AppointmentTapped += OnAppointmentTapped;
            System.Console.WriteLine("Successfully connected to WeekDayAppointmentsPanel");
        }
    }

    /// <summary>
    /// async void because it is an event handler. Taps carrying anything other than an
    /// AppointmentDto are ignored.
    /// </summary>
    private async void OnAppointmentTapped(object? sender, object appointmentObj)
    {
        // Extract appointment from the panel
        if (appointmentObj is AppointmentDto appointment)
        {
            System.Console.WriteLine($"Appointment tapped: {appointment.CustomerName}");
            
            // Call the ViewModel's EditAppointmentCommand
            await _viewModel.EditAppointmentCommand.ExecuteAsync(appointment);
        }
    }

    /// <summary>
    /// Auto-refresh starts before the calendar load so it also resumes when returning from another
    /// page.
    /// </summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();

        System.Console.WriteLine("[AppointmentPage] OnAppearing - Starting auto-refresh");

        // Start auto-refresh (useful when returning from other pages)
        _viewModel.StartAutoRefresh();

        var result = _viewModel.LoadCalendarCommand.ExecuteAsync(this);

        await result;
    }

    /// <summary>
    /// Stopping here pairs with StartAutoRefresh in OnAppearing so the refresh does not keep
    /// running while the page is hidden.
    /// </summary>
    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        System.Console.WriteLine("[AppointmentPage] OnDisappearing - Stopping auto-refresh");

        // Stop auto-refresh when leaving the page
        _viewModel.StopAutoRefresh();
    }

    private void OnPageSizeChanged(object? sender, EventArgs e)
    {
        // Update the appointments layout when the page size changes
        UpdateAppointmentsLayout();
    }

    /// <summary>
    /// Breakpoints: under 500 gives 1 column, under 800 gives 2, under 1200 gives 3, otherwise 4;
    /// e.g. a width of 650 gives Span 2.
    /// </summary>
    private void UpdateAppointmentsLayout()
    {
        // Get the current width
        var width = Width;

        // Determine number of columns based on width
        int columns;
        // Width is -1 before the first layout pass, so the constructor call always lands here and
        // uses 4 columns until SizeChanged reports a real width.
        if (width <= 0)
            columns = 4; // Default when width is not available
        else if (width < 500)
            columns = 1; // Mobile
        else if (width < 800)
            columns = 2; // Tablet small
        else if (width < 1200)
            columns = 3; // Tablet large
        else
            columns = 4; // Desktop

        // Update the columns in the layout
        if (AppointmentsCollection?.ItemsLayout is GridItemsLayout gridLayout)
        {
            gridLayout.Span = columns;
        }

        // If in staff view mode, refresh staff view with new layout
        if (_viewModel.IsStaffView && _viewModel.AppointmentLayouts != null)
        {
            // Deferred to the main thread queue so the staff view rebuild runs after the current
            // size-change handling finishes rather than inside it.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                _viewModel.RefreshStaffView();
            });
        }

        System.Console.WriteLine($"Updated appointments layout: Width={width}, Span={columns}");
    }

    private void OnContentScrollViewScrolled(object sender, ScrolledEventArgs e)
    {
        try
        {

            // Synchronize the header scroll position with the content scroll position
            if (HeaderScrollView != null)
            {
                // Only the horizontal offset is copied; the header stays at Y 0 so it keeps
                // showing column titles while the content scrolls vertically.
                HeaderScrollView.ScrollToAsync(e.ScrollX, 0, false);
            }
        }
        catch (Exception ex)
        {
            // Log any unexpected errors
            System.Console.WriteLine($"Error synchronizing scroll views: {ex.Message}");
        }
    }

    private void OnWeekContentScrollViewScrolled(object sender, ScrolledEventArgs e)
    {
        try
        {

            // Synchronize the header scroll position with the content scroll position for Week view
            if (WeekHeaderScrollView != null)
            {
                // Same horizontal-only sync as the main view, for the week header; without it the
                // day headers would drift out of line with their columns.
                WeekHeaderScrollView.ScrollToAsync(e.ScrollX, 0, false);
            }
        }
        catch (Exception ex)
        {
            // Log any unexpected errors
            System.Console.WriteLine($"Error synchronizing week scroll views: {ex.Message}");
        }
    }

    /// <summary>
    /// async void event handler; the view model moves the calendar to the picked date.
    /// </summary>
    private async void DatePicker_DateSelected(object sender, DateChangedEventArgs e)
    {
        // Update the calendar to focus on the selected date
        var selectedDate = e.NewDate;
        await _viewModel.OnDateSelectedAsync(selectedDate);
    }
}
