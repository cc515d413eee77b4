using System.Collections;
using System.Globalization;

namespace Prinozo.POS.CheckIn.Converters;

/// <summary>
/// SelectedColor when the bound item is in the collection given as parameter, else UnselectedColor.
/// As a multi-value converter the item comes first; the other values only tell the binding the collection changed.
/// </summary>
public class IsItemInCollectionConverter : IValueConverter, IMultiValueConverter
{
    public Color SelectedColor { get; set; } = Colors.LightBlue;
    public Color UnselectedColor { get; set; } = Colors.LightGray;

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return parameter is IList items && value != null && items.Contains(value) ? SelectedColor : UnselectedColor;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();

    public object? Convert(object?[] values, Type targetType, object? parameter, CultureInfo culture) => Convert(values[0], targetType, parameter, culture);

    public object?[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture) => throw new NotSupportedException();
}
