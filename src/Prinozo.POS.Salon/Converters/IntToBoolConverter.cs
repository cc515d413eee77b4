/*
 * Yields true for any numeric value above zero.
 */
using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>True when the number is above zero.</summary>
public class IntToBoolConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Converting through double accepts ints, decimals and numeric strings. Zero, negatives
        // and null all give false.
        return value != null && System.Convert.ToDouble(value, culture) > 0;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
