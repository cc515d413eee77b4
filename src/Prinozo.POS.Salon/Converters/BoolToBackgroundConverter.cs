using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>
/// A background for a selected item. The parameter "trueColour,falseColour" overrides the
/// default colours; a Brush target (Border.Stroke) gets a brush.
/// </summary>
public class BoolToBackgroundConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var parts = (parameter as string ?? "#F3E5F5,White").Split(',');
        var text = value is bool b && b ? parts[0] : parts.Length > 1 ? parts[1] : "White";
        var color = Color.TryParse(text.Trim(), out var c) ? c : Colors.Transparent;
        return typeof(Brush).IsAssignableFrom(targetType) ? new SolidColorBrush(color) : color;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
