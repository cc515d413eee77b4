namespace Prinozo.POS.Salon.Converters;

/// <summary>The second name the pages use for <see cref="InverseBoolConverter"/>.</summary>
public class InvertedBoolConverter : InverseBoolConverter
{
}
