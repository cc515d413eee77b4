/*
 * Shows staff payout performance in a popup, mainly as a donut chart of each staff member's share
 * of the total payout. The constructor binds the view model, lets it close the popup through
 * CloseAction, subscribes to its property changes and starts loading at once. After loading, and
 * again whenever StaffData changes, UpdateCharts writes a PerformancePercentage onto each staff
 * item, then rebuilds the charts. The pie depends on those percentages being filled in first,
 * which is why it is built last.
 */
using CommunityToolkit.Maui.Views;
using Prinozo.POS.Salon.ViewModels;
using Microcharts;
using SkiaSharp;

namespace Prinozo.POS.Salon.Popups;

public partial class StaffPerformanceGraphPopup : Popup
{
    private readonly StaffPerformanceGraphViewModel _viewModel;

    public StaffPerformanceGraphPopup(StaffPerformanceGraphViewModel viewModel)
    {
        InitializeComponent();
        _viewModel = viewModel;
        BindingContext = viewModel;

        // Set up close action
        _viewModel.CloseAction = () => Close();

        // Subscribe to property changes
        _viewModel.PropertyChanged += ViewModel_PropertyChanged;

        // Load data
        LoadData();
    }

    /// <summary>
    /// Declared async void so the constructor can start it without awaiting, which means the
    /// constructor returns before any data is loaded. Because no caller can observe failures,
    /// exceptions are caught here and shown as an alert.
    /// </summary>
    private async void LoadData()
    {
        try
        {
            await _viewModel.LoadDataAsync();
            // Charts are rebuilt explicitly after loading, so they appear even if loading raises
            // no StaffData change notification.
            UpdateCharts();
        }
        catch (Exception ex)
        {
            // The alert is shown on the application's main page, not on the popup itself.
            await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert("Error", $"Failed to load data: {ex.Message}", "OK");
        }
    }

    private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only a change to StaffData triggers a rebuild; a change to TotalPayout alone does not.
        if (e.PropertyName == nameof(StaffPerformanceGraphViewModel.StaffData))
        {
            UpdateCharts();
        }
    }

    private void UpdateCharts()
    {
        try
        {
            // With no staff, the donut is cleared and the existing percentages are left as they
            // were.
            if (_viewModel.StaffData == null || _viewModel.StaffData.Count == 0)
            {
                PieChart.Chart = null;
                return;
            }

            // Calculate performance percentages based on total payouts
            var totalPayout = _viewModel.TotalPayout;

            foreach (var staff in _viewModel.StaffData)
            {
                // The share is divided in the payout type, converted to double and then scaled.
                // For example, a payout of 250 out of a total of 1000 gives 25. A total of zero or
                // less sets every share to 0 instead of dividing by it.
                staff.PerformancePercentage = totalPayout > 0
                    ? (double)(staff.TotalPayout / totalPayout) * 100
                    : 0;
            }

            // Update Bar Chart for mobile
            UpdateBarChart();

            // Update Pie Chart
            UpdatePieChart();
        }
        catch (Exception ex)
        {
            Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert("Chart Error", $"Error updating charts: {ex.Message}", "OK");
        }
    }

    private void UpdateBarChart()
    {
        try
        {
            var entries = new List<ChartEntry>();
            var colors = new List<SKColor>
            {
                SKColor.Parse("#FF5722"), // Deep Orange
                SKColor.Parse("#FF9800"), // Orange
                SKColor.Parse("#FFC107"), // Amber
                SKColor.Parse("#4CAF50"), // Green
                SKColor.Parse("#2196F3"),  // Blue
                SKColor.Parse("#673AB7"), // Deep Purple
                SKColor.Parse("#E91E63")  // Pink
            };

            // Take top 10 staff for better readability on mobile
            var topStaff = _viewModel.StaffData.Take(10).ToList();
            var colorIndex = 0;

            foreach (var staff in topStaff)
            {
                var color = colors[colorIndex % colors.Count];
                colorIndex++;

                entries.Add(new ChartEntry((float)staff.TotalPayout)
                {
                    Label = staff.UserName,
                    ValueLabel = $"{staff.TotalPayout:C0}",
                    Color = color,
                    TextColor = SKColor.Parse("#333333")
                });
            }

            var chart = new BarChart
            {
                Entries = entries,
                LabelTextSize = 30f,
                LabelOrientation = Orientation.Horizontal,
                ValueLabelOrientation = Orientation.Horizontal,
                BackgroundColor = SKColors.White,
                Margin = 20f,
                IsAnimated = true,
                AnimationDuration = TimeSpan.FromMilliseconds(800)
            };
        }
        catch (Exception)
        {
            // Don't override the entire chart if there's an error
        }
    }

    private void UpdatePieChart()
    {
        // The chart is assigned only at the end, so any failure while building it leaves the
        // previous chart on screen.
        try
        {
            var entries = new List<ChartEntry>();
            var colors = new List<SKColor>
            {
                SKColor.Parse("#FF5722"), // Deep Orange
                SKColor.Parse("#FF9800"), // Orange
                SKColor.Parse("#FFC107"), // Amber
                SKColor.Parse("#4CAF50"), // Green
                SKColor.Parse("#2196F3"),  // Blue
                SKColor.Parse("#673AB7"), // Deep Purple
                SKColor.Parse("#E91E63"), // Pink
                SKColor.Parse("#009688"), // Teal
                SKColor.Parse("#795548"), // Brown
                SKColor.Parse("#607D8B")  // Blue Grey
            };

            // Take top 9 staff and group the rest as "Others" for better mobile readability
            var topStaff = _viewModel.StaffData.Take(9).ToList();
            // Staff are taken in StaffData order without sorting, so the first nine get their own
            // slices. Everyone after them is summed into Others. For example, with twelve staff
            // whose last three have shares of 4, 3 and 2, Others comes to 9.0%.
            var others = _viewModel.StaffData.Skip(9).Sum(x => x.PerformancePercentage);

            var colorIndex = 0;
            foreach (var staff in topStaff)
            {
                // There are ten colours and at most ten entries (nine staff plus Others), so every
                // slice gets a distinct colour.
                var color = colors[colorIndex % colors.Count];
                colorIndex++;

                // Slice sizes are the percentages rather than the payouts, and the value labels
                // show one decimal, such as 25.0%.
                entries.Add(new ChartEntry((float)staff.PerformancePercentage)
                {
                    Label = staff.UserName,
                    ValueLabel = $"{staff.PerformancePercentage:N1}%",
                    Color = color,
                    TextColor = SKColor.Parse("#333333")
                });
            }

            // Add "Others" category if there are more than 9 staff
            if (others > 0)
            {
                // After the loop, colorIndex equals the number of staff shown, so Others takes the
                // next unused colour.
                var color = colors[colorIndex % colors.Count];

                entries.Add(new ChartEntry((float)others)
                {
                    Label = "Others",
                    ValueLabel = $"{others:N1}%",
                    Color = color,
                    TextColor = SKColor.Parse("#333333")
                });
            }

            var chart = new DonutChart
            {
                Entries = entries,
                LabelTextSize = 30f,
                GraphPosition = GraphPosition.AutoFill,
                LabelMode = LabelMode.RightOnly,
                BackgroundColor = SKColors.White,
                Margin = 20f,
                IsAnimated = true,
                AnimationDuration = TimeSpan.FromMilliseconds(800)
            };

            // Set the chart
            PieChart.Chart = chart;
            // Invalidating the surface forces the chart view to redraw with the new chart.
            PieChart.InvalidateSurface();
        }
        catch (Exception)
        {
            // Don't override the entire chart if there's an error
        }
    }
}
