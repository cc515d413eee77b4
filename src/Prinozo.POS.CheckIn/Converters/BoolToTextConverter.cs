/*
 * Chooses display text from a converter parameter split on '|', first part for true, second for
 * anything else.
 */
using System.Globalization;

namespace Prinozo.POS.CheckIn.Converters;

/// <summary>
/// Picks from a "TrueText|FalseText" parameter.
/// </summary>
public class BoolToTextConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var texts = (parameter as string ?? string.Empty).Split('|');
        // With "Open|Closed", true gives "Open" and false gives "Closed"; with "Open" alone, false
        // gives an empty string; a null parameter gives an empty string either way.
        return value is true ? texts[0] : texts.Length > 1 ? texts[1] : string.Empty;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
}
