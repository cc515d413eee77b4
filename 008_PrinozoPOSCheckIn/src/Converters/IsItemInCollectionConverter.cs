using System.Collections;
using System.Globalization;

namespace Prinozo.POS.CheckIn.Converters;

/// <summary>
/// SelectedColor when the bound item is in the collection given as parameter, else UnselectedColor.
/// </summary>
public class IsItemInCollectionConverter : IValueConverter
{
    public Color SelectedColor { get; set; } = Colors.LightBlue;
    public Color UnselectedColor { get; set; } = Colors.LightGray;

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return parameter is IList items && value != null && items.Contains(value) ? SelectedColor : UnselectedColor;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
}
