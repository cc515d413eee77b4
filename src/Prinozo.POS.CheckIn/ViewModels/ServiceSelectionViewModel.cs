/*
 * Lets a known customer pick services under category tabs, or whole categories when the
 * "CheckInSelectionMode" preference is "category". Initialize must run before the page is shown
 * and LoadAsync after it. LoadAsync fills the categories and selects the first one, which fills
 * FilteredServices through the change hook. Toggle commands add or remove items from the two
 * selection lists, and their change events refresh the summary texts. Finish joins the chosen
 * names into the sign-in request and checks the customer in.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Storage;
using Prinozo.DataModels.Dto;
using Prinozo.POS.CheckIn.Models;
using Prinozo.POS.CheckIn.Services;
using Prinozo.POS.CheckIn.ViewModels.Base;

namespace Prinozo.POS.CheckIn.ViewModels;

/// <summary>
/// Service selection for a known customer. Service mode picks services under category tabs;
/// category-only mode (preference "CheckInSelectionMode" = "category") picks whole categories.
/// Finish checks the customer in with the choice as the sign-in's request.
/// </summary>
public partial class ServiceSelectionViewModel : BaseLoadingViewModel
{
    private readonly ICheckInService _checkInService;
    private readonly SignInFlow _signInFlow;
    private readonly ILogger<ServiceSelectionViewModel> _logger;
    /// <summary>
    /// Set by Initialize; before that it is null, so FinishAsync reads it through
    /// null-conditionals.
    /// </summary>
    private CustomerDto? _customer;
    private string _phone = string.Empty;

    [ObservableProperty]
    private string _customerName = string.Empty;

    [ObservableProperty]
    private bool _isCategoryOnlyMode;

    [ObservableProperty]
    private ObservableCollection<ServiceCategoryModel> _categories = new();

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanGoBack))]
    private ServiceCategoryModel? _selectedCategory;

    [ObservableProperty]
    private ObservableCollection<ServiceItemModel> _filteredServices = new();

    /// <summary>
    /// An alias of Categories; because LoadAsync replaces that collection, it raises this name's
    /// change itself.
    /// </summary>
    public ObservableCollection<ServiceCategoryModel> SelectableCategories => Categories;

    /// <summary>
    /// Both selection lists stay the same instances for the life of the view model, so the
    /// CollectionChanged handlers wired in the constructor keep working.
    /// </summary>
    public ObservableCollection<ServiceItemModel> SelectedServices { get; } = new();

    public ObservableCollection<ServiceCategoryModel> SelectedCategories { get; } = new();

    public bool HasSelectedServices => SelectedServices.Count > 0;

    public bool HasSelectedCategories => SelectedCategories.Count > 0;

    public string SelectedServicesText => HasSelectedServices
        ? $"Selected: {string.Join(", ", SelectedServices.Select(s => s.Name))}"
        : "No services selected";

    public string SelectedCategoriesText => HasSelectedCategories
        ? $"Selected: {string.Join(", ", SelectedCategories.Select(c => c.Name))}"
        : "No categories selected";

    /// <summary>
    /// False for the first category, with nothing selected, or when the selected one is not in the
    /// list, where IndexOf gives -1.
    /// </summary>
    public bool CanGoBack => SelectedCategory != null && Categories.IndexOf(SelectedCategory) > 0;

    public ServiceSelectionViewModel(ICheckInService checkInService, SignInFlow signInFlow, IPreferences preferences,
        ILogger<ServiceSelectionViewModel> logger)
    {
        _checkInService = checkInService;
        _signInFlow = signInFlow;
        _logger = logger;
        // Read once at construction; any value other than "category", including the "service"
        // default, means service mode.
        IsCategoryOnlyMode = preferences.Get("CheckInSelectionMode", "service") == "category";
        // Raises the derived flag and text whenever a selection list changes, since computed
        // properties do not notify on their own.
        SelectedServices.CollectionChanged += (_, _) => OnSelectionChanged(nameof(HasSelectedServices), nameof(SelectedServicesText));
        SelectedCategories.CollectionChanged += (_, _) => OnSelectionChanged(nameof(HasSelectedCategories), nameof(SelectedCategoriesText));
    }

    public void Initialize(CustomerDto customer, string phone)
    {
        _customer = customer;
        _phone = phone;
        // TrimEnd drops the trailing space that an empty last name would leave.
        CustomerName = $"Welcome, {customer.FirstName} {customer.LastName}".TrimEnd();
    }

    public async Task LoadAsync()
    {
        try
        {
            ShowLoading("Loading services...");
            // No catch here: a load failure propagates to the caller, and the finally block still
            // hides the overlay.
            Categories = new ObservableCollection<ServiceCategoryModel>(await _checkInService.GetServiceCategoriesAsync());
            OnPropertyChanged(nameof(SelectableCategories));
            // Null when the list is empty; either way the change hook below rebuilds
            // FilteredServices.
            SelectedCategory = Categories.FirstOrDefault();
        }
        finally
        {
            HideLoading();
        }
    }

    partial void OnSelectedCategoryChanged(ServiceCategoryModel? value)
    {
        // Copies the category's services into a new collection; a null category or a null list
        // gives an empty one.
        FilteredServices = new ObservableCollection<ServiceItemModel>(value?.Services ?? new());
    }

    /// <summary>
    /// Steps back to the category before the selected one and returns it (null at the first).
    /// </summary>
    public ServiceCategoryModel? NavigateToPreviousCategory()
    {
        if (!CanGoBack) return null;
        // With the selection at index 2 this moves to index 1; the change also re-filters services
        // and updates CanGoBack.
        SelectedCategory = Categories[Categories.IndexOf(SelectedCategory!) - 1];
        return SelectedCategory;
    }

    [RelayCommand]
    private void ToggleService(ServiceItemModel service)
    {
        // Remove returns false when the service is absent, so one tap adds and the next removes.
        if (!SelectedServices.Remove(service)) SelectedServices.Add(service);
    }

    [RelayCommand]
    private void ToggleCategory(ServiceCategoryModel category)
    {
        if (!SelectedCategories.Remove(category)) SelectedCategories.Add(category);
    }

    [RelayCommand]
    private void ClearAll()
    {
        // Clears both lists whatever the current mode.
        SelectedServices.Clear();
        SelectedCategories.Clear();
    }

    [RelayCommand]
    private async Task FinishAsync()
    {
        // Names come only from the list for the current mode; with nothing selected the request is
        // an empty string.
        var names = IsCategoryOnlyMode ? SelectedCategories.Select(c => c.Name) : SelectedServices.Select(s => s.Name);
        try
        {
            ShowLoading("Checking you in...");
            // The customer fields come from Initialize and the phone from the sign-in screen.
            var error = await _signInFlow.CheckInAsync(new CustomerSignInDto
            {
                Phone = _phone,
                CustomerId = _customer?.Id,
                FirstName = _customer?.FirstName,
                LastName = _customer?.LastName,
                EmailAddress = _customer?.EmailAddress,
                Request = string.Join(", ", names)
            });
            // CheckInAsync returns an error message or null; only a message is shown.
            if (error != null) await Shell.Current.DisplayAlert("Check-In", error, "OK");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error finishing check-in");
            await Shell.Current.DisplayAlert("Error", "Check-in failed. Please try again.", "OK");
        }
        finally
        {
            HideLoading();
        }
    }

    /// <summary>
    /// Raises the flag and text properties for one selection list together.
    /// </summary>
    private void OnSelectionChanged(string hasName, string textName)
    {
        OnPropertyChanged(hasName);
        OnPropertyChanged(textName);
    }
}
