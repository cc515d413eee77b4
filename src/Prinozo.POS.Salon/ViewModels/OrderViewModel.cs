/*
 * Builds a new service order. The phone box looks customers up as digits are typed, AddService
 * adds a menu service with its staff member, and SaveOrder sends everything to the order service
 * and opens the payment page with the saved order. LoadData must run first, because the service
 * and staff pickers read the lists it fills. Only the matched customer's Id reaches the order; the
 * name is sent as shown. Total is raised by hand after item changes, because the generated notice
 * fires only when the whole collection is replaced.
 */
namespace Prinozo.POS.Salon.ViewModels;

/// <summary>
/// A new service order: the customer found by phone (10 digits, or a suggested number), the
/// services with their staff and price, saved as a sale order.
/// </summary>
public partial class OrderViewModel : ObservableObject
{
    private readonly ICustomerService _customerService;
    private readonly IMenuService _menuService;
    private readonly IUserService _userService;
    private readonly IOrderService _orderService;
    private readonly IDialogService _dialogService;
    private List<ProductDto> _products = new();
    private List<UserDto> _staff = new();
    /// <summary>
    /// Null when no customer was matched; the order is then saved with CustomerId 0.
    /// </summary>
    private CustomerDto? _customer;

    [ObservableProperty] private string customerPhone = string.Empty;
    [ObservableProperty] private string customerName = string.Empty;
    [ObservableProperty] private bool isBusy;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Total))]
    private ObservableCollection<SaleOrderItemDto> orderItems = new();

    public ObservableCollection<string> PhoneSuggestions { get; } = new();
    /// <summary>
    /// The sum of price times quantity: items at 30 and 45, one of each, total 75.
    /// </summary>
    public decimal Total => OrderItems.Sum(i => i.Price * i.Quantity);

    public OrderViewModel(ICustomerService customerService, IMenuService menuService, IUserService userService, IOrderService orderService, IDialogService dialogService)
    {
        _customerService = customerService;
        _menuService = menuService;
        _userService = userService;
        _orderService = orderService;
        _dialogService = dialogService;
    }

    /// <summary>Loads the active services and staff the order can use.</summary>
    [RelayCommand]
    private async Task LoadDataAsync(object? page)
    {
        try
        {
            _products = await _menuService.GetActiveProductsAsync();
            // A failed load leaves any list that was not yet replaced as it was.
            _staff = (await _userService.GetAllActiveStaffAsync()).ToList();
        }
        catch (Exception ex)
        {
            await _dialogService.ShowAlertAsync($"The menu could not be loaded: {ex.Message}", "Order");
        }
    }

    /// <summary>Takes the customer whose number the typed digits are, else suggests the numbers that contain them.</summary>
    [RelayCommand]
    private async Task CustomerPhoneTextChangedAsync(string phone)
    {
        // Punctuation is stripped, and fewer than three digits only clears the suggestions.
        var digits = new string((phone ?? string.Empty).Where(char.IsDigit).ToArray());
        PhoneSuggestions.Clear();
        if (digits.Length < 3)
            return;
        try
        {
            // At most five matches are used. When one has exactly the typed digits it is taken at
            // once; otherwise their numbers are offered as suggestions.
            var matches = (await _customerService.SearchCustomersByPhoneAsync(digits)).Take(5).ToList();
            if (matches.Any(c => c.Phone == digits))
                await SelectPhoneNumberSuggestionAsync(digits);
            else
                matches.ForEach(c => PhoneSuggestions.Add(c.Phone));
        }
        catch (Exception ex)
        {
            await _dialogService.ShowAlertAsync(ex.Message, "Customer");
        }
    }

    [RelayCommand]
    private async Task SelectPhoneNumberSuggestionAsync(string phone)
    {
        var (exists, customer) = await _customerService.CheckCustomerExistsByPhoneAsync(phone);
        // A number with no customer clears any earlier match, so the order does not keep the
        // previous customer.
        _customer = exists ? customer : null;
        CustomerPhone = phone;
        // Blank name parts are skipped, so a customer with only a first name shows just that name.
        CustomerName = _customer == null ? string.Empty : string.Join(" ", new[] { _customer.FirstName, _customer.LastName }.Where(n => !string.IsNullOrWhiteSpace(n)));
        PhoneSuggestions.Clear();
    }

    /// <summary>Adds a service, done by a staff member the user picks.</summary>
    [RelayCommand]
    private async Task AddServiceAsync()
    {
        var name = await _dialogService.ShowSelectOption("Add service", string.Empty, "Cancel", _products.Select(p => p.Name).ToArray());
        // Any answer that names no loaded product stops here. If two products share a name, the
        // first is used.
        var product = _products.FirstOrDefault(p => p.Name == name);
        if (product == null)
            return;
        var staffName = await _dialogService.ShowSelectOption("Who does it?", product.Name, "Cancel", _staff.Select(s => s.FullName).ToArray());
        // A staff answer that matches no staff member leaves the item without a staff name. Each
        // new item is quantity 1 at the menu price.
        OrderItems.Add(new SaleOrderItemDto
        {
            ProductName = product.Name,
            TechUserName = _staff.Any(s => s.FullName == staffName) ? staffName : string.Empty,
            Quantity = 1,
            Price = product.Price,
            Subtotal = product.Price
        });
        OnPropertyChanged(nameof(Total));
    }

    [RelayCommand]
    private void RemoveOrderItem(SaleOrderItemDto? item)
    {
        if (item != null && OrderItems.Remove(item))
            OnPropertyChanged(nameof(Total));
    }

    [RelayCommand]
    private async Task ChangePriceOrderItemAsync(SaleOrderItemDto? item)
    {
        if (item == null)
            return;
        var price = await _dialogService.ShowFinancialPromptAsync($"New price for {item.ProductName}", "Change price", item.Price);
        // Zero or a negative amount leaves the price unchanged.
        if (price <= 0)
            return;
        var index = OrderItems.IndexOf(item);
        item.Price = price;
        item.Subtotal = price * item.Quantity;
        OrderItems[index] = item; // replaced so the list shows the new price
        OnPropertyChanged(nameof(Total));
    }

    /// <summary>Saves the order for the customer, starts a new one and goes to the saved order's payment.</summary>
    [RelayCommand]
    private async Task SaveOrderAsync()
    {
        if (OrderItems.Count == 0)
        {
            await _dialogService.ShowAlertAsync("Add a service first.", "Order");
            return;
        }
        IsBusy = true;
        try
        {
            // The order is saved as open and stamped with the current UTC time. Its subtotal,
            // grand total and balance due all equal Total, with nothing added here.
            var order = await _orderService.CreateOrderAsync(new SaleOrderDto
            {
                CustomerId = _customer?.Id ?? 0,
                CustomerName = CustomerName,
                Time = DateTime.UtcNow,
                Status = "Open",
                SaleOrderItems = OrderItems.ToList(),
                Subtotal = Total,
                GrandTotal = Total,
                BalanceDue = Total
            });
            // A new collection rather than Clear, so the generated notice updates Total to 0.
            OrderItems = new ObservableCollection<SaleOrderItemDto>();
            CustomerPhone = CustomerName = string.Empty;
            _customer = null;
            // The saved order returned by the service is passed to the payment page under the key
            // "Order".
            await Shell.Current.GoToAsync("PaymentPage", new Dictionary<string, object> { ["Order"] = order });
        }
        catch (Exception ex)
        {
            await _dialogService.ShowAlertAsync($"The order could not be saved: {ex.Message}", "Order");
        }
        finally
        {
            IsBusy = false;
        }
    }
}
