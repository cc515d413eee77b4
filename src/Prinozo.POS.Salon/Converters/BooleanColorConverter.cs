/*
 * Maps a bool to a fixed green for true and red otherwise.
 */
using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>Green when true, red when false.</summary>
public class BooleanColorConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Null and non-bool values are not true, so they get the red colour.
        return value is bool b && b ? Color.FromArgb("#4CAF50") : Color.FromArgb("#F44336");
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
