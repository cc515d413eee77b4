using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>
/// Compares the text with the parameter "text;colourIfEqual;colourElse" and gives the matching colour,
/// e.g. the selected language's flag gets a white background.
/// </summary>
public class StringEqualityToColorConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var parts = (parameter as string ?? string.Empty).Split(';');
        if (parts.Length < 3)
            return Colors.Transparent;
        var text = string.Equals(value?.ToString(), parts[0], StringComparison.OrdinalIgnoreCase) ? parts[1] : parts[2];
        return Color.TryParse(text, out var color) ? color : Colors.Transparent;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
