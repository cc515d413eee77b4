using Prinozo.POS.CheckIn.Pages;

namespace Prinozo.POS.CheckIn;

/// <summary>
/// The kiosk starts on the phone entry page; the other pages are routes from there.
/// </summary>
public class AppShell : Shell
{
    public AppShell()
    {
        FlyoutBehavior = FlyoutBehavior.Disabled;
        Items.Add(new ShellContent
        {
            Title = "Check-In",
            Route = nameof(CustomerSignInPage),
            ContentTemplate = new DataTemplate(typeof(CustomerSignInPage))
        });

        Routing.RegisterRoute(nameof(NewCustomerRegistrationPage), typeof(NewCustomerRegistrationPage));
        Routing.RegisterRoute(nameof(ServiceSelectionPage), typeof(ServiceSelectionPage));
        Routing.RegisterRoute(nameof(PassCardQRPage), typeof(PassCardQRPage));
        Routing.RegisterRoute(nameof(CustomerSignInListPage), typeof(CustomerSignInListPage));
    }
}
