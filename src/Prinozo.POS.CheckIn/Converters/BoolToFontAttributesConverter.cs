/*
 * Maps a bound boolean to bold text for true and normal text otherwise.
 */
using System.Globalization;

namespace Prinozo.POS.CheckIn.Converters;

public class BoolToFontAttributesConverter : IValueConverter
{
    /// <summary>
    /// Null and non-bool values count as not true and give FontAttributes.None.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value is true ? FontAttributes.Bold : FontAttributes.None;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
}
