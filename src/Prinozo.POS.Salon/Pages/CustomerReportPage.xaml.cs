/*
 * Backs a customer report page whose view model is its binding context. Every time the page
 * appears, the view model is initialized, but the data load runs only on the first appearance.
 * Changes in the start and end date pickers are passed to the view model's matching commands.
 */
using Prinozo.POS.Salon.ViewModels;

namespace Prinozo.POS.Salon.Pages;

public partial class CustomerReportPage : ContentPage
{
    private readonly CustomerReportViewModel _viewModel;
    /// <summary>
    /// Stays true until the first load runs, so later appearances skip LoadDataCommand.
    /// </summary>
    private bool _isInitialLoad = true;

    public CustomerReportPage(CustomerReportViewModel viewModel)
    {
        InitializeComponent();
        CustomersView.ItemTemplate = CreateCustomerRowTemplate();
        _viewModel = viewModel;
        BindingContext = _viewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        
        if (_viewModel != null)
        {
            _viewModel.Initialize();
            
            // Load data when the page first appears
            if (_isInitialLoad)
            {
                _viewModel.LoadDataCommand.Execute(null);
                _isInitialLoad = false;
            }
        }
    }

    private void StartDatePicker_DateSelected(object sender, DateChangedEventArgs e)
    {
        if (_viewModel != null)
        {
            // The picked date is sent as the command parameter.
            _viewModel.StartDateChangedCommand.Execute(e.NewDate);
        }
    }

    private void EndDatePicker_DateSelected(object sender, DateChangedEventArgs e)
    {
        if (_viewModel != null)
        {
            _viewModel.EndDateChangedCommand.Execute(e.NewDate);
        }
    }
} 
