/*
 * Formats a numeric value with a format string taken from the parameter or from a default.
 */
using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>Formats a number; the parameter is the format (N2 when none).</summary>
public class DecimalFormattingConverter : IValueConverter
{
    /// <summary>
    /// Subclasses can override this to change the fallback format without passing a parameter.
    /// </summary>
    protected virtual string DefaultFormat => "N2";

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Null gives an empty string. For example, 1234.5 with the default N2 under en-US gives
        // "1,234.50", and parameter "N0" gives "1,235".
        return value == null ? string.Empty : System.Convert.ToDecimal(value, culture).ToString(parameter as string ?? DefaultFormat, culture);
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
