using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>Shows an up arrow for an expanded group and a down arrow for a closed one.</summary>
public class BoolToExpandIconConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is bool b && b ? "\u25B2" : "\u25BC";
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
