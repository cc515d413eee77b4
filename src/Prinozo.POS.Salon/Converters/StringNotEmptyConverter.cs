/*
 * Binding converter that yields true for a non-empty string and false for null, empty or any
 * non-string value; converting back always throws.
 */
using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>True when the text is not null or empty.</summary>
public class StringNotEmptyConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return !string.IsNullOrEmpty(value as string);
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
