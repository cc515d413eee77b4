/*
 * Maps a status name to green, orange, red or gray.
 */
using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>A colour for a status text (confirmed/completed green, pending orange, cancelled red).</summary>
public class StatusToColorConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Matching uses the lowercased text, and both spellings "cancelled" and "canceled" are
        // accepted. Spaces are not removed, so "NoShow" matches but "No Show" becomes "no show"
        // and falls through to gray, as does null.
        return (value?.ToString() ?? string.Empty).ToLowerInvariant() switch
        {
            "confirmed" or "completed" or "done" or "active" => Color.FromArgb("#4CAF50"),
            "pending" or "reminded" or "waiting" => Color.FromArgb("#FF9800"),
            "cancelled" or "canceled" or "noshow" or "failed" => Color.FromArgb("#F44336"),
            _ => Colors.Gray
        };
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
