/*
 * Maps a priority name to a border colour matching the background scheme.
 */
using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>A border colour for a priority (High, Medium, Low).</summary>
public class PriorityToBorderConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Matching ignores case, and "critical" is treated as high. Null or an unknown name falls
        // back to light gray rather than transparent, so the border stays visible.
        return (value?.ToString() ?? string.Empty).ToLowerInvariant() switch
        {
            "high" or "critical" => Color.FromArgb("#F44336"),
            "medium" => Color.FromArgb("#FF9800"),
            "low" => Color.FromArgb("#4CAF50"),
            _ => Colors.LightGray
        };
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
