/*
 * Yields true when a numeric value is strictly greater than the limit given as the parameter.
 */
using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>True when the number is above the parameter (zero when none).</summary>
public class DecimalComparisonConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // If parsing fails, limit keeps its default 0, so a missing or bad parameter compares
        // against zero. For example, with parameter "100", a value of 100 gives false and 100.01
        // gives true.
        decimal.TryParse(parameter?.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out var limit);
        return value != null && System.Convert.ToDecimal(value, culture) > limit;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
