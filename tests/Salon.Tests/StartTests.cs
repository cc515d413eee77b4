using MauiHost;
using Xunit;

// The app's statics (Shell.Current, ViewModelLocator) and the host's dispatcher allow one salon at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Salon.Tests;

/// <summary>The salon starts through its own MauiProgram in the host stand-in and its pages open.</summary>
public class StartTests
{
    private static Screen StartSalon()
    {
        var screen = new Screen();
        screen.Preferences.Set("ApiBaseUrl", "http://127.0.0.1:9/"); // no backend: pages open without data
        screen.Start(Prinozo.POS.Salon.MauiProgram.CreateMauiApp);
        return screen;
    }

    [Fact]
    public void Starts_and_the_shell_lists_its_sections()
    {
        var screen = StartSalon();

        var shell = Assert.IsType<Prinozo.POS.Salon.AppShell>(screen.Window.Page);
        Assert.Equal(new[] { "Sales", "Customers", "Operation reports", "Customer reports", "Tools" }, shell.Items.OfType<FlyoutItem>().Select(i => i.Title));
        Assert.Empty(screen.Errors);
    }

    [Fact]
    public void Every_routed_page_opens()
    {
        var screen = StartSalon();
        var shell = (Shell)screen.Window.Page!;
        var routes = shell.Items.SelectMany(i => i.Items).SelectMany(s => s.Items).Select(c => c.Route).ToList();

        foreach (var route in routes)
        {
            Assert.Null(screen.Do($"go //{route}"));
            Assert.Equal(route, screen.CurrentPage.GetType().Name);
        }
        Assert.Null(screen.Do("go appointment-wizard"));
        Assert.IsType<Prinozo.POS.Salon.Pages.AppointmentWizardContainerPage>(screen.CurrentPage);
        Assert.Null(screen.Do("go AIAnalyticsDashboardPage"));
        Assert.IsType<Prinozo.POS.Salon.Pages.AIAnalyticsDashboardPage>(screen.CurrentPage);
        Assert.Empty(screen.Errors);
    }
}
