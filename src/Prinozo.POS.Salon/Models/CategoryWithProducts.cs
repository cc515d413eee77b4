namespace Prinozo.POS.Salon.Models;

/// <summary>A service category on the wizard's service step: its services and how many are chosen.</summary>
public partial class CategoryWithProducts : ObservableObject
{
    [ObservableProperty] private bool isExpanded;
    [ObservableProperty] private bool isLoadingProducts;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasSelection))]
    private int selectedCount;

    public CategoryDto Category { get; init; } = new();
    public string Name => Category.Name;
    public ObservableCollection<SelectableProduct> Products { get; } = new();
    public bool HasSelection => SelectedCount > 0;
}
