using Prinozo.POS.Salon.Controls;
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

    /// <summary>
    /// The floating help widget sits over every page but the support chat itself and gets the
    /// page's name for its help.
    /// </summary>
    protected override void OnNavigated(ShellNavigatedEventArgs args)
    {
        base.OnNavigated(args);
        // Added over the page's root grid (a root ScrollView is first put in one), so the page's own views stay as they are.
        if (CurrentPage is ContentPage { Content: ScrollView scroll } scrolled)
            scrolled.Content = new Grid { Children = { scroll } };
        if (CurrentPage is ContentPage { Content: Grid grid } page and not SupportChatPage && !grid.Children.OfType<SupportChatWidget>().Any())
        {
            var widget = ViewModelLocator.Get<SupportChatWidget>();
            Grid.SetRowSpan(widget, Math.Max(1, grid.RowDefinitions.Count));
            Grid.SetColumnSpan(widget, Math.Max(1, grid.ColumnDefinitions.Count));
            grid.Children.Add(widget);
            _ = widget.UpdatePageContextAsync(page.GetType().Name);
        }
    }
}
