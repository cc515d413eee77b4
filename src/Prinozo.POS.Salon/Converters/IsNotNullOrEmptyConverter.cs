using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>True when the value is not null and, for text, not empty.</summary>
public class IsNotNullOrEmptyConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is string s ? !string.IsNullOrEmpty(s) : value != null;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
