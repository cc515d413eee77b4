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
    }

    /// <summary>
    /// The floating help widget sits over every page but the support chat itself and gets the
    /// page's name for its help.
    /// </summary>
    protected override void OnNavigated(ShellNavigatedEventArgs args)
    {
        base.OnNavigated(args);
        if (CurrentPage is ContentPage { Content: { } content } page and not SupportChatPage && content is not Grid { Children: [.., SupportChatWidget] })
        {
            var widget = ViewModelLocator.Get<SupportChatWidget>();
            page.Content = new Grid { Children = { content, widget } };
            _ = widget.UpdatePageContextAsync(page.GetType().Name);
        }
    }
}
