using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>A text colour for a time slot: the value is the slot's selected flag.</summary>
public class TimeSlotTextColorConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is bool b && b ? Colors.White : Colors.Black;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
