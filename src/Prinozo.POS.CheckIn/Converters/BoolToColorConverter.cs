/*
 * Maps a bound boolean to one of two settable colors, green for true and light gray for false by
 * default.
 */
using System.Globalization;

namespace Prinozo.POS.CheckIn.Converters;

public class BoolToColorConverter : IValueConverter
{
    public Color TrueColor { get; set; } = Color.FromArgb("#28A745");
    public Color FalseColor { get; set; } = Color.FromArgb("#E0E0E0");

    /// <summary>
    /// Only a boxed true gives TrueColor; false, null or any non-bool value gives FalseColor.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value is true ? TrueColor : FalseColor;

    /// <summary>
    /// One-way only: binding back from a color throws.
    /// </summary>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
}
