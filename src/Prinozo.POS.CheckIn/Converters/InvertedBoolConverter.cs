/*
 * Negates a bound boolean in both binding directions.
 */
using System.Globalization;

namespace Prinozo.POS.CheckIn.Converters;

public class InvertedBoolConverter : IValueConverter
{
    /// <summary>
    /// Anything that is not a boxed true, including null, converts to true.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value is not true;

    /// <summary>
    /// Same rule as Convert, so a two-way binding round-trips a boolean unchanged.
    /// </summary>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => value is not true;
}
