/*
 * Turns a bool into the words "Ascending" or "Descending"; null or a non-bool counts as false and
 * reads "Descending".
 */
using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>The sort order as text.</summary>
public class BoolToSortTextConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is bool b && b ? "Ascending" : "Descending";
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // One-way only; any write-back throws.
        throw new NotSupportedException();
    }
}
