/*
 * Builds the sales analytics screen in code and binds each control to a SalesAnalyticsViewModel by
 * property name. The constructor replaces any loaded content with the tree from BuildLayout, then
 * assigns the view model as binding context, and the page's controls resolve their bindings
 * against it. A report is requested at once, without waiting. BuildLayout stacks the report
 * sections in a scroll view and lays a loading overlay over it in the same grid cell.
 */
using Prinozo.POS.Salon.ViewModels;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using SkiaSharp;
using Microsoft.Maui.Controls;

namespace Prinozo.POS.Salon.Pages
{
    public partial class SalesAnalyticsPage : ContentPage
    {
        public SalesAnalyticsPage(SalesAnalyticsViewModel viewModel)
        {
            InitializeComponent();
            // Assigning Content here discards whatever InitializeComponent placed there, so only
            // the tree built below is shown.
            Content = BuildLayout();
            // The binding context is set after the layout exists; the controls pick it up through
            // the page, so their bindings resolve at this point rather than during BuildLayout.
            BindingContext = viewModel;
            
            // Initialize report data on page load
            _ = viewModel.GenerateReportCommand.ExecuteAsync(null);
        }

        private View BuildLayout()
        {
            var refreshItem = new ToolbarItem { Text = "Refresh" };
            // nameof keeps the binding path tied to the view model's member name, so a rename
            // there breaks the build instead of silently leaving the button unbound.
            refreshItem.SetBinding(MenuItem.CommandProperty, nameof(SalesAnalyticsViewModel.RefreshDataCommand));
            ToolbarItems.Add(refreshItem);

            var exportItem = new ToolbarItem { Text = "Export" };
            exportItem.SetBinding(MenuItem.CommandProperty, nameof(SalesAnalyticsViewModel.ExportReportCommand));
            ToolbarItems.Add(exportItem);

            // Loading overlay
            var loadingMessageLabel = new Label { HorizontalTextAlignment = TextAlignment.Center };
            loadingMessageLabel.SetBinding(Label.TextProperty, nameof(SalesAnalyticsViewModel.LoadingMessage));

            var loadingProgressBar = new ProgressBar();
            loadingProgressBar.SetBinding(ProgressBar.ProgressProperty, nameof(SalesAnalyticsViewModel.LoadingProgress));

            var elapsedTimeLabel = new Label { HorizontalTextAlignment = TextAlignment.Center };
            elapsedTimeLabel.SetBinding(Label.TextProperty, nameof(SalesAnalyticsViewModel.ElapsedTime));

            var loadingOverlay = new VerticalStackLayout
            {
                Spacing = 10,
                Padding = 20,
                VerticalOptions = LayoutOptions.Center,
                Children = { loadingMessageLabel, loadingProgressBar, elapsedTimeLabel }
            };
            // The overlay shows only while IsLoading is true; the busy indicator in the date bar
            // follows the same flag.
            loadingOverlay.SetBinding(VisualElement.IsVisibleProperty, nameof(SalesAnalyticsViewModel.IsLoading));

            // Error panel
            var errorMessageLabel = new Label { TextColor = Colors.Red };
            errorMessageLabel.SetBinding(Label.TextProperty, nameof(SalesAnalyticsViewModel.ErrorMessage));

            var retryButton = new Button { Text = "Retry" };
            // Retry reruns the same command as Generate, using whatever dates are currently
            // selected.
            retryButton.SetBinding(Button.CommandProperty, nameof(SalesAnalyticsViewModel.GenerateReportCommand));

            var errorPanel = new VerticalStackLayout
            {
                Spacing = 8,
                Children = { errorMessageLabel, retryButton }
            };
            // The error panel is hidden unless HasError is true, even when ErrorMessage holds
            // text.
            errorPanel.SetBinding(VisualElement.IsVisibleProperty, nameof(SalesAnalyticsViewModel.HasError));

            // Date range
            var busyIndicator = new ActivityIndicator();
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(SalesAnalyticsViewModel.IsLoading));

            var startDatePicker = new DatePicker();
            // Both date pickers use the default two-way binding for Date, so a pick writes
            // straight back to StartDate or EndDate; they take effect on the next Generate.
            startDatePicker.SetBinding(DatePicker.DateProperty, nameof(SalesAnalyticsViewModel.StartDate));

            var endDatePicker = new DatePicker();
            endDatePicker.SetBinding(DatePicker.DateProperty, nameof(SalesAnalyticsViewModel.EndDate));

            var generateButton = new Button { Text = "Generate" };
            generateButton.SetBinding(Button.CommandProperty, nameof(SalesAnalyticsViewModel.GenerateReportCommand));

