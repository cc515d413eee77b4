/*
 * Maps an impact level name to three, two or one marks, and anything else to nothing.
 */
using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>Shows arrows for an impact level (High, Medium, Low).</summary>
public class ImpactToIndicatorConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // ToString plus ToLowerInvariant lets enums and any casing match, so "HIGH" and an enum
        // value High both give three marks. Null or unknown levels give an empty string.
        return (value?.ToString() ?? string.Empty).ToLowerInvariant() switch
        {
            "high" => "\u25B2\u25B2\u25B2",
            "medium" => "\u25B2\u25B2",
            "low" => "\u25B2",
            _ => string.Empty
        };
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
