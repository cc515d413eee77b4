/*
 * Formats a numeric value as money using the binding's culture.
 */
using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>Formats a number as money in the current culture.</summary>
public class CurrencyConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Null becomes an empty string. Other values go through Convert.ToDecimal, so numeric
        // strings work, but text that is not a number throws. For example, 12.5 under en-US gives
        // "$12.50".
        return value == null ? string.Empty : System.Convert.ToDecimal(value, culture).ToString("C", culture);
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
