/*
 * Turns a bool into a uniform border Thickness, with the width taken from the parameter.
 */
using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>A thicker border (the parameter, 2 when none) when true, none when false.</summary>
public class BoolToThicknessConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // The parameter is parsed with the invariant culture, so "1.5" works in every locale. A
        // missing or unparsable parameter falls back to 2; for example, "3" with true gives
        // Thickness(3), and false always gives 0.
        var width = double.TryParse(parameter?.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out var w) ? w : 2;
        return value is bool b && b ? new Thickness(width) : new Thickness(0);
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
