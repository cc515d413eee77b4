using Prinozo.POS.Salon.ViewModels;

namespace Prinozo.POS.Salon.Pages;

public partial class AppointmentPage : ContentPage
{
    /// <summary>
    /// Loads the XAML layout; named elements are null until InitializeComponent runs.
    /// </summary>
    public AppointmentPage()
    {
        InitializeComponent();
        BindingContext = ViewModelLocator.Get<AppointmentViewModel>();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        if (BindingContext is AppointmentViewModel viewModel && viewModel.Appointments.Count == 0)
            await viewModel.LoadAsync();
    }
}
