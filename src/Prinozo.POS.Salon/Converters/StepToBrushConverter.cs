using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>
/// The wizard's step markers: the parameter is the marker's step number; steps up to the
/// current one take the primary colour, later ones grey.
/// </summary>
public class StepToBrushConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var current = value == null ? 0 : System.Convert.ToInt32(value, culture);
        var step = int.TryParse(parameter?.ToString(), out var s) ? s : 0;
        var color = step <= current ? Color.FromArgb("#8B7765") : Colors.LightGray;
        return typeof(Brush).IsAssignableFrom(targetType) ? new SolidColorBrush(color) : color;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
