using Prinozo.POS.Salon.ViewModels;

namespace Prinozo.POS.Salon.Pages;

/// <summary>Takes the payments of the order it is given (route PaymentPage, parameter "Order").</summary>
public partial class PaymentPage : ContentPage
{
    private readonly PaymentViewModel _viewModel;

    public PaymentPage(PaymentViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = _viewModel = viewModel;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // The view model records payments only once its terminal's payment service is set.
        await _viewModel.InitiatePaymentServiceAsync();
    }
}
