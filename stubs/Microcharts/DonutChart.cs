// Stand-in for Microcharts' DonutChart (not served).
namespace Microcharts;

public class DonutChart : Chart
{
    public GraphPosition GraphPosition { get; set; } = GraphPosition.Center;
    public LabelMode LabelMode { get; set; } = LabelMode.LeftAndRight;
}
