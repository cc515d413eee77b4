// Stand-in for Microcharts' Chart (not served): the entries and look of a chart; nothing is drawn.
using SkiaSharp;

namespace Microcharts;

public abstract class Chart
{
    public IEnumerable<ChartEntry> Entries { get; set; } = Enumerable.Empty<ChartEntry>();
    public float LabelTextSize { get; set; } = 16;
    public SKColor BackgroundColor { get; set; } = SKColors.White;
    public float Margin { get; set; } = 20;
    public bool IsAnimated { get; set; } = true;
    public TimeSpan AnimationDuration { get; set; } = TimeSpan.FromSeconds(1);
}
