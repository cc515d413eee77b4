using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>A highlight background when the staff member is the selected one (the value is the selected flag).</summary>
public class SelectedStaffBackgroundConverter : IValueConverter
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
