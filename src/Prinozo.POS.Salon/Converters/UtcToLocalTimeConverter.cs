using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>Turns a UTC time from the backend into the device's local time.</summary>
public class UtcToLocalTimeConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is DateTime time ? DateTime.SpecifyKind(time, DateTimeKind.Utc).ToLocalTime() : value;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is DateTime time ? time.ToUniversalTime() : value;
    }
}
