using Prinozo.POS.Salon.ViewModels;

namespace Prinozo.POS.Salon.Pages;

/// <summary>Takes the payments of the order it is given (route PaymentPage, parameter "Order").</summary>
public partial class PaymentPage : ContentPage
{
    private readonly PaymentViewModel _viewModel;
    private readonly IOrderService _orderService;

    public PaymentPage(PaymentViewModel viewModel, IOrderService orderService)
    {
        InitializeComponent();
        BindingContext = _viewModel = viewModel;
        _orderService = orderService;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // The view model records payments only once its terminal's payment service is set.
        await _viewModel.InitiatePaymentServiceAsync();
        // Back from the card payment page: the order shows the payments made there, and an approved card sale
        // completes the order as the other payment kinds do (promo, balance check, customer receipt).
        if (_viewModel.Order?.Id > 0 && await _orderService.GetOrderByIdAsync(_viewModel.Order.Id) is { } order)
        {
            var cardPaid = order.Payments.Count > _viewModel.Payments.Count;
            _viewModel.Order = order;
            if (cardPaid)
            {
                await _viewModel.HandlePaymentCompletionAsync("Credit card payment successful!");
                _viewModel.Message = string.Empty;
            }
        }
    }
}
