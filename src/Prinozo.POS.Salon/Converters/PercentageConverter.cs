/*
 * Appends a percent sign to a number that is already in percent units.
 */
using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>Formats a number that is already a percentage, e.g. 12.5 as 12.5%.</summary>
public class PercentageConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // There is no multiplication by 100 as the "P" format would do, so 12 gives "12%" and 0.5
        // gives "0.5%". The parameter can override the default "0.#" format.
        return value == null ? string.Empty : $"{System.Convert.ToDecimal(value, culture).ToString(parameter as string ?? "0.#", culture)}%";
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
