using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>A colour for a team (staff member) by its place in the team list; grey when it has none.</summary>
public class TeamColorConverter : IValueConverter
{
    private static readonly Color[] Palette =
    {
        Color.FromArgb("#8B7765"), Color.FromArgb("#596B56"), Color.FromArgb("#7A9B9B"), Color.FromArgb("#3F51B5"),
        Color.FromArgb("#FF9F43"), Color.FromArgb("#FF4757"), Color.FromArgb("#9370DB"), Color.FromArgb("#2196F3")
    };

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is int index && index >= 0 ? Palette[index % Palette.Length] : Colors.Gray;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
