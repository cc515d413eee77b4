/*
 * Yields true when the value is a null or empty string.
 */
using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>True when the text is null or empty.</summary>
public class IsStringEmptyConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // The as-cast makes every non-string value null, so an int such as 5 also counts as empty.
        // Whitespace-only text does not.
        return string.IsNullOrEmpty(value as string);
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
