// Stand-in for Microcharts' ChartEntry (not served): one value of a chart with its labels and colours.
using SkiaSharp;

namespace Microcharts;

public class ChartEntry(float? value)
{
    public float? Value { get; } = value;
    public string? Label { get; set; }
    public string? ValueLabel { get; set; }
    public SKColor Color { get; set; } = SKColors.Black;
    public SKColor TextColor { get; set; } = SKColors.Gray;
}
