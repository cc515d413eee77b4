/*
 * Maps a priority name to a coloured indicator character.
 */
using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>Shows a coloured dot for a priority (High, Medium, Low).</summary>
public class PriorityToEmojiConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Matching ignores case, and "critical" shows the same mark as high. Null or any unlisted
        // priority gets the neutral fallback mark.
        return (value?.ToString() ?? string.Empty).ToLowerInvariant() switch
        {
            "high" or "critical" => "\U0001F534",
            "medium" => "\U0001F7E0",
            "low" => "\U0001F7E2",
            _ => "\u26AA"
        };
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