            var staffButton = new Button { Text = "Staff Performance" };
            staffButton.SetBinding(Button.CommandProperty, nameof(SalesAnalyticsViewModel.ShowStaffPerformanceCommand));

            var dateRangePanel = new HorizontalStackLayout
            {
                Spacing = 8,
                Children = { busyIndicator, startDatePicker, endDatePicker, generateButton, staffButton }
            };

            // Summary and key figures
            var executiveSummaryLabel = new Label();
            executiveSummaryLabel.SetBinding(Label.TextProperty, nameof(SalesAnalyticsViewModel.ExecutiveSummary));

            var currentMonthRevenueLabel = new Label();
            currentMonthRevenueLabel.SetBinding(Label.TextProperty, nameof(SalesAnalyticsViewModel.CurrentMonthRevenue));

            var growthPercentageLabel = new Label();
            growthPercentageLabel.SetBinding(Label.TextProperty, nameof(SalesAnalyticsViewModel.GrowthPercentage));

            var predictedRevenueLabel = new Label();
            predictedRevenueLabel.SetBinding(Label.TextProperty, nameof(SalesAnalyticsViewModel.PredictedRevenue));

            // Services and peak hours
            var peakHoursView = new CollectionView { ItemTemplate = CreatePeakHourTemplate() };
            peakHoursView.SetBinding(ItemsView.ItemsSourceProperty, nameof(SalesAnalyticsViewModel.PeakHours));

            // The row template calls LoadDataTemplate on a new ServiceRevenueRowTemplate, which
            // builds the content for each row; the declining list below gets its own instance.
            var topServicesView = new CollectionView { ItemTemplate = new DataTemplate(new ServiceRevenueRowTemplate().LoadDataTemplate) };
            topServicesView.SetBinding(ItemsView.ItemsSourceProperty, nameof(SalesAnalyticsViewModel.TopServices));

            var decliningServicesView = new CollectionView { ItemTemplate = new DataTemplate(new ServiceRevenueRowTemplate().LoadDataTemplate) };
            decliningServicesView.SetBinding(ItemsView.ItemsSourceProperty, nameof(SalesAnalyticsViewModel.DecliningServices));

            // Customers
            var retentionRateLabel = new Label();
            // This path is a plain string, so the compiler does not check it; it reads
            // RetentionRate from whatever object RetentionMetrics holds when the binding resolves
            // or when RetentionMetrics itself is reported as changed.
            retentionRateLabel.SetBinding(Label.TextProperty, "RetentionMetrics.RetentionRate");

            var churnRiskCountLabel = new Label();
            // The label changes only when the collection object reports a change to Count or
            // ChurnRiskCustomers is replaced; the count is shown as text through the binding.
            churnRiskCountLabel.SetBinding(Label.TextProperty, "ChurnRiskCustomers.Count", BindingMode.OneWay);

            var customerSegmentsView = new CollectionView { ItemTemplate = SegmentTemplate };
            customerSegmentsView.SetBinding(ItemsView.ItemsSourceProperty, nameof(SalesAnalyticsViewModel.CustomerSegments));

            var churnRiskCustomersView = new CollectionView { ItemTemplate = ChurnRiskCustomersList.ItemTemplate };
            churnRiskCustomersView.SetBinding(ItemsView.ItemsSourceProperty, nameof(SalesAnalyticsViewModel.ChurnRiskCustomers));

            // Insights
            var aiInsightsLabel = new Label();
            aiInsightsLabel.SetBinding(Label.TextProperty, nameof(SalesAnalyticsViewModel.AiInsights));

            var recommendationsView = new CollectionView { ItemTemplate = new DataTemplate(new CategoryNameTemplate().LoadDataTemplate) };
            recommendationsView.SetBinding(ItemsView.ItemsSourceProperty, nameof(SalesAnalyticsViewModel.Recommendations));

            // Children are listed top to bottom as they appear on screen, with the error panel
            // above the date controls so a failure is seen first.
            var reportPanel = new VerticalStackLayout
            {
                Spacing = 12,
                Padding = 16,
                Children =
                {
                    errorPanel,
                    dateRangePanel,
                    executiveSummaryLabel,
                    currentMonthRevenueLabel,
                    growthPercentageLabel,
                    predictedRevenueLabel,
                    peakHoursView,
                    topServicesView,
                    decliningServicesView,
                    retentionRateLabel,
                    churnRiskCountLabel,
                    customerSegmentsView,
                    churnRiskCustomersView,
                    aiInsightsLabel,
                    recommendationsView
                }
            };

            // With no rows or columns defined, both children share one cell; the overlay is added
            // last, so it is drawn over the scroll view while visible.
            return new Grid
            {
                Children =
                {
                    new ScrollView { Content = reportPanel },
                    loadingOverlay
                }
            };
        }
    }
}
