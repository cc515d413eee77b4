// Stand-in for Microcharts.Maui's ChartView (not served): a view that holds a chart; no surface is drawn.
namespace Microcharts.Maui;

public class ChartView : ContentView
{
    public static readonly BindableProperty ChartProperty =
        BindableProperty.Create(nameof(Chart), typeof(Chart), typeof(ChartView));

    public Chart? Chart
    {
        get => (Chart?)GetValue(ChartProperty);
        set => SetValue(ChartProperty, value);
    }

    /// <summary>A real view redraws here; nothing is drawn.</summary>
    public void InvalidateSurface()
    {
    }
}
