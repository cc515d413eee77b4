using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>Formats a number as money; the parameter is the format (C2 when none).</summary>
public class MoneyFormattingConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value == null ? string.Empty : System.Convert.ToDecimal(value, culture).ToString(parameter as string ?? "C2", culture);
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
