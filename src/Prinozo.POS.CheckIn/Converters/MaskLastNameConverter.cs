using System.Globalization;

namespace Prinozo.POS.CheckIn.Converters;

/// <summary>
/// Shows only the initial of a last name on the public waitlist ("Carter" gives "C.").
/// </summary>
public class MaskLastNameConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var lastName = (value as string)?.Trim();
        return string.IsNullOrEmpty(lastName) ? string.Empty : $"{char.ToUpper(lastName[0], culture)}.";
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
}
