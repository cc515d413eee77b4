using Prinozo.POS.Salon.ViewModels;

namespace Prinozo.POS.Salon.Pages;

/// <summary>Charges the card on the store's terminal (route CreditCardPaymentPage, parameter "PaymentRequest").</summary>
public partial class CreditCardPaymentPage : ContentPage
{
    public CreditCardPaymentPage(CreditCardPaymentViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
