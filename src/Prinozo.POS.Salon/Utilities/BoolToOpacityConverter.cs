using System.Globalization;

namespace Prinozo.POS.Salon.Utilities;

/// <summary>{utilities:BoolToOpacityConverter TrueValue=1, FalseValue=0.4}: an opacity for a bool.</summary>
public class BoolToOpacityConverter : IMarkupExtension<BoolToOpacityConverter>, IValueConverter
{
    public double TrueValue { get; set; } = 1;

    public double FalseValue { get; set; } = 0.5;

    public BoolToOpacityConverter ProvideValue(IServiceProvider serviceProvider) => this;

    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => this;

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is bool b && b ? TrueValue : FalseValue;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
