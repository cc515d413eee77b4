/*
 * Yields true when a numeric value equals zero.
 */
using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>True when the number is zero.</summary>
public class IsZeroConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Null gives false, not true. Comparing as decimal makes 0, 0.0 and "0" all match.
        return value != null && System.Convert.ToDecimal(value, culture) == 0;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
