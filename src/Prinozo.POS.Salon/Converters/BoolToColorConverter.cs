using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>
/// Picks a colour from the parameter "trueColour;falseColour"; with a single colour that is the
/// colour for true and false gives transparent.
/// </summary>
public class BoolToColorConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var parts = (parameter as string ?? "#4CAF50;Transparent").Split(';');
        var text = value is bool b && b ? parts[0] : parts.Length > 1 ? parts[1] : "Transparent";
        return Color.TryParse(text.Trim(), out var color) ? color : Colors.Transparent;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
