/*
 * Flips a bool in both directions, so it also works in two-way bindings.
 */
using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>Turns a bool into its opposite.</summary>
public class InverseBoolConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Non-bool values, including null, pass through unchanged instead of being coerced.
        return value is bool b ? !b : value;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is bool b ? !b : value;
    }
}
