/*
 * Asks AISalesAnalyticsService for a sales report from StartDate to EndDate and spreads its parts
 * into the bound properties and collections. The last successful report is kept in _report. The
 * PDF export needs it, and OnAppearing checks it to tell whether a report was already made. A
 * failure sets HasError and ErrorMessage but keeps the figures and _report from the previous
 * success. The staff graph opens as a popup with its own view model, given the same dates.
 */
using System.Diagnostics;
using Microsoft.Extensions.DependencyInjection;
using Prinozo.POS.Salon.Popups;

namespace Prinozo.POS.Salon.ViewModels;

/// <summary>
/// The sales analytics report for a date range (the last three months by default): revenue trend,
/// peak hours, services, customers at risk, segments, AI insights and recommendations.
/// </summary>
public partial class SalesAnalyticsViewModel : ObservableObject
{
    private readonly AISalesAnalyticsService _analyticsService;
    private readonly IPdfExportService _pdfExportService;
    private readonly IDialogService _dialogService;
    private readonly INavigationService _navigationService;
    private readonly IServiceProvider _services;
    private SalesAnalyticsReport? _report;

    /// <summary>
    /// The default range runs from three months before today up to today.
    /// </summary>
    [ObservableProperty] private DateTime startDate = DateTime.Today.AddMonths(-3);
    [ObservableProperty] private DateTime endDate = DateTime.Today;
    [ObservableProperty] private bool isLoading;
    [ObservableProperty] private string loadingMessage = string.Empty;
    [ObservableProperty] private double loadingProgress;
    [ObservableProperty] private string elapsedTime = string.Empty;
    [ObservableProperty] private bool hasError;
    [ObservableProperty] private string errorMessage = string.Empty;
    [ObservableProperty] private string executiveSummary = string.Empty;
    [ObservableProperty] private decimal currentMonthRevenue;
    [ObservableProperty] private decimal growthPercentage;
    [ObservableProperty] private decimal predictedRevenue;
    [ObservableProperty] private CustomerRetentionMetrics retentionMetrics = new();
    [ObservableProperty] private string aiInsights = string.Empty;

    public ObservableCollection<PeakHour> PeakHours { get; } = new();
    public ObservableCollection<ServiceMetrics> TopServices { get; } = new();
    public ObservableCollection<ServiceMetrics> DecliningServices { get; } = new();
    public ObservableCollection<ChurnRiskCustomer> ChurnRiskCustomers { get; } = new();
    public ObservableCollection<CustomerSegment> CustomerSegments { get; } = new();
    public ObservableCollection<string> Recommendations { get; } = new();

    public SalesAnalyticsViewModel(AISalesAnalyticsService analyticsService, IPdfExportService pdfExportService, IDialogService dialogService,
        INavigationService navigationService, IServiceProvider services)
    {
        _navigationService = navigationService;
        _services = services;
        _analyticsService = analyticsService;
        _pdfExportService = pdfExportService;
        _dialogService = dialogService;
    }

    /// <summary>
    /// Replaces the contents rather than the collection, so bindings to the get-only collections
    /// keep working. Null items leave the collection empty.
    /// </summary>
    private static void Fill<T>(ObservableCollection<T> target, IEnumerable<T>? items)
    {
        target.Clear();
        foreach (var item in items ?? Enumerable.Empty<T>())
            target.Add(item);
    }

    [RelayCommand]
    private async Task GenerateReportAsync()
    {
        // A second request while one is running is ignored.
        if (IsLoading)
            return;
        IsLoading = true;
        HasError = false;
        ErrorMessage = string.Empty;
        LoadingMessage = "Analysing sales...";
        // Progress moves from 0.1 to 1 only on success; a failure leaves it at 0.1.
        LoadingProgress = 0.1;
        var watch = Stopwatch.StartNew();
        try
        {
            var report = await _analyticsService.GenerateSalesAnalyticsAsync(StartDate, EndDate);
            // A null or unsuccessful report becomes an exception, so it takes the same error path
            // as a thrown one. The report's own message is used when it has one.
            if (report == null || !report.IsSuccessful)
                throw new InvalidOperationException(report?.ErrorMessage ?? "The report could not be made.");
            // Stored only after the success check, so a failed run leaves the previous report
            // available for export.
            _report = report;
            ExecutiveSummary = report.ExecutiveSummary;
            CurrentMonthRevenue = report.RevenueTrends?.CurrentMonthRevenue ?? 0;
            GrowthPercentage = report.RevenueTrends?.GrowthPercentage ?? 0;
            PredictedRevenue = report.RevenueTrends?.PredictedNextQuarterRevenue ?? 0;
            RetentionMetrics = report.CustomerBehavior?.RetentionMetrics ?? new CustomerRetentionMetrics();
            // Peak hours, top services and declining services are cut to the first five, while
            // churn risk, segments and recommendations are shown in full.
            Fill(PeakHours, report.RevenueTrends?.PeakSalesHours?.Take(5));
            Fill(TopServices, report.ProductPerformance?.ServicePerformance?.Take(5));
            Fill(DecliningServices, report.ProductPerformance?.DecliningServices?.Take(5));
            Fill(ChurnRiskCustomers, report.CustomerBehavior?.ChurnRiskCustomers);
            Fill(CustomerSegments, report.CustomerBehavior?.CustomerSegments);
            // The insights are joined into one text, one per line.
            AiInsights = string.Join(Environment.NewLine, report.KeyInsights ?? new List<string>());
            Fill(Recommendations, report.ActionableRecommendations);
            LoadingProgress = 1;
        }
        catch (Exception ex)
        {
            HasError = true;
            ErrorMessage = ex.Message;
        }
        finally
        {
            // Set even after a failure, so the time spent is always shown, for example "3.4s".
            ElapsedTime = $"{watch.Elapsed.TotalSeconds:F1}s";
            IsLoading = false;
        }
    }

    [RelayCommand]
    private Task RefreshDataAsync() => GenerateReportAsync();

    [RelayCommand]
    private async Task ExportReportAsync()
    {
        if (_report == null)
        {
            await _dialogService.ShowAlertAsync("Generate a report first.", "Export");
            return;
        }
        // The export service returns the name that is shown to the user.
        var fileName = await _pdfExportService.ExportSalesAnalyticsToPdfAsync(_report);
        await _dialogService.ShowAlertAsync($"Saved {fileName}", "Export");
    }

    /// <summary>The staff payout graph for the report's date range.</summary>
    [RelayCommand]
    private async Task ShowStaffPerformanceAsync()
    {
        // The graph's view model comes from the service provider and gets this report's dates
        // before the popup opens.
        var staffViewModel = _services.GetRequiredService<StaffPerformanceGraphViewModel>();
        staffViewModel.StartDate = StartDate;
        staffViewModel.EndDate = EndDate;
        await _navigationService.ShowPopUpAsync(new StaffPerformanceGraphPopup(staffViewModel));
    }

    /// <summary>Makes the report the first time the page shows.</summary>
    public void OnAppearing()
    {
        // Runs only while no report exists and none is loading, so after a failed first run the
        // next appearance tries again.
        if (_report == null && !IsLoading)
            GenerateReportCommand.Execute(null);
    }
}
