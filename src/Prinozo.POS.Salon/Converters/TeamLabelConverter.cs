using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>A short label for a team by its place in the team list, e.g. 0 as "T1".</summary>
public class TeamLabelConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is int index && index >= 0 ? $"T{index + 1}" : "-";
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
