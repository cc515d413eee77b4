using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>Formats a number; the parameter is the format (N2 when none).</summary>
public class DecimalFormattingConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value == null ? string.Empty : System.Convert.ToDecimal(value, culture).ToString(parameter as string ?? "N2", culture);
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
