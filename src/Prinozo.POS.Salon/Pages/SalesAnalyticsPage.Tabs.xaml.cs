/*
 * Wires the sales analytics page to its view model and caches five data templates from the page
 * resources; each time the page appears, the content area is reset to the overview template before
 * the view model's own appearing logic runs.
 */
using Prinozo.POS.Salon.ViewModels;

namespace Prinozo.POS.Salon.Pages;

public partial class SalesAnalyticsPage : ContentPage
{
    private SalesAnalyticsViewModel _viewModel;
    private DataTemplate _overviewTemplate;
    private DataTemplate _staffTemplate;
    private DataTemplate _sourcesTemplate;
    private DataTemplate _dailyTemplate;
    private DataTemplate _loadDataTemplate;

    public SalesAnalyticsPage(SalesAnalyticsViewModel viewModel)
    {
        InitializeComponent();

        _viewModel = viewModel;
        _viewModel.OverviewButtonColor = "#4CAF50";

        // These lookups need InitializeComponent to have loaded the XAML resources first; a
        // missing key or a resource that is not a DataTemplate throws here.
        _overviewTemplate = (DataTemplate)Resources["OverviewTemplate"];
        _staffTemplate = (DataTemplate)Resources["StaffTemplate"];
        _sourcesTemplate = (DataTemplate)Resources["SourcesTemplate"];
        _dailyTemplate = (DataTemplate)Resources["DailyTemplate"];
        _loadDataTemplate = (DataTemplate)Resources["LoadDataTemplate"];

        BindingContext = _viewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        ContentView.Content = (View)_overviewTemplate.CreateContent();
        _viewModel.OnAppearing();
    }
}
