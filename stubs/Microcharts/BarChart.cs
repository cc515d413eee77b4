// Stand-in for Microcharts' BarChart (not served).
namespace Microcharts;

public class BarChart : Chart
{
    public Orientation LabelOrientation { get; set; } = Orientation.Default;
    public Orientation ValueLabelOrientation { get; set; } = Orientation.Default;
}
