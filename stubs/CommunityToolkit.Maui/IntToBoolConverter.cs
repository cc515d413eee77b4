// Stand-in for CommunityToolkit.Maui's IntToBoolConverter (not served). True when the number is not zero.
using System.Globalization;

namespace CommunityToolkit.Maui.Converters;

public class IntToBoolConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value is int number && number != 0;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
}
