/*
 * Compares a value's text with the parameter's text.
 */
using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>True when the value's text equals the parameter.</summary>
public class IsEqualConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // The match ignores case, so an enum value Pending equals "pending". Two nulls compare
        // equal and give true.
        return string.Equals(value?.ToString(), parameter?.ToString(), StringComparison.OrdinalIgnoreCase);
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
