/*
 * Yields true when a numeric value equals the integer given as the parameter.
 */
using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>True when the number equals the number in the parameter.</summary>
public class IntEqualsConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // An unparsable parameter or a null value gives false. The value goes through
        // Convert.ToInt32, which rounds, so 3.0 matches "3" and 2.5 rounds to 2.
        return int.TryParse(parameter?.ToString(), out var p) && value != null && System.Convert.ToInt32(value, culture) == p;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
