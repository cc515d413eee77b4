namespace Prinozo.POS.Salon.Models;

/// <summary>A service on the wizard's service step, with whether it is chosen.</summary>
public partial class SelectableProduct : ObservableObject
{
    [ObservableProperty] private bool isSelected;

    public ProductDto Product { get; init; } = new();
    public string DisplayDuration => $"{(int)Product.Duration.TotalMinutes} min";
    public string DisplayPrice => Product.Price.ToString("C");
}
