/*
 * Holds step 1 of the appointment wizard: the menu's categories with their active, not deleted
 * services, each wrapped so it can be ticked. Every tick goes through one PropertyChanged handler.
 * That handler keeps the shared AppointmentWizardData's SelectedServices and each category's
 * SelectedCount in step. ApplyExistingSelections must run after InitializeAsync, because it ticks
 * only services that are already loaded.
 */
using System.ComponentModel;

namespace Prinozo.POS.Salon.ViewModels;

/// <summary>Wizard step 1: the services to book, picked from the menu's categories.</summary>
public partial class ServiceSelectionStepViewModel : ObservableObject
{
    private readonly IMenuService _menuService;
    private readonly IDialogService _dialogService;
    private readonly AppointmentWizardData _wizardData;

    [ObservableProperty] private ObservableCollection<CategoryWithProducts> categories = new();
    [ObservableProperty] private bool isLoading;

    public ServiceSelectionStepViewModel(IMenuService menuService, IDialogService dialogService, AppointmentWizardData wizardData)
    {
        _menuService = menuService;
        _dialogService = dialogService;
        _wizardData = wizardData;
    }

    /// <summary>Loads the active services by category, once.</summary>
    public async Task InitializeAsync()
    {
        if (Categories.Count > 0 || IsLoading)
            return;
        IsLoading = true;
        try
        {
            // Built separately and assigned once, so the page sees a single change and a failed
            // load leaves Categories empty.
            var loaded = new ObservableCollection<CategoryWithProducts>();
            foreach (var category in await _menuService.GetCategoriesIncludeProductsAsync())
            {
                var item = new CategoryWithProducts { Category = category };
                foreach (var product in (category.Products ?? new List<ProductDto>()).Where(p => p.Active && !p.Deleted))
                {
                    var selectable = new SelectableProduct { Product = product };
                    // The handler keeps the category this product belongs to, so that category's
                    // count can be updated.
                    selectable.PropertyChanged += (s, e) => OnProductSelectionChanged(item, (SelectableProduct)s!, e);
                    item.Products.Add(selectable);
                }
                loaded.Add(item);
            }
            Categories = loaded;
        }
        catch (Exception ex)
        {
            await _dialogService.ShowAlertAsync($"The services could not be loaded: {ex.Message}", "Services");
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>Ticks the services chosen earlier (coming back to this step).</summary>
    public void ApplyExistingSelections()
    {
        var chosen = _wizardData.SelectedServices.Select(s => s.Id).ToHashSet();
        // Setting IsSelected runs the selection handler, which also rewrites the wizard's list.
        foreach (var product in Categories.SelectMany(c => c.Products))
            product.IsSelected = chosen.Contains(product.Product.Id);
    }

    private void OnProductSelectionChanged(CategoryWithProducts category, SelectableProduct product, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(SelectableProduct.IsSelected))
            return;
        // Removed first so a service is never listed twice; it is added back only when ticked.
        _wizardData.SelectedServices.RemoveAll(s => s.Id == product.Product.Id);
        if (product.IsSelected)
            _wizardData.SelectedServices.Add(product.Product);
        // Counted again over all products of the category, so 2 of 5 ticked gives 2.
        category.SelectedCount = category.Products.Count(p => p.IsSelected);
    }

    [RelayCommand]
    private void ToggleCategoryExpansion(CategoryWithProducts? category)
    {
        if (category != null)
            category.IsExpanded = !category.IsExpanded;
    }
}
