using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>Shows an hour of the day (0-23) as a clock time, e.g. 9 as "9 AM" and 15 as "3 PM".</summary>
public class HourToTimeConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is int hour ? DateTime.Today.AddHours(hour).ToString("h tt", CultureInfo.InvariantCulture) : value;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
