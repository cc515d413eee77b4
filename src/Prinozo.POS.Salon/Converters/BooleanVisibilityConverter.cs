/*
 * Passes a bool through for IsVisible bindings, optionally inverted.
 */
using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>Visible when true; the parameter "invert" turns it round.</summary>
public class BooleanVisibilityConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var b = value is bool v && v;
        // "invert" is matched case-insensitively. A null or non-bool value counts as false, so
        // with "invert" it yields true and the element shows.
        return string.Equals(parameter as string, "invert", StringComparison.OrdinalIgnoreCase) ? !b : b;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
