/*
 * Displays phone numbers in a US-style grouping and strips them back to digits when writing back.
 */
using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>Shows a ten-digit phone number as (555) 123-4567; other numbers are left as they are.</summary>
public class PhoneNumberConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return Format(value?.ToString() ?? string.Empty);
    }

    public static string Format(string text)
    {
        var digits = new string(text.Where(char.IsDigit).ToArray());
        return digits.Length == 10 ? $"({digits[..3]}) {digits[3..6]}-{digits[6..]}" : text;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Keeps only digits, so an edited "(555) 123-4567" is stored as "5551234567", and null
        // becomes an empty string.
        return new string((value?.ToString() ?? string.Empty).Where(char.IsDigit).ToArray());
    }
}
