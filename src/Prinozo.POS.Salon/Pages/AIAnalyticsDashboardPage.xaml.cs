using Prinozo.POS.Salon.ViewModels;

namespace Prinozo.POS.Salon.Pages;

public partial class AIAnalyticsDashboardPage : ContentPage
{
    private readonly AIAnalyticsDashboardViewModel _viewModel;

    /// <summary>
    /// View model is supplied by the caller, so this page never creates its own instance.
    /// </summary>
    public AIAnalyticsDashboardPage(AIAnalyticsDashboardViewModel viewModel)
    {
        InitializeComponent();
        _viewModel = viewModel;
        // Set after InitializeComponent so layout bindings resolve against the view model.
        BindingContext = _viewModel;
    }

    /// <summary>The analysis starts once the page shows (its view model asks first).</summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await _viewModel.StartAnalysisAsync();
    }
}
