/*
 * Builds an analytics dashboard page. The constructor attaches an item template built in code to
 * the popular-services list, then starts initialization without waiting for it. Initialization
 * creates a view model from the shared ApiService instance, makes it the binding context and loads
 * data. Loading waits for the view model, then copies its start date and four trend values into
 * named labels, fills two filter pickers and an insights list with fixed entries, and shows the
 * top nine services. Errors in either step are caught and shown as alerts instead of propagating.
 */
using Microsoft.Maui.Controls;
using Prinozo.POS.Salon.Services;
using Prinozo.POS.Salon.Models;
using Prinozo.DataModels;
using System.Threading.Tasks;
using Prinozo.SynchronizationAPI.Models;
using Prinozo.POS.Salon.ViewModels;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using System.Threading;
using System;

namespace Prinozo.POS.Salon.Pages;

public partial class AIAnalyticsDashboardPage : ContentPage
{
    /// <summary>
    /// Only read in this page. While it is null, both cancellation checks let loading and error
    /// alerts go ahead.
    /// </summary>
    private CancellationTokenSource? _cancellationTokenSource;
    private AIAnalyticsDashboardViewModel? _viewModel;

    public AIAnalyticsDashboardPage()
    {
        // Must run before the next line, because PopularServicesCollection is one of the named
        // controls it creates.
        InitializeComponent();
        PopularServicesCollection.ItemTemplate = CreateServiceMetricsTemplate();
        // Not awaited, so the constructor returns before any data arrives. Exceptions are handled
        // inside the method because an async void method cannot pass them to a caller.
        InitializeAsync();
    }

    private static DataTemplate CreateServiceMetricsTemplate()
    {
        // The factory runs for each realized item. Each item's three labels bind by property name
        // to the ServiceMetrics object in that item's binding context.
        return new DataTemplate(() =>
        {
            var serviceNameLabel = new Label { FontAttributes = FontAttributes.Bold };
            serviceNameLabel.SetBinding(Label.TextProperty, nameof(ServiceMetrics.ServiceName));

            var trendLabel = new Label();
            trendLabel.SetBinding(Label.TextProperty, nameof(ServiceMetrics.Trend));

            var recommendationLabel = new Label();
            recommendationLabel.SetBinding(Label.TextProperty, nameof(ServiceMetrics.Recommendation));

            return new VerticalStackLayout
            {
                Padding = 8,
                Children = { serviceNameLabel, trendLabel, recommendationLabel }
            };
        });
    }

    private async void InitializeAsync()
    {
        try
        {
            // Initialize services
            var apiService = ApiService.Instance;
            // Create ViewModel with proper constructor parameters
            _viewModel = new AIAnalyticsDashboardViewModel(apiService);
            // Setting the binding context before loading lets bindings to the view model refresh
            // as its values fill in.
            BindingContext = _viewModel;

            // Load dashboard data
            await LoadDashboardDataAsync();
        }
        catch (Exception ex)
        {
            // Log error and show a simple alert directly
            System.Diagnostics.Debug.WriteLine($"Error in InitializeAsync: {ex.Message}");
            await Application.Current.MainPage.DisplayAlert("Error", "Failed to initialize analytics dashboard.", "OK");
        }
    }

    private async Task LoadDashboardDataAsync()
    {
        // Returns early only when a token source exists and has been cancelled. A null source
        // makes the comparison false.
        if (_cancellationTokenSource?.Token.IsCancellationRequested == true)
            return;

        try
        {
            // Depends on _viewModel having been set by InitializeAsync first. Otherwise the null
            // dereference is caught below and shown as an alert.
            await _viewModel.LoadDashboardDataAsync();
            
            // Populate UI controls with data from ViewModel
            DateRangeEntry.Date = _viewModel.StartDate;
            CompareToPickerEntry.SelectedIndex = 0; // Default to Last Week
            
            // Update metric labels
            RevenueMetricLabel.Text = _viewModel.RevenueTrend.FormattedValue;
            CustomersMetricLabel.Text = _viewModel.CustomerCountTrend.FormattedValue;
            AppointmentsMetricLabel.Text = _viewModel.ServiceCountTrend.FormattedValue;
            RetentionMetricLabel.Text = _viewModel.AverageServiceDurationTrend.FormattedValue;
            
            // Setup filter pickers
            ServiceTypeFilterPicker.ItemsSource = new List<string> { "All Services", "Hair Services", "Nail Services", "Facial Services", "Massage Services" };
            ServiceTypeFilterPicker.SelectedIndex = 0;
            EmployeeFilterPicker.ItemsSource = new List<string> { "All Staff", "Senior Stylists", "Junior Stylists", "Nail Technicians", "Beauty Therapists" };
            EmployeeFilterPicker.SelectedIndex = 0;
            
            // Setup popular services collection view
            var popularServices = new List<ServiceMetrics>();
            // Add top 6 visible services plus some more to make +X services functionality work
            foreach (var service in _viewModel.ServiceMetrics.OrderByDescending(s => s.ServicePerformance.OccupancyContribution).Take(9))
            {
                popularServices.Add(service);
            }
            PopularServicesCollection.ItemsSource = popularServices;
            
            // Setup AI insights
            var aiInsights = new List<AIInsightDisplay>
            {
                new AIInsightDisplay { Title = "Service Optimization", Description = "Based on your operating hours, consider adjusting appointment slots to match peak demand times." },
                new AIInsightDisplay { Title = "Staff Allocation", Description = "Analyzing your busiest periods suggests the need for additional staff during weekends." }
            };
            AIInsightsList.ItemsSource = aiInsights;
            
            // Ensure header metrics are visible
            ServiceTypeMetricGrid.IsVisible = true;
            HeaterTimeMetricGrid.IsVisible = true;
            QueueManagementMetricGrid.IsVisible = true;
        }
        catch (Exception ex)
        {
            // With a null source, `!= true` holds, so the alert shows. It is suppressed only after
            // cancellation.
            if (_cancellationTokenSource?.Token.IsCancellationRequested != true)
            {
                await DisplayAlert("Error", $"Failed to load analytics data: {ex.Message}", "OK");
            }
        }
    }
}

/// <summary>
/// Holds one insight's title and description for AIInsightsList. Both default to an empty string
/// even though they are declared nullable.
/// </summary>
public class AIInsightDisplay
{
    public string? Title { get; set; } = string.Empty;
    public string? Description { get; set; } = string.Empty;
}
