using Prinozo.POS.Salon.Pages;
using Prinozo.POS.Salon.ViewModels;

namespace Prinozo.POS.Salon;

public partial class AppShell : Shell
{
    public AppShell(ShellViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;

        // Pages pushed by route (the AI support chat names "appointment-wizard").
        Routing.RegisterRoute("appointment-wizard", typeof(AppointmentWizardContainerPage));
        Routing.RegisterRoute(nameof(AIAnalyticsDashboardPage), typeof(AIAnalyticsDashboardPage));
        // The order's payment pages (OrderPage -> PaymentPage -> CreditCardPaymentPage).
        Routing.RegisterRoute(nameof(PaymentPage), typeof(PaymentPage));
        Routing.RegisterRoute(nameof(CreditCardPaymentPage), typeof(CreditCardPaymentPage));
    }
}
