/*
 * Formats a DateTime or DateTimeOffset with the format string given as the parameter.
 */
using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>Formats a date; the parameter is the format (g when none).</summary>
public class DateTimeFormattingConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // A non-string parameter is ignored in favour of "g", the general short date and time. Any
        // value that is neither date type, including null, gives an empty string.
        return value is DateTime d ? d.ToString(parameter as string ?? "g", culture) : value is DateTimeOffset o ? o.ToString(parameter as string ?? "g", culture) : string.Empty;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
