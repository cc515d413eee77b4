using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>Turns a colour text such as "#4CAF50" into a Color (transparent when unreadable).</summary>
public class StringToColorConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is string s && Color.TryParse(s, out var c) ? c : Colors.Transparent;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
