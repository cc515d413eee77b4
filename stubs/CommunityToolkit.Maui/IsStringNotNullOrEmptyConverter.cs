// Stand-in for CommunityToolkit.Maui's IsStringNotNullOrEmptyConverter (not served). True when the value is a string that is not null or empty.
using System.Globalization;

namespace CommunityToolkit.Maui.Converters;

public class IsStringNotNullOrEmptyConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value is string text && !string.IsNullOrEmpty(text);

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
}
