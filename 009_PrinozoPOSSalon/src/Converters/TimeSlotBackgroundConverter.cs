using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>A background for a time slot: the value is the slot's selected flag.</summary>
public class TimeSlotBackgroundConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is bool b && b ? Color.FromArgb("#8B7765") : Colors.White;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
