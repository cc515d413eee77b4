/*
 * Drives an analytics dashboard screen. It asks the user to confirm, calls the sales analytics
 * service for the chosen date range, and copies the returned report into bindable properties and
 * collections as formatted strings, counts and lists. The load and export paths each set a loading
 * state and start a one-second elapsed-time timer before their work, and stop both in a finally
 * block, so IsLoading and the timer share one lifecycle. The start, refresh and update paths all
 * go through the same opt-in dialog before LoadAnalyticsDataAsync. GetDashboardState snapshots the
 * bound values for PDF export, and Dispose releases any running timer.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Prinozo.POS.Salon.Models;
using Prinozo.POS.Salon.Services;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Prinozo.POS.Salon.ViewModels
{
    public partial class AIAnalyticsDashboardViewModel : ObservableObject, IDisposable
    {
        /// <summary>
        /// The analytics service is called by the main load and by the churn-details view, and each
        /// call generates a fresh report for StartDate through EndDate.
        /// </summary>
        private readonly AISalesAnalyticsService _analyticsService;
        private readonly IDialogService _dialogService;
        private readonly INavigationService _navigationService;
        private readonly IPdfExportService _pdfExportService;

        // Loading States
        [ObservableProperty]
        private bool isLoading;

        /// <summary>
        /// The message is overwritten at each stage of a load or export, so it shows only the
        /// latest step.
        /// </summary>
        [ObservableProperty]
        private string loadingMessage = "Initializing AI Analytics...";

        /// <summary>
        /// Progress is a fraction from 0 to 1: a load sets it to 0.1, 0.6, 0.9 and 1.0 in turn, and
        /// the finally block resets it to 0.
        /// </summary>
        [ObservableProperty]
        private double loadingProgress;

        // Date Range
        [ObservableProperty]
        private DateTime startDate = DateTime.Now.AddMonths(-3);

        /// <summary>
        /// Both defaults are taken when the view model is built, giving a window of three months
        /// that ends at construction time.
        /// </summary>
        [ObservableProperty]
        private DateTime endDate = DateTime.Now;

        // AI Service Status
        [ObservableProperty]
        private string aiServiceStatus = "Connected";

        /// <summary>
        /// Label set together with AiServiceStatus, which holds the short status key Connected,
        /// Warning or Error.
        /// </summary>
        [ObservableProperty]
        private string aiServiceStatusText = "AI Service Online";

        // Key Metrics
        [ObservableProperty]
        private string totalRevenue = "$0";

        /// <summary>
        /// Signed percentage text, for example "+12.3%", produced by the format in
        /// UpdateUIWithRealData.
        /// </summary>
        [ObservableProperty]
        private string growthRate = "0%";

        /// <summary>
        /// Holds the same text as RetentionRate and is copied from it whenever retention metrics
        /// are present.
        /// </summary>
        [ObservableProperty]
        private string customerRetentionRate = "0%";

        /// <summary>
        /// Number of KeyInsights after the last insight pass, from 0 to 3 under the rules in
        /// GenerateAIInsightsAsync.
        /// </summary>
        [ObservableProperty]
        private int aiInsightCount;

        [ObservableProperty]
        private string currentMonthRevenue = "$0";

        [ObservableProperty]
        private string predictedRevenue = "$0";

        [ObservableProperty]
        private string growthTrend = "Stable";

        /// <summary>
        /// Hex color paired with GrowthTrend; the default gray matches the Stable case.
        /// </summary>
        [ObservableProperty]
        private string growthTrendColor = "#6c757d";

        // Customer Analytics
        [ObservableProperty]
        private int vipCustomers;

        [ObservableProperty]
        private int regularCustomers;

        [ObservableProperty]
        private int newCustomers;

        /// <summary>
        /// Full count of churn-risk customers in the last report, independent of the threshold of
        /// 10 used when building insights.
        /// </summary>
        [ObservableProperty]
        private int churnRiskCustomers;

        [ObservableProperty]
        private string retentionRate = "0%";

        [ObservableProperty]
        private string averageLifetimeValue = "$0";

        // AI Insights
        [ObservableProperty]
        private ObservableCollection<AIInsight> keyInsights = new();

        /// <summary>
        /// At most five entries from the report's service performance list, kept in report order.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ServiceMetrics> topServices = new();

        /// <summary>
        /// At most three entries from the report's declining services, kept in report order.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ServiceMetrics> decliningServices = new();

        // Recommendations & Alerts
        [ObservableProperty]
        private ObservableCollection<AIRecommendation> recommendedActions = new();

        [ObservableProperty]
        private ObservableCollection<SmartAlert> alerts = new();

        // Trend Chart Data
        [ObservableProperty]
        private ObservableCollection<TrendDataPoint> revenueTrendData = new();

        // Last Updated
        [ObservableProperty]
        private string lastUpdated = "Just now";

        // Timer properties
        private DateTime _analysisStartTime;
        /// <summary>
        /// Runs its callback on a thread-pool thread, so tick updates are marshaled to the UI. Null
        /// whenever no load or export is running.
        /// </summary>
        private System.Threading.Timer? _elapsedTimer;
        
        /// <summary>
        /// Shown as minutes and seconds, two digits each.
        /// </summary>
        [ObservableProperty]
        private string elapsedTime = "00:00";

        /// <summary>
        /// False while a load runs. Set to true only when the load's try block finishes, which
        /// includes the unsuccessful-report path but not the exception path.
        /// </summary>
        [ObservableProperty]
        private bool isAnalysisCompleted;

        // Commands
        public ICommand RefreshAnalyticsCommand { get; }
        public ICommand UpdateAnalyticsCommand { get; }
        public ICommand ExportReportCommand { get; }
        public ICommand ShowSettingsCommand { get; }
        public ICommand ViewChurnDetailsCommand { get; }
        public ICommand ExecuteActionCommand { get; }

        public AIAnalyticsDashboardViewModel(
            AISalesAnalyticsService analyticsService,
            IDialogService dialogService,
            INavigationService navigationService,
            IPdfExportService pdfExportService)
        {
            _analyticsService = analyticsService;
            _dialogService = dialogService;
            _navigationService = navigationService;
            _pdfExportService = pdfExportService;

            // Each command wraps one private handler. The async handlers are awaited by the
            // command, so their dialogs and state changes finish before the command completes.
            RefreshAnalyticsCommand = new AsyncRelayCommand(RefreshAnalyticsAsync);
            UpdateAnalyticsCommand = new AsyncRelayCommand(UpdateAnalyticsAsync);
            ExportReportCommand = new AsyncRelayCommand(ExportReportAsync);
            ShowSettingsCommand = new RelayCommand(ShowSettings);
            ViewChurnDetailsCommand = new AsyncRelayCommand(ViewChurnDetailsAsync);
            // Receives the recommendation bound as the command parameter. A null parameter is
            // ignored in the handler.
            ExecuteActionCommand = new AsyncRelayCommand<AIRecommendation>(ExecuteActionAsync);

            InitializeSampleData();
        }

        private void InitializeSampleData()
        {
            // Sample data completely removed - only real AI data should be loaded
        }

        /// <summary>
        /// Public entry point for starting an analysis. If the user declines the prompt, no data is
        /// loaded and the screen navigates back.
        /// </summary>
        public async Task StartAnalysisAsync()
        {
            var shouldStart = await ShowAnalyticsOptInConfirmationAsync();
            if (shouldStart)
            {
                await LoadAnalyticsDataAsync();
            }
            else
            {
                // User cancelled - navigate back
                await _navigationService.GoBackAsync(true);
            }
        }

        /// <summary>
        /// Shared prompt for the start, refresh and update paths. Returns true only when the user
        /// chooses OK.
        /// </summary>
        private async Task<bool> ShowAnalyticsOptInConfirmationAsync()
        {
            var result = await _dialogService.ShowConfirmationAsync(
                title: "AI Data Analysis", message:
                "This operation takes up to 5 minutes to analyze your data. Continue?",
                Ok: "OK",
                Cancel: "Cancel");

            return result;
        }

        /// <summary>
        /// Records the start time and resets the display. Any existing timer is disposed before the
        /// new one is created, so only one timer ticks. The first tick comes after one second, then
        /// one every second.
        /// </summary>
        private void StartElapsedTimer()
        {
            _analysisStartTime = DateTime.Now;
            ElapsedTime = "00:00";
            
            _elapsedTimer?.Dispose();
            _elapsedTimer = new System.Threading.Timer(state =>
            {
                UpdateElapsedTime(state);
            }, null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
        }

        private void StopElapsedTimer()
        {
            _elapsedTimer?.Dispose();
            _elapsedTimer = null;
        }

        /// <summary>
        /// Uses the TimeSpan's minute and second components: 65 seconds shows "01:05", and 3,605
        /// seconds shows "00:05" because whole hours are dropped.
        /// </summary>
        private void UpdateElapsedTime(object? state)
        {
            var elapsedTime = DateTime.Now - _analysisStartTime;
            string timeString = $"{elapsedTime.Minutes:D2}:{elapsedTime.Seconds:D2}";
            
            // The timer thread cannot set bound properties directly, so the assignment is
            // dispatched. If there is no current application, the tick is skipped.
            Application.Current?.Dispatcher.Dispatch(() =>
            {
                ElapsedTime = timeString;
            });
        }

        /// <summary>
        /// Walks through the stages analyze, process and recommend, updating the message and
        /// progress at each. The timer runs for the whole call.
        /// </summary>
        private async Task LoadAnalyticsDataAsync()
        {
            try
            {
                IsLoading = true;
                IsAnalysisCompleted = false;
                LoadingMessage = "Analyzing salon data with AI...";
                LoadingProgress = 0.1;
                StartElapsedTimer();

                // Generate AI Analytics Report
                var report = await _analyticsService.GenerateSalesAnalyticsAsync(StartDate, EndDate);

                // Reached once the service returns a report, whether or not that report succeeded.
                LoadingProgress = 0.6;

                if (report.IsSuccessful)
                {
                    LoadingMessage = "Processing AI insights...";
                    // Metrics are filled first. Insight generation then reads the same report, not
                    // the bound strings.
                    UpdateUIWithRealData(report);

                    LoadingProgress = 0.9;
                    LoadingMessage = "Generating recommendations...";
                    await GenerateAIInsightsAsync(report);

                    LoadingProgress = 1.0;
                    AiServiceStatus = "Connected";
                    AiServiceStatusText = "AI Service Online";
                }
                else
                {
                    // On an unsuccessful report nothing is cleared, so the values from the
                    // previous load stay on screen as the cached view.
                    AiServiceStatus = "Warning";
                    AiServiceStatusText = "Using cached data";

                    await _dialogService.ShowAlertAsync(title: "AI Analytics", message:
                        $"Unable to fetch latest data: {report.ErrorMessage}. Showing cached analytics.");
                }

                // Produces text such as "Mar 05, 14:30". It is set on both the successful and
                // unsuccessful report paths.
                LastUpdated = DateTime.Now.ToString("MMM dd, HH:mm");
                IsAnalysisCompleted = true;
            }
            catch (Exception ex)
            {
                // On an exception, LastUpdated and IsAnalysisCompleted are left as they were, so
                // IsAnalysisCompleted stays false.
                AiServiceStatus = "Error";
                AiServiceStatusText = "Service unavailable";

                await _dialogService.ShowAlertAsync(title: "Error", message: $"Failed to load analytics: {ex.Message}");
            }
            finally
            {
                // Runs on every path, so the loading overlay and timer never outlive the call.
                IsLoading = false;
                LoadingProgress = 0;
                StopElapsedTimer();
            }
        }

        /// <summary>
        /// Each report section is guarded by a null check. A missing section leaves the earlier
        /// values for that section unchanged.
        /// </summary>
        private void UpdateUIWithRealData(SalesAnalyticsReport report)
        {
            // Update Key Metrics
            if (report.RevenueTrends != null)
            {
                CurrentMonthRevenue = $"${report.RevenueTrends.CurrentMonthRevenue:N0}";
                PredictedRevenue = $"${report.RevenueTrends.PredictedNextQuarterRevenue:N0}";
                // Three-section format for positive, negative and zero values: 12.34 gives
                // "+12.3%", -3 gives "-3.0%", 0 gives "0%".
                GrowthRate = $"{report.RevenueTrends.GrowthPercentage:+0.0;-0.0;0}%";

                // Growth Trend Display
                if (report.RevenueTrends.GrowthPercentage > 5)
                {
                    // Thresholds are strict: above 5 is growing and below -5 is declining. Values
                    // from -5 to 5, including exactly 5.0, count as stable.
                    GrowthTrend = "↗️ Growing";
                    GrowthTrendColor = "#28a745";
                }
                else if (report.RevenueTrends.GrowthPercentage < -5)
                {
                    GrowthTrend = "↘️ Declining";
                    GrowthTrendColor = "#dc3545";
                }
                else
                {
                    GrowthTrend = "➡️ Stable";
                    GrowthTrendColor = "#6c757d";
                }

                // Sums every month in MonthlyData, so it covers the whole series, while
                // CurrentMonthRevenue covers only the current month.
                TotalRevenue = $"${report.RevenueTrends.MonthlyData.Sum(m => m.Revenue):N0}";
            }

            // Update Service Performance
            if (report.ProductPerformance != null)
            {
                // Clears and refills the same collection instances rather than replacing them, so
                // bound lists receive change notifications.
                TopServices.Clear();
                foreach (var service in report.ProductPerformance.ServicePerformance.Take(5))
                {
                    TopServices.Add(service);
                }

                DecliningServices.Clear();
                foreach (var service in report.ProductPerformance.DecliningServices.Take(3))
                {
                    DecliningServices.Add(service);
                }
            }

            // Update Customer Analytics
            if (report.CustomerBehavior != null)
            {
                var retention = report.CustomerBehavior.RetentionMetrics;
                if (retention != null)
                {
                    RetentionRate = $"{retention.RetentionRate:F1}%";
                    CustomerRetentionRate = RetentionRate;
                    AverageLifetimeValue = $"${retention.CustomerLifetimeValue:N0}";
                }

                // Counted even when RetentionMetrics is null.
                ChurnRiskCustomers = report.CustomerBehavior.ChurnRiskCustomers.Count;

                // Customer Segmentation
                var segments = report.CustomerBehavior.CustomerSegments;
                // Each segment is matched by substring on its name, and the first match wins. A
                // missing segment gives 0. NewCustomers is taken from the segment whose name
                // contains "Occasional".
                VipCustomers = segments.FirstOrDefault(s => s.SegmentName.Contains("VIP"))?.CustomerCount ?? 0;
                RegularCustomers = segments.FirstOrDefault(s => s.SegmentName.Contains("Regular"))?.CustomerCount ?? 0;
                NewCustomers = segments.FirstOrDefault(s => s.SegmentName.Contains("Occasional"))?.CustomerCount ?? 0;
            }
        }

        /// <summary>
        /// Rebuilds insights and recommendations from fixed rules, after clearing both collections.
        /// Each rule adds at most one insight and one recommendation, and the Impact figures are
        /// constants.
        /// </summary>
        private async Task GenerateAIInsightsAsync(SalesAnalyticsReport report)
        {
            try
            {
                KeyInsights.Clear();
                RecommendedActions.Clear();

                // AI INSIGHTS GENERATION
                
                // Revenue Insight
                if (report.RevenueTrends?.GrowthPercentage > 10)
                {
                    // Needs growth strictly above 10. If RevenueTrends is null, the lifted
                    // comparison is false and no insight is added.
                    KeyInsights.Add(new AIInsight
                    {
                        Title = "Strong Revenue Growth Detected",
                        Description = $"Revenue grew by {report.RevenueTrends.GrowthPercentage:F1}% this period. Identify growth drivers to sustain momentum.",
                        Priority = "High",
                        Impact = 25.0m,
                        Category = "Revenue"
                    });
                }

                // Churn Risk Insight
                if (report.CustomerBehavior?.ChurnRiskCustomers.Count > 10)
                {
                    // Needs more than 10 churn-risk customers; exactly 10 adds nothing. This rule
                    // adds both an insight and a retention recommendation whose impact is the sum
                    // of those customers' lifetime values.
                    KeyInsights.Add(new AIInsight
                    {
                        Title = "Customer Retention Risk",
                        Description = $"{report.CustomerBehavior.ChurnRiskCustomers.Count} customers show churn risk. Immediate action recommended.",
                        Priority = "High",
                        Impact = 15.5m,
                        Category = "Customer"
                    });

                    // Add Churn Action Card
                    RecommendedActions.Add(new AIRecommendation
                    {
                        Title = "Execute Retention Campaign",
                        Description = "Contact at-risk customers with personalized offers and check-in calls.",
                        Priority = "High",
                        EstimatedImpact = $"Potential to save ${report.CustomerBehavior.ChurnRiskCustomers.Sum(c => c.LifetimeValue):N0} in customer value",
                        TimeFrame = "This week",
                        Category = "Customer Retention"
                    });
                }

                // Service Performance Insight
                if (report.ProductPerformance?.DecliningServices.Any() == true)
                {
                    // Uses the first declining service in report order. This rule adds a
                    // recommendation only, with no insight.
                    var decliningService = report.ProductPerformance.DecliningServices.First();
                    RecommendedActions.Add(new AIRecommendation
                    {
                        Title = $"Revitalize {decliningService.ServiceName}",
                        Description = "Service showing decline. Consider promotional pricing or service improvements.",
                        Priority = "Medium",
                        EstimatedImpact = "Est. 20% demand recovery",
                        TimeFrame = "Next month",
                        Category = "Service Optimization"
                    });
                }

                // Peak Hours Optimization
                var peakHour = report.RevenueTrends?.PeakSalesHours?.FirstOrDefault();
                // Null when RevenueTrends or PeakSalesHours is missing, or when the list is empty.
                // The first entry is taken as the peak.
                if (peakHour != null)
                {
                    KeyInsights.Add(new AIInsight
                    {
                        Title = "Peak Hour Optimization Opportunity",
                        Description = $"Peak revenue at {peakHour.Hour}:00. Consider premium pricing or additional staff.",
                        Priority = "Medium",
                        Impact = 12.0m,
                        Category = "Operations"
                    });
                }

                // Set after all the rules have run, so it matches the final insight list.
                AiInsightCount = KeyInsights.Count;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reloads with the current dates without checking the range, unlike UpdateAnalyticsAsync.
        /// </summary>
        private async Task RefreshAnalyticsAsync()
        {
            var shouldRefresh = await ShowAnalyticsOptInConfirmationAsync();
            if (shouldRefresh)
            {
                await LoadAnalyticsDataAsync();
            }
        }

        private async Task UpdateAnalyticsAsync()
        {
            // The end date must be strictly later than the start date, so equal dates are rejected
            // before any prompt appears.
            if (EndDate <= StartDate)
            {
                await _dialogService.ShowAlertAsync(title: "Invalid Date Range", message: "End date must be after start date.");
                return;
            }

            var shouldUpdate = await ShowAnalyticsOptInConfirmationAsync();
            if (shouldUpdate)
            {
                await LoadAnalyticsDataAsync();
            }
        }

        /// <summary>
        /// Uses the loading overlay and timer like a load, but leaves LoadingProgress at its
        /// current value.
        /// </summary>
        private async Task ExportReportAsync()
        {
            try
            {
                LoadingMessage = "Generating PDF report...";
                IsLoading = true;
                StartElapsedTimer();

                // The snapshot is taken before export starts, so the PDF reflects the bound values
                // at this moment.
                var currentState = GetDashboardState();
                LoadingMessage = "Creating PDF document...";
                
                var fileName = await _pdfExportService.ExportAIDashboardToPdfAsync(currentState);
                LoadingMessage = "Saving to Downloads folder...";
                
                // Fetched after the file is written and used only in the success message.
                var downloadsPath = await _pdfExportService.GetDownloadsFolderPathAsync();
                
                await _dialogService.ShowAlertAsync(title: "Export Successful", message: 
                    $"AI Analytics Dashboard report has been exported successfully!\n\nFile: {fileName}\nLocation: {downloadsPath}");
            }
            catch (Exception ex)
            {
                await _dialogService.ShowAlertAsync(title: "Export Error", message: $"Failed to export report: {ex.Message}");
            }
            finally
            {
                IsLoading = false;
                StopElapsedTimer();
            }
        }

        private void ShowSettings()
        {
        }

        /// <summary>
        /// Requests a new report for the current dates instead of reusing loaded data, and lists at
        /// most ten customers with their days since last visit.
        /// </summary>
        private async Task ViewChurnDetailsAsync()
        {
            try
            {
                var report = await _analyticsService.GenerateSalesAnalyticsAsync(StartDate, EndDate);
                
                if (report.IsSuccessful && report.CustomerBehavior?.ChurnRiskCustomers.Any() == true)
                {
                    var churnCustomers = string.Join("\n", 
                        report.CustomerBehavior.ChurnRiskCustomers.Take(10).Select(c => 
                            $"• {c.CustomerName} - Last visit: {c.DaysSinceLastVisit} days ago"));
                    
                    await _dialogService.ShowAlertAsync(title: "Churn Risk Customers", message: 
                        $"Customers at risk of churning:\n\n{churnCustomers}");
                }
                else
                {
                    await _dialogService.ShowAlertAsync(title: "Churn Details", message: "No churn risk data available.");
                }
            }
            catch (Exception ex)
            {
                await _dialogService.ShowAlertAsync(title: "Error", message: $"Unable to load churn details: {ex.Message}");
            }
        }

        /// <summary>
        /// On confirmation, marks the recommendation implemented and removes it from the list.
        /// AiInsightCount is unaffected because it counts insights, not recommendations.
        /// </summary>
        private async Task ExecuteActionAsync(AIRecommendation? recommendation)
        {
            if (recommendation == null)
                return;

            var execute = await _dialogService.ShowConfirmationAsync(
                title: "Execute Recommendation", message:
                $"Execute: {recommendation.Title}\n\n{recommendation.Description}\n\nProceed with this action?",
                Ok: "OK",
                Cancel: "Cancel");

            if (execute)
            {
                recommendation.IsImplemented = true;
                await _dialogService.ShowAlertAsync(title: "Action Executed", message: 
                    $"Recommendation '{recommendation.Title}' has been marked as implemented.");
                
                // Removal happens after the alert is awaited, so the card stays visible until the
                // user closes the message.
                RecommendedActions.Remove(recommendation);
            }
        }

        /// <summary>
        /// Copies the bound values into a new state object. ToList gives new lists that share the
        /// same insight and recommendation items. LastUpdated is parsed back into a date and falls
        /// back to the current time if parsing fails. AnalysisPeriod shows the start and end as
        /// abbreviated month plus year.
        /// </summary>
        public AIAnalyticsDashboardState GetDashboardState()
        {
            return new AIAnalyticsDashboardState
            {
                Metrics = new DashboardMetrics
                {
                    TotalRevenue = TotalRevenue,
                    GrowthRate = GrowthRate,
                    CustomerRetentionRate = CustomerRetentionRate,
                    AIInsightCount = AiInsightCount,
                    CurrentMonthRevenue = CurrentMonthRevenue,
                    PredictedRevenue = PredictedRevenue,
                    GrowthTrend = GrowthTrend,
                    GrowthTrendColor = GrowthTrendColor,
                    VIPCustomers = VipCustomers,
                    RegularCustomers = RegularCustomers,
                    NewCustomers = NewCustomers,
                    ChurnRiskCustomers = ChurnRiskCustomers,
                    RetentionRate = RetentionRate,
                    AverageLifetimeValue = AverageLifetimeValue,
                    LastUpdated = DateTime.TryParse(LastUpdated, out var lastUpdatedTime) ? lastUpdatedTime : DateTime.Now
                },
                Insights = KeyInsights.ToList(),
                Recommendations = RecommendedActions.ToList(),
                LastRefresh = DateTime.Now,
                AnalysisPeriod = $"{StartDate:MMM yyyy} - {EndDate:MMM yyyy}"
            };
        }

        /// <summary>
        /// Stops the elapsed timer if one is running. No other resources are held.
        /// </summary>
        public void Dispose()
        {
            _elapsedTimer?.Dispose();
        }
    }
}
