namespace Prinozo.POS.Salon.Converters;

/// <summary>The second name for <see cref="DecimalFormattingConverter"/>, formatting as money (C2 when no parameter).</summary>
public class MoneyFormattingConverter : DecimalFormattingConverter
{
    protected override string DefaultFormat => "C2";
}
