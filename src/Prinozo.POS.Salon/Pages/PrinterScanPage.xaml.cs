/*
 * Connects the printer scan page to its view model, taken from ViewModelLocator or built directly
 * if that lookup throws. Each time the page appears, it refreshes network info through the view
 * model. When the page is left during an active scan, it stops the scan.
 */
using Prinozo.POS.Salon.ViewModels;
using System.Diagnostics;

namespace Prinozo.POS.Salon.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PrinterScanPage : ContentPage
{
    private PrinterScanViewModel _viewModel;

    public PrinterScanPage()
    {
        InitializeComponent();
        // Runs after InitializeComponent, so the XAML elements already exist when BindingContext
        // is assigned.
        InitializeViewModel();
    }

    #region Initialization

    private void InitializeViewModel()
    {
        try
        {
            // Get ViewModel from DI container
            _viewModel = ViewModelLocator.PrinterScanViewModel;

            // Set binding context
            BindingContext = _viewModel;

            Debug.WriteLine("PrinterScanPage: ViewModel initialized successfully");
        }
        catch (Exception ex)
        {
            // Any exception from the locator is swallowed here. If the constructor below succeeds,
            // _viewModel is non-null once the page is constructed.
            Debug.WriteLine($"PrinterScanPage: Error initializing ViewModel - {ex.Message}");

            // Fallback: Create ViewModel directly
            _viewModel = new PrinterScanViewModel();
            BindingContext = _viewModel;
        }
    }

    #endregion

    #region Lifecycle Methods

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        // Refresh network info when page appears
        if (_viewModel != null)
        {
            // A null command is skipped without error.
            _viewModel.RefreshNetworkInfoCommand?.Execute(null);
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        // Stop any ongoing scans when leaving the page
        if (_viewModel?.IsScanning == true)
        {
            // The stop command is only sent while IsScanning is true, so leaving an idle page
            // sends nothing.
            _viewModel.StopScanCommand?.Execute(null);
        }
    }

    #endregion
}
