/*
 * Binding converter from trend text or a signed number to a colour; ConvertBack always throws.
 */
using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>Green for a rising trend or positive number, red for a falling one, grey otherwise.</summary>
public class TrendToColorConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Cases run in order and match case-insensitive substrings, so 'Increased' and even
        // 'setup' are green, and text holding both 'up' and 'down' is green. '-5' as text, an int
        // such as 3, zero and null are all grey, since only double and decimal are tested by sign.
        return value switch
        {
            string s when s.Contains("up", StringComparison.OrdinalIgnoreCase) || s.Contains("increas", StringComparison.OrdinalIgnoreCase) => Color.FromArgb("#4CAF50"),
            string s when s.Contains("down", StringComparison.OrdinalIgnoreCase) || s.Contains("decreas", StringComparison.OrdinalIgnoreCase) => Color.FromArgb("#F44336"),
            double d => d > 0 ? Color.FromArgb("#4CAF50") : d < 0 ? Color.FromArgb("#F44336") : Colors.Gray,
            decimal m => m > 0 ? Color.FromArgb("#4CAF50") : m < 0 ? Color.FromArgb("#F44336") : Colors.Gray,
            _ => Colors.Gray
        };
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
