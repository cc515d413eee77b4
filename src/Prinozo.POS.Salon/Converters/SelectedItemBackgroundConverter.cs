/*
 * Gives a light highlight background when the bound flag is true.
 */
using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>A highlight background for a selected item.</summary>
public class SelectedItemBackgroundConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // False, null and non-bool values all give a transparent background.
        return value is bool b && b ? Color.FromArgb("#E3F2FD") : Colors.Transparent;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
