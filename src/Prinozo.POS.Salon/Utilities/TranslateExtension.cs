using System.Resources;

namespace Prinozo.POS.Salon.Utilities;

/// <summary>
/// {utilities:Translate Key}: the text for a key from the app's strings (Resources/Strings/AppStrings.resx);
/// an unknown key shows as itself.
/// </summary>
[ContentProperty(nameof(Key))]
public class TranslateExtension : IMarkupExtension<string>
{
    private static readonly ResourceManager Strings = new("Prinozo.POS.Salon.Resources.Strings.AppStrings", typeof(TranslateExtension).Assembly);

    public string Key { get; set; } = string.Empty;

    public string ProvideValue(IServiceProvider serviceProvider) =>
        Strings.GetString(Key, System.Globalization.CultureInfo.CurrentUICulture) ?? Key;

    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
}
