/*
 * Chooses between two texts taken from a semicolon-separated parameter, according to a bool value.
 */
using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>Picks text from the parameter "true text;false text" (Yes/No when none).</summary>
public class BoolToTextConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var parts = (parameter as string ?? "Yes;No").Split(';');
        // For example, "Open;Closed" gives "Open" for true and "Closed" for false or null. A
        // one-part parameter such as "On" gives an empty string when false.
        return value is bool b && b ? parts[0] : parts.Length > 1 ? parts[1] : string.Empty;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
