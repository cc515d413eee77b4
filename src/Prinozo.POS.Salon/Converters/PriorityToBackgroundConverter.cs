/*
 * Maps a priority name to a light background colour for list rows or cards.
 */
using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>A light background for a priority (High, Medium, Low).</summary>
public class PriorityToBackgroundConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Matching ignores case, and "critical" shares high's colour. Null or any other text, such
        // as "urgent", gives a transparent background.
        return (value?.ToString() ?? string.Empty).ToLowerInvariant() switch
        {
            "high" or "critical" => Color.FromArgb("#FDECEA"),
            "medium" => Color.FromArgb("#FFF4E5"),
            "low" => Color.FromArgb("#EDF7ED"),
            _ => Colors.Transparent
        };
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
