/*
 * Maps a bool to a sort image file name: true gives the ascending image, and false, null or any
 * non-bool gives the descending one.
 */
using System.Globalization;

namespace Prinozo.POS.Salon.Converters;

/// <summary>The sort order's icon: ascending or descending arrow image.</summary>
public class BoolToSortIconConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is bool b && b ? "sort_ascending.png" : "sort_descending.png";
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // One-way only; any write-back from a two-way binding throws here.
        throw new NotSupportedException();
    }
}
