/*
 * Runs the salon payment screen for one order. It turns typed cent strings into payment and tip
 * amounts and records cash, reward point, gift card, manual discount and stand-alone card
 * payments; credit card payment is handed to another page through navigation. Most recording paths
 * add the payment through the payment service, print a slip, reload the order and call
 * HandlePaymentCompletionAsync. Reloading replaces Order, and its change handler resets the
 * payment list, entries and reward point flags. A promo discount is held locally until
 * HandlePaymentCompletionAsync records it, and InitiatePaymentServiceAsync must run before any
 * payment is recorded.
 */
namespace Prinozo.POS.Salon.ViewModels;

[QueryProperty(nameof(Order), nameof(Order))]
public partial class PaymentViewModel : ObservableObject
{
    private readonly ISettingService _settingService;
    private readonly IOrderService _orderService;
    /// <summary>
    /// Not readonly because InitiatePaymentServiceAsync assigns it after construction; every
    /// command that records or removes a payment calls through it.
    /// </summary>
    private IPaymentService _paymentService;
    private PaymentServiceFactory _paymentServiceFactory;
    private readonly IGiftCardService _giftCardService;
    private readonly INavigationService _navigationService;
    private readonly IDialogService _dialogService;
    private readonly ISalonPrintService _printService;
    private readonly ICustomerService _customerService;
    private readonly PaymentServiceInitializer _paymentServiceInitializer;
    private readonly IPromoCodeService _promoCodeService;

    [ObservableProperty]
    private bool _isBusy;

    /// <summary>
    /// Shows a status line during processing. The gift card flow also leaves result text here, such
    /// as a card-not-found note, without opening a dialog.
    /// </summary>
    [ObservableProperty]
    private string _message;
    
    /// <summary>
    /// Set from the navigation query parameter named Order, and replaced by a fresh copy from the
    /// order service after each successful payment. Each assignment of a different value runs
    /// OnOrderChanged.
    /// </summary>
    [ObservableProperty]
    private SaleOrderDto? _order = new();
    
    /// <summary>
    /// Percentage of the grand total to charge. A positive value rewrites the payment amount, and
    /// the value drops back to zero when the payment amount is edited away from that share.
    /// </summary>
    [ObservableProperty]
    private decimal _percentAmount;

    [ObservableProperty]
    private string _percentDescription = string.Empty;

    /// <summary>
    /// Base of every recorded payment. It is normally derived from PaymentAmountInput, but the
    /// payment paths also set it directly to the refreshed balance.
    /// </summary>
    [ObservableProperty]
    private decimal _paymentAmount;
    
    [ObservableProperty]
    private decimal _tipAmount;
    
    /// <summary>
    /// Payment amount typed as a whole number of cents, for example "1250" for 12.50. Its change
    /// handler parses the string into PaymentAmount, so code that wants to change the entry sets
    /// this string rather than PaymentAmount alone.
    /// </summary>
    [ObservableProperty]
    private string _paymentAmountInput = "0";
    
    [ObservableProperty]
    private string _tipAmountInput = "0";
    
    /// <summary>
    /// Formats the cent string as currency for the current culture, so "1250" becomes 12.50 with
    /// that culture's symbol. Text that is not an int, or is outside the int range, shows the fixed
    /// "$0.00" text instead.
    /// </summary>
    public string PaymentAmountDisplay
    {
        get
        {
            if (int.TryParse(PaymentAmountInput, out int input))
            {
                var value = input / 100.0M;
                return value.ToString("C2");
            }
            return "$0.00";
        }
    }

    public string TipAmountDisplay
    {
        get
        {
            if (int.TryParse(TipAmountInput, out int input))
            {
                var value = input / 100.0M;
                return value.ToString("C2");
            }
            return "$0.00";
        }
    }

    /// <summary>
    /// Keeps PaymentAmount in step with the cent string. An unparsable entry sets zero rather than
    /// keeping the last value. UpdateTipFromInput below does the same for TipAmount.
    /// </summary>
    public void UpdatePaymentFromInput()
    {
        if (int.TryParse(PaymentAmountInput, out int input))
        {
            PaymentAmount = input / 100.0M;
        }
        else
        {
            PaymentAmount = 0;
        }
    }

    public void UpdateTipFromInput()
    {
        if (int.TryParse(TipAmountInput, out int input))
        {
            TipAmount = input / 100.0M;
        }
        else
        {
            TipAmount = 0;
        }
    }
    
    /// <summary>
    /// Payment plus tip, recalculated by the payment and tip change handlers. The manual discount
    /// and stand-alone card paths read it instead of adding the two amounts themselves.
    /// </summary>
    [ObservableProperty]
    public decimal totalPaymentAmount;

    /// <summary>
    /// Mirrors the order's payments for the list on screen. OnOrderChanged rebuilds it from each
    /// new Order, and RemovePayment also removes entries directly.
    /// </summary>
    public ObservableCollection<PaymentDto> Payments { get; } = new();

    // Reward Points fields
    [ObservableProperty]
    private decimal _customerRewardPoints;

    [ObservableProperty]
    private bool _hasRewardPoints;

    /// <summary>
    /// True once the customer holds at least 500 points, the smallest block RewardPointsPayment
    /// accepts. HasRewardPoints only says that the balance is above zero.
    /// </summary>
    [ObservableProperty]
    private bool _isRewardPointsAvailable;

    // Promo code fields
    [ObservableProperty]
    private decimal _promoDiscount;

    /// <summary>
    /// IsPromoApplied, PromoDiscount and AppliedPromoCode describe a promo chosen in the popup but
    /// not yet recorded on the order. HandlePaymentCompletionAsync records it and then clears them;
    /// RemovePromoCodeAsync clears them without recording anything.
    /// </summary>
    [ObservableProperty]
    private bool _isPromoApplied;

    [ObservableProperty]
    private string _appliedPromoCode = string.Empty;

    [ObservableProperty]
    private ValidatePromoCodeResponse? _promoValidationResponse;

    // Computed properties to account for promo discount
    public decimal OrderTotalWithDiscount => Order?.GrandTotal - PromoDiscount ?? 0;
    /// <summary>
    /// Both computed values subtract the pending promo discount. They yield zero when Order is
    /// null, because the lifted subtraction gives null. Example: a balance of 60.00 with a 12.50
    /// discount gives 47.50. They raise no change events of their own, so code that changes Order
    /// or PromoDiscount raises them explicitly.
    /// </summary>
    public decimal FinalBalanceDue => Order?.BalanceDue - PromoDiscount ?? 0;

    /// <summary>
    /// Runs when a different order is assigned, both on arrival and after every reload. A null
    /// value leaves all screen state untouched.
    /// </summary>
    partial void OnOrderChanged(SaleOrderDto? value)
    {
        if (value != null)
        {
            Payments.Clear();
            foreach (var payment in value.Payments)
            {
                Payments.Add(payment);
            }
            // PaymentAmount first takes the full balance. The cent string below is then cut from
            // it by truncation and parsed back, so a balance of 45.678 ends as PaymentAmount 45.67
            // and entry "4567". The tip entry is reset to "0", and its handler zeroes TipAmount
            // and recomputes TotalPaymentAmount.
            PaymentAmount = value.BalanceDue;
            PercentAmount = 0;
            PercentDescription = string.Empty;
            // **Calculate cents from PaymentAmount and set PaymentAmountInput**
            PaymentAmountInput = ((int)(PaymentAmount * 100)).ToString();

            // **Set Tip to zero for a new order**
            TipAmountInput = "0";

            // Notify UI about the changes
            OnPropertyChanged(nameof(PaymentAmountDisplay));
            OnPropertyChanged(nameof(TipAmountDisplay));
            // The display strings and promo totals are announced here because the generated
            // setters only notify their own properties.
            OnPropertyChanged(nameof(FinalBalanceDue));
            OnPropertyChanged(nameof(OrderTotalWithDiscount));

            // Check customer reward points
            CheckCustomerRewardPoints();
        }
    }

    partial void OnPercentAmountChanged(decimal value)
    {
        if (Order != null && value > 0)
        {
            // The percentage is taken of the grand total, not of the remaining balance. Worked
            // case: 10 percent of 33.33 gives 3.333. PaymentAmount is set to that, then the entry
            // becomes "333", which parses back to 3.33.
            decimal amount = Order.GrandTotal * (value / 100);
            PaymentAmount = amount;
            // **Calculate PaymentAmountInput from amount in cents for exact match**
            PaymentAmountInput = ((int)(amount * 100)).ToString();
            PercentDescription = $"{value}% of ${Order.GrandTotal:F2} = ${amount:F2}";
            
            // **Update the display string**
            OnPropertyChanged(nameof(PaymentAmountDisplay));
        }
        else if (value == 0)
        {
            PercentDescription = string.Empty;
        }
        else
        {
            PercentDescription = string.Empty;
        }
    }

    /// <summary>
    /// Runs for every PaymentAmount write, including writes from the cent entry, the percentage
    /// handler and the payment paths. This keeps TotalPaymentAmount at the current amount plus tip.
    /// </summary>
    partial void OnPaymentAmountChanged(decimal value)
    {
        TotalPaymentAmount = PaymentAmount + TipAmount;
        // **Update the display string**
        OnPropertyChanged(nameof(PaymentAmountDisplay));
        
        // **Clear percentage if it's manually changed**
        if (Order != null && PercentAmount > 0)
        {
            decimal expectedAmount = Order.GrandTotal * (PercentAmount / 100);
            // The one-cent tolerance lets the truncated value from OnPercentAmountChanged through.
            // For example, 3.33 against an expected 3.333 differs by 0.003 and keeps the
            // percentage, while a typed 5.00 differs by 1.667 and clears it. Setting PercentAmount
            // to zero re-enters OnPercentAmountChanged, which also empties the description.
            if (Math.Abs(value - expectedAmount) > 0.01m)
            {
                PercentAmount = 0; // Clear percentage if manually changed
                PercentDescription = string.Empty;
            }
        }
    }

    /// <summary>
    /// Only the total and the tip display change here; the tip plays no part in the percentage
    /// check.
    /// </summary>
    partial void OnTipAmountChanged(decimal value)
    {
        TotalPaymentAmount = PaymentAmount + TipAmount;
        // **Update the display string**
        OnPropertyChanged(nameof(TipAmountDisplay));
    }

    /// <summary>
    /// Each edit of the cent entry flows from here into PaymentAmount, then on to
    /// TotalPaymentAmount through the amount handler.
    /// </summary>
    partial void OnPaymentAmountInputChanged(string value)
    {
        UpdatePaymentFromInput();
        OnPropertyChanged(nameof(PaymentAmountDisplay));
    }

    partial void OnTipAmountInputChanged(string value)
    {
        UpdateTipFromInput();
        OnPropertyChanged(nameof(TipAmountDisplay));
    }

    /// <summary>
    /// Filled by Initialize after construction. The printing steps read its IpAddress and Port, so
    /// they depend on that load having finished.
    /// </summary>
    public PrinterSetting printerSetting;
    /// <summary>
    /// Only stores the services and starts the printer setting load. The payment service is not
    /// created here; it comes from InitiatePaymentServiceAsync.
    /// </summary>
    public PaymentViewModel(ISettingService settingService,
                            IOrderService orderService,
                            PaymentServiceFactory paymentServiceFactory,
                            IGiftCardService giftCardService,
                            IDialogService dialogService,
                            INavigationService navigationService,
                            ISalonPrintService salonPrintService,
                            ICustomerService customerService,
                            PaymentServiceInitializer paymentServiceInitializer,
                            IPromoCodeService promoCodeService)
    {
        _settingService = settingService;
        _orderService = orderService;
        _paymentServiceFactory = paymentServiceFactory;
        _giftCardService = giftCardService;
        _dialogService = dialogService;
        _navigationService = navigationService;
        _printService = salonPrintService;
        _customerService = customerService;
        _paymentServiceInitializer = paymentServiceInitializer;
        _promoCodeService = promoCodeService;

        Initialize();
    }

    /// <summary>
    /// Hands creation of the payment service to the initializer, passing the setting service,
    /// factory and dialog service. This must complete before any command reaches
    /// AddPaymentToOrderAsync or RemovePaymentAsync.
    /// </summary>
    internal async Task InitiatePaymentServiceAsync()
    {
        _paymentService = await _paymentServiceInitializer.InitiateAsync(
            _settingService, _paymentServiceFactory, _dialogService);
    }

    /// <summary>
    /// Because the method is async void, the constructor regains control at the first await and
    /// returns before the printer settings arrive.
    /// </summary>
    public async void Initialize()
    {
        printerSetting = await _settingService.GetPrinterSettingsAsync();
    }


    // Add method to check customer reward points
    private async void CheckCustomerRewardPoints()
    {
        // Started from OnOrderChanged without being awaited, so the reward point flags update some
        // time after the new order appears. No positive customer id, a missing customer or a
        // failed lookup each set both flags to false. In those cases CustomerRewardPoints keeps
        // its previous value.
        if (Order != null && Order.CustomerId > 0)
        {
            try
            {
                var customer = await _customerService.GetCustomerByIdAsync(Order.CustomerId);
                if (customer != null)
                {
                    CustomerRewardPoints = customer.CurrentRewardPoints;
                    HasRewardPoints = CustomerRewardPoints > 0;
                    IsRewardPointsAvailable = CustomerRewardPoints >= 500; // Minimum 500 points required
                }
                else
                {
                    HasRewardPoints = false;
                    IsRewardPointsAvailable = false;
                }
            }
            catch
            {
                HasRewardPoints = false;
                IsRewardPointsAvailable = false;
            }
        }
        else
        {
            HasRewardPoints = false;
            IsRewardPointsAvailable = false;
        }
    }

    /// <summary>
    /// Lets the customer pay with reward points in blocks of 500, valued at 100 points per dollar.
    /// The amount is capped by both the customer's points and the balance due. Each validation
    /// failure shows an alert and records nothing.
    /// </summary>
    [RelayCommand]
    private async Task RewardPointsPayment()
    {
        // Here and in the other payment commands, a balance of one cent or less counts as settled
        // and sends the user back instead.
        if(Order.BalanceDue <= 0.01m)
        {
            await _dialogService.ShowAlertAsync("No balance due.", "Hit OK to continue");
            await _navigationService.GoBackAsync(true);
            return;
        }

        if (!IsRewardPointsAvailable)
        {
            await _dialogService.ShowAlertAsync("Insufficient reward points available. Minimum 500 points required.", "Reward Points");
            return;
        }

        // Calculate maximum points that can be used for this payment
        decimal maxPointsForPayment = Math.Min(CustomerRewardPoints, Order.BalanceDue * 100); // Convert dollars to points (100 points = $1)
        
        // Round down to nearest 500
        maxPointsForPayment = Math.Floor(maxPointsForPayment / 500) * 500;
        
        // Worked case: 1,730 points against a 12.40 balance gives min(1730, 1240) = 1240, which
        // rounds down to 1000. Any balance under 5.00 rounds down to zero here and is refused.
        if (maxPointsForPayment < 500)
        {
            await _dialogService.ShowAlertAsync("Insufficient reward points available for this order.", "Reward Points");
            return;
        }

        string input = await _dialogService.ShowInputAsync(
            $"Available points: {CustomerRewardPoints:N0}",
            "Enter points to redeem (multiple of 500)",
            maxPointsForPayment.ToString("N0"),
            "OK",
            "Cancel");

        if (string.IsNullOrEmpty(input))
            return;

        // Commas are removed because the prefilled default is formatted with N0 and so can contain
        // them, as in "1,000".
        if (!decimal.TryParse(input.Replace(",", ""), out decimal pointsToRedeem))
        {
            await _dialogService.ShowAlertAsync("Please enter a valid number", "Invalid Input");
            return;
        }

        // Validate points to redeem (must be in multiples of 500)
        if (pointsToRedeem % 500 != 0)
        {
            await _dialogService.ShowAlertAsync("Points must be in multiples of 500", "Invalid Amount");
            return;
        }

        if (pointsToRedeem > CustomerRewardPoints)
        {
            await _dialogService.ShowAlertAsync($"You can't redeem more than your available points ({CustomerRewardPoints:N0})", "Invalid Amount");
            return;
        }

        // Convert points to dollars (100 points = $1)
        decimal paymentAmount = pointsToRedeem / 100;

        // Check if the amount to be paid is greater than balance due
        if (paymentAmount > Order.BalanceDue)
        {
            // Ask for confirmation to accept the balance due amount
            bool confirm = await _dialogService.ShowConfirmationAsync(
                $"Points value (${paymentAmount:N2}) exceeds balance due (${Order.BalanceDue:N2}). " +
                $"Only ${Math.Floor(Order.BalanceDue / 5) * 5:N2} worth of points will be used.",
                "Confirm Redemption", "OK", "Cancel");

            if (!confirm)
                return;

            // Use balance due amount instead
            paymentAmount = Order.BalanceDue;
            // Worked case: 1,500 points (15.00) against a 12.40 balance. The confirmation quotes
            // floor(12.40 / 5) * 5 = 10.00, the value of whole 500-point blocks. Points become
            // floor(1240 / 500) * 500 = 1000 and the amount becomes 10.00, leaving 2.40 to pay.
            pointsToRedeem = Math.Floor(paymentAmount * 100 / 500) * 500; // Recalculate points to redeem
            // The amount paid matches the value of the points actually redeemed.
            paymentAmount = pointsToRedeem / 100;
        }

        await ProcessRewardPointsPaymentAsync(pointsToRedeem, paymentAmount);
    }

    /// <summary>
    /// Deducts the points first and records the payment second. If recording returns zero or less,
    /// or throws, the finally block below writes the original CustomerRewardPoints back. That field
    /// still holds the original value because it is only lowered after success.
    /// </summary>
    private async Task ProcessRewardPointsPaymentAsync(decimal pointsToRedeem, decimal paymentAmount)
    {
        try
        {
            IsBusy = true;
            Message = "Processing reward points payment...";

            // Update customer's reward points
            var newRewardPoints = CustomerRewardPoints - pointsToRedeem;
            var updateResult = await _customerService.UpdateRewardPointsAsync(Order!.CustomerId, newRewardPoints);
            
            if (!updateResult)
            {
                await _dialogService.ShowAlertAsync("Failed to update reward points", "Error");
                IsBusy = false;
                Message = string.Empty;
                return;
            }

            // Create payment record
            var payment = new PaymentDto
            {
                PaymentType = "Redeem",
                PaymentMethod = "RewardPoints",
                BaseAmount = paymentAmount,
                Tip = 0,
                AuthorizedAmount = paymentAmount,
                SaleOrderId = Order.Id,
                OrderNumber = Order.OrderNumber,
                Notes = $"{pointsToRedeem:N0} points redeemed"
            };

            // Starts at zero so that an exception from the call is treated like a failed add by
            // the restore check.
            int result = 0;
            try
            {
                result = await _paymentService.AddPaymentToOrderAsync(Order.Id, payment);
            }
            finally
            {
                // Points taken off above are put back when no payment was recorded for them.
                if (result <= 0)
                {
                    await _customerService.UpdateRewardPointsAsync(Order.CustomerId, CustomerRewardPoints);
                }
            }

            if (result > 0)
            {
                // Print receipt using SalonPrintService
                try
                {
                    // A print failure of any kind is reported here, so the order refresh and the
                    // completion step below still run.
                    var printSuccess = await _printService.PrintNonCreditCardPaymentAsync(
                        Order, payment,
                        printerSetting.IpAddress, printerSetting.Port, 5000);

                    if (!printSuccess)
                    {
                        await _dialogService.ShowAlertAsync("Payment success! Error printing receipt", "Printing Error");
                    }
                    else
                    {
                        await _dialogService.ShowToastAsync("Payment complete!", CommunityToolkit.Maui.Core.ToastDuration.Short);
                    }
                }
                catch (TimeoutException)
                {
                    await _dialogService.ShowAlertAsync("Payment success! Printer connection timeout. Unable to print receipt.", "Printer Timeout");
                }
                catch (Exception printEx)
                {
                    await _dialogService.ShowAlertAsync($"Payment success! Error printing receipt: {printEx.Message}", "Printing Error");
                }

                // Update reward points in UI
                CustomerRewardPoints = newRewardPoints;
                // The local point balance is lowered only after the payment is recorded. This
                // keeps the restore value used above equal to the points held before this
                // redemption.
                HasRewardPoints = CustomerRewardPoints > 0;
                IsRewardPointsAvailable = CustomerRewardPoints >= 500;

                // Assigning the reloaded order runs OnOrderChanged, which rebuilds the payment
                // list and entries. The line after it then puts the unrounded balance back into
                // PaymentAmount.
                var updatedOrder = await _orderService.GetOrderByIdAsync(Order.Id);
                if (updatedOrder != null)
                {
                    Order = updatedOrder;
                    PaymentAmount = Order.BalanceDue;
                }

                // Called after the reload, so the remaining balance it checks already includes
                // this payment.
                await HandlePaymentCompletionAsync("Reward points payment successful!");
            }
            else
            {
                await _dialogService.ShowAlertAsync("Error processing payment", "Error");
            }
        }
        catch (Exception ex)
        {
            await _dialogService.ShowAlertAsync($"Error processing payment: {ex.Message}", "Error");
        }
        finally
        {
            IsBusy = false;
            Message = string.Empty;
        }
    }

    /// <summary>
    /// Finishes any successful payment. It records a pending promo discount, then either tells the
    /// user what is still owed and stays on the page, or offers a customer receipt and navigates
    /// back. If the promo step fails or throws, the method returns early, leaving the promo pending
    /// and the page open.
    /// </summary>
    internal async Task HandlePaymentCompletionAsync(string successMessage)
    {
        // Apply promo code discount if a promo is active
        if (IsPromoApplied && !string.IsNullOrEmpty(AppliedPromoCode) && PromoDiscount > 0)
        {
            try
            {
                Message = "Applying promo code discount...";
                
                // Create promo discount payment
                var promoPayment = new PaymentDto
                {
                    PaymentType = "Discount",
                    PaymentMethod = "PromoCode",
                    BaseAmount = PromoDiscount,
                    Tip = 0,
                    AuthorizedAmount = PromoDiscount,
                    SaleOrderId = Order.Id,
                    OrderNumber = Order.OrderNumber,
                    Notes = $"Promo code: {AppliedPromoCode}"
                };

                // Worked case: a 50.00 balance with a 10.00 promo sets the entry to 40.00. After
                // that cash payment the reloaded balance is 10.00, this discount payment brings it
                // to zero, and the order counts as fully paid.
                int promoResult = await _paymentService.AddPaymentToOrderAsync(Order.Id, promoPayment);

                // The code is marked redeemed only after the discount payment is recorded, using
                // the order's grand total and customer id. The promo state is cleared afterwards
                // so the discount is not recorded a second time.
                if (promoResult > 0)
                {
                    // Also mark the promo code as redeemed in the backend
                    await _promoCodeService.RedeemPromoCodeAsync(
                        AppliedPromoCode, 
                        Order.Id, 
                        Order.GrandTotal, 
                        Order.CustomerId);

                    // Refresh order to reflect promo discount
                    var orderWithPromo = await _orderService.GetOrderByIdAsync(Order.Id);
                    if (orderWithPromo != null)
                    {
                        Order = orderWithPromo;
                    }

                    // Update properties for UI consistency
                    IsPromoApplied = false;
                    PromoDiscount = 0;
                    AppliedPromoCode = string.Empty;
                    PromoValidationResponse = null;
                    OnPropertyChanged(nameof(OrderTotalWithDiscount));
                    OnPropertyChanged(nameof(FinalBalanceDue));
                }
                else
                {
                    await _dialogService.ShowAlertAsync("Error applying promo code discount", "Error");
                    return;
                }
            }
            catch (Exception promoEx)
            {
                await _dialogService.ShowAlertAsync($"Error applying promo code: {promoEx.Message}", "Error");
                return;
            }
        }

        // Check if there's remaining balance due after this payment
        if (Order.BalanceDue > 0.01m)
        {
            // Partial payment - show notification about remaining balance
            await _dialogService.ShowAlertAsync(
                $"{successMessage}\n\nRemaining balance: {Order.BalanceDue:C}\n\nPlease make an additional payment to complete the order.",
                "Additional Payment Required");
            // With more than a cent still owed, the user stays on this page. PaymentAmount has
            // already been set to the new balance by the calling payment path.
            return;
        }
        else
        {
            // Pay in full - proceed with normal completion
            await _dialogService.ShowToastAsync("Order fully paid!", CommunityToolkit.Maui.Core.ToastDuration.Short);

            // Ask for customer receipt print
            bool printCustomerReceipt = await _dialogService.ShowConfirmationAsync(
                "Would you like to print a customer receipt?", "Print Receipt", "OK", "Cancel");

            // The customer receipt is optional and its failures are only reported; navigation back
            // happens whether or not printing succeeds.
            if (printCustomerReceipt)
            {
                try
                {
                    IsBusy = true;
                    Message = "Printing receipt...";
                    
                    // Print customer receipt (without payment info)
                    var receiptSuccess = await _printService.PrintReceiptAsync(
                        Order, printerSetting.IpAddress, printerSetting.Port, 5000);
                    
                    if (!receiptSuccess)
                    {
                        await _dialogService.ShowAlertAsync("Error printing customer receipt", "Printing Error");
                    }
                    else
                    {
                        await _dialogService.ShowToastAsync("Receipt printed successfully!", CommunityToolkit.Maui.Core.ToastDuration.Short);
                    }
                }
                catch (TimeoutException)
                {
                    await _dialogService.ShowAlertAsync("Printer connection timeout. Unable to print receipt.", "Printer Timeout");
                }
                catch (Exception printEx)
                {
                    await _dialogService.ShowAlertAsync($"Error printing receipt: {printEx.Message}", "Printing Error");
                }
                finally
                {
                    IsBusy = false;
                    Message = string.Empty;
                }
            }
        }

        // Navigate back after payment is complete
        await _navigationService.GoBackAsync(true);
    }

    /// <summary>
    /// Records a cash payment for the entered amount plus tip, then opens the cash drawer, prints a
    /// slip and runs the completion step.
    /// </summary>
    [RelayCommand]
    private async Task CashPaymentAsync()
    {
        if (Order.BalanceDue <= 0.01m)
        {
            await _dialogService.ShowAlertAsync("No balance due.", "Hit OK to continue");
            await _navigationService.GoBackAsync(true);
            return;
        }

        try
        {
            IsBusy = true;
            Message = "Processing payment...";

            // Create payment
            var payment = new PaymentDto
            {
                PaymentType = "Sale",
                PaymentMethod = "Cash",
                BaseAmount = PaymentAmount,
                Tip = TipAmount,
                AuthorizedAmount = PaymentAmount + TipAmount,
                SaleOrderId = Order.Id,
                OrderNumber = Order.OrderNumber
            };

            // A positive result means the payment was stored. Zero or less shows a generic error
            // and leaves the order as it was.
            int result = await _paymentService.AddPaymentToOrderAsync(Order.Id, payment);

            if (result > 0)
            {
                // Print receipt using SalonPrintService
                try
                {
                    // Open cash drawer first
                    await _printService.OpenCashDrawerAsync(
                        printerSetting.IpAddress, printerSetting.Port, 5000);

                    // The drawer opens before printing inside the same try. An exception from the
                    // drawer therefore skips the slip but not the order reload below, and the
                    // payment is already stored either way.
                    var printSuccess = await _printService.PrintNonCreditCardPaymentAsync(
                        Order, payment,
                        printerSetting.IpAddress, printerSetting.Port, 5000);

                    if (!printSuccess)
                    {
                        await _dialogService.ShowAlertAsync("Payment success!. Error printing receipt", "Printing Error");
                    }
                    else
                    {
                        await _dialogService.ShowToastAsync("Payment complete!", CommunityToolkit.Maui.Core.ToastDuration.Short);
                    }
                }
                catch (TimeoutException)
                {
                    await _dialogService.ShowAlertAsync("Payment success! Printer connection timeout. Unable to print receipt.", "Printer Timeout");
                }
                catch (Exception printEx)
                {
                    await _dialogService.ShowAlertAsync($"Payment success! Error printing receipt: {printEx.Message}", "Printing Error");
                }
                
                // Refresh order
                var updatedOrder = await _orderService.GetOrderByIdAsync(Order.Id);
                if (updatedOrder != null)
                {
                    Order = updatedOrder;
                    PaymentAmount = Order.BalanceDue;
                }
                await HandlePaymentCompletionAsync("Cash payment successful!");
            }
            else
            {
                await _dialogService.ShowAlertAsync("Error processing payment", "Error");
            }
        }
        catch (Exception ex)
        {
            await _dialogService.ShowAlertAsync($"Error processing payment: {ex.Message}", "Error");
        }
        finally
        {
            IsBusy = false;
            Message = string.Empty;
        }
    }
    /// <summary>
    /// Shows the promo code popup. On a valid result it holds the discount locally and lowers the
    /// entry to the discounted balance; nothing is sent to the order here.
    /// </summary>
    [RelayCommand]
    private async Task PromoCodeAsync()
    {
        // With a null Order the lifted comparison is false, so the check passes and the popup
        // still opens.
        if(Order?.BalanceDue <= 0.01m)
        {
            await _dialogService.ShowAlertAsync("No balance due.", "Hit OK to continue");
            await _navigationService.GoBackAsync(true);
            return;
        }

        try
        {
            // Get the promo code popup from dependency injection
            var promoCodePopup = Microsoft.Maui.Controls.Application.Current?.Handler?.MauiContext?.Services
                .GetService<Popups.PromoCodePopup>();

            // The popup is resolved from the app's service container and must carry a
            // PromoCodePopupViewModel as its binding context; otherwise an error alert is shown.
            // OrderTotalWithDiscount is passed in, so an already applied promo lowers the base for
            // a new one.
            if (promoCodePopup?.BindingContext is Popups.PromoCodePopupViewModel promoCodePopupViewModel)
            {
                // Initialize the popup with order details
                promoCodePopupViewModel.Initialize(OrderTotalWithDiscount, Order?.CustomerId, Order?.CustomerName ?? "");

                var result = await Microsoft.Maui.Controls.Application.Current?.MainPage?.ShowPopupAsync<Popups.PromoCodePopup>(promoCodePopup);
                
                // Any other result, such as closing the popup, leaves the promo state unchanged.
                if (result is Popups.PromoCodeResult promoResult)
                {
                    // Store promo code information
                    AppliedPromoCode = promoResult.PromoCode;
                    PromoDiscount = promoResult.DiscountAmount;
                    IsPromoApplied = true;
                    PromoValidationResponse = promoResult.ValidationResponse;
                    
                    // Update the payment amount to the discounted amount (the entry's cents set it)
                    PaymentAmountInput = ((int)(FinalBalanceDue * 100)).ToString();
                    // Setting the cent entry runs its handler, which updates PaymentAmount. For
                    // example, a 60.00 balance with a 12.50 discount becomes "4750", that is
                    // 47.50.
                    OnPropertyChanged(nameof(OrderTotalWithDiscount));
                    OnPropertyChanged(nameof(FinalBalanceDue));
                    
                    await _dialogService.ShowToastAsync($"✅ Promo code applied! You saved {promoResult.DiscountAmount:C}",
                        CommunityToolkit.Maui.Core.ToastDuration.Short);
                }
            }
            else
            {
                await _dialogService.ShowAlertAsync("Error loading promo code dialog", "Error");
            }
        }
        catch (Exception ex)
        {
            await _dialogService.ShowAlertAsync($"Error processing promo code: {ex.Message}", "Error");
        }
    }

    /// <summary>
    /// Drops a pending promo that has not yet been recorded. Once HandlePaymentCompletionAsync has
    /// recorded a promo it clears IsPromoApplied, so that promo is not reached here. The entry
    /// returns to the whole balance in cents.
    /// </summary>
    [RelayCommand]
    private async Task RemovePromoCodeAsync()
    {
        if (!IsPromoApplied)
            return;

        var confirmed = await _dialogService.ShowConfirmationAsync(
            "Remove promo code discount?",
            "Confirm", "Remove", "Cancel");

        if (confirmed)
        {
            // Clear promo code state
            AppliedPromoCode = string.Empty;
            PromoDiscount = 0;
            IsPromoApplied = false;
            PromoValidationResponse = null;
            
            // Reset payment amount to original balance due
            PaymentAmountInput = ((int)((Order?.BalanceDue ?? 0) * 100)).ToString();
            
            // Update UI
            OnPropertyChanged(nameof(OrderTotalWithDiscount));
            OnPropertyChanged(nameof(FinalBalanceDue));
            
            await _dialogService.ShowToastAsync("Promo code removed", CommunityToolkit.Maui.Core.ToastDuration.Short);
        }
    }

    /// <summary>
    /// Records a manual discount equal to the entered amount plus tip, capped at the balance due,
    /// after checking a manager or supervisor code.
    /// </summary>
    [RelayCommand]
    private async Task DiscountPaymentAsync()
    {
        if (Order?.BalanceDue <= 0.01m)
        {
            await _dialogService.ShowAlertAsync("No balance due.", "Hit OK to continue");
            await _navigationService.GoBackAsync(true);
            return;
        }

        try
        {
            // Get PermissionSetting from settings service
            var permissionSetting = await _settingService.GetPermissionSettingAsync();
            
            // Verify the authorization code based on role and requirements
            bool isValidAuthCode = false;
            // The prompt appears when at least one of the two codes is set. An entered code is
            // accepted when it equals a non-empty code of either role. With neither code set, the
            // discount proceeds without any prompt.
            string managerPassCode = permissionSetting.GetPassCodeForRole("Manager");
            string supervisorPassCode = permissionSetting.GetPassCodeForRole("Supervisor");

            // Check if manager or supervisor passcode exists
            if (!string.IsNullOrEmpty(managerPassCode) || !string.IsNullOrEmpty(supervisorPassCode))
            {
                string authCode = await _dialogService.ShowPasswordInputAsync(
                    "Manager/Supervisor Authorization Required",
                    "Enter manager or supervisor authorization code to apply discount",
                    "",
                    "OK",
                    "Cancel");
                
                // An empty entry counts as cancelling, so an empty string is never compared with
                // the stored codes.
                if (string.IsNullOrEmpty(authCode))
                {
                    return; // User cancelled
                }
                
                // Check if entered code matches manager or supervisor password
                if ((!string.IsNullOrEmpty(managerPassCode) && authCode == managerPassCode) ||
                    (!string.IsNullOrEmpty(supervisorPassCode) && authCode == supervisorPassCode))
                {
                    isValidAuthCode = true;
                }
                else
                {
                    await _dialogService.ShowAlertAsync("Invalid authorization code", "Access Denied");
                    return;
                }
            }
            else
            {
                // No manager or supervisor passcode configured, allow discount
                isValidAuthCode = true;
            }
            
            if (isValidAuthCode)
            {
                // Get the payment amount to discount
                decimal amountToDiscount = TotalPaymentAmount;
                
                // Cap the amount to discount at the total balance due
                if (amountToDiscount > Order.BalanceDue)
                {
                    amountToDiscount = Order.BalanceDue;
                }
                
                // Worked case: an amount of 30.00 plus a 5.00 tip against a 32.00 balance gives
                // 32.00. A zero entry with no tip reaches this check and stops with an alert.
                if (amountToDiscount <= 0)
                {
                    await _dialogService.ShowAlertAsync("No payment amount to discount", "Nothing to Discount");
                    return;
                }
                
                try
                {
                    IsBusy = true;
                    Message = "Processing discount...";
                    
                    // Create discount payment
                    var discountPayment = new PaymentDto
                    {
                        OrderNumber = Order.OrderNumber,
                        SaleOrderId = Order.Id,
                        PaymentType = "Discount",
                        PaymentMethod = "Discount",
                        BaseAmount = amountToDiscount,
                        Tip = 0,
                        AuthorizedAmount = amountToDiscount,
                        Time = DateTime.Now,
                        Notes = "Manual discount applied"
                    };
                    
                    // Save discount payment
                    int result = await _paymentService.AddPaymentToOrderAsync(Order.Id, discountPayment);
                    
                    // This path shows a toast instead of printing a slip, then reloads the order
                    // and completes like the others.
                    if (result > 0)
                    {
                        await _dialogService.ShowToastAsync(
                            $"Discount of {amountToDiscount:C} applied successfully!",
                            CommunityToolkit.Maui.Core.ToastDuration.Short);
                        // Refresh order
                        var updatedOrder = await _orderService.GetOrderByIdAsync(Order.Id);
                        if (updatedOrder != null)
                        {
                            Order = updatedOrder;
                            PaymentAmount = Order.BalanceDue;
                        }
                        await HandlePaymentCompletionAsync("Discount applied successfully!");
                    }
                    else
                    {
                        await _dialogService.ShowAlertAsync("Error processing discount", "Error");
                    }
                }
                catch (Exception ex)
                {
                    await _dialogService.ShowAlertAsync($"Error processing discount: {ex.Message}", "Error");
                }
                finally
                {
                    IsBusy = false;
                    Message = string.Empty;
                }
            }
        }
        catch (Exception ex)
        {
            await _dialogService.ShowAlertAsync($"Error opening discount dialog: {ex.Message}", "Error");
        }
    }

    /// <summary>
    /// Records a card payment taken on a separate device. The card's last four digits and extra
    /// details come from a popup; the amounts are the entered amount, the tip and
    /// TotalPaymentAmount.
    /// </summary>
    [RelayCommand]
    private async Task StandAlonePaymentAsync()
    {
        if (Order?.BalanceDue <= 0.01m)
        {
            await _dialogService.ShowAlertAsync("No balance due.", "Hit OK to continue");
            await _navigationService.GoBackAsync(true);
            return;
        }

        try
        {
            // Open the StandAlonePaymentPopup for SPin-collected payment info entry
            Popups.StandAlonePaymentPopup standAlonePaymentPopup = new Popups.StandAlonePaymentPopup();

            var result = await Microsoft.Maui.Controls.Application.Current?.MainPage?.ShowPopupAsync<Popups.StandAlonePaymentPopup>(standAlonePaymentPopup);
            
            // Only a confirmed result continues; cancelling or closing the popup records nothing.
            // ExternalInfo is stored in PaymentJson as given.
            if (result is Popups.StandAlonePaymentPopup.StandAlonePaymentResult standAloneResult && standAloneResult.Confirmed)
            {
                try
                {
                    IsBusy = true;
                    Message = "Processing stand alone payment...";

                    // Create stand alone payment (external card from SPin device)
                    var payment = new PaymentDto
                    {
                        OrderNumber = Order.OrderNumber,
                        SaleOrderId = Order.Id,
                        PaymentType = "Sale",
                        PaymentMethod = "StandAlone",
                        BaseAmount = PaymentAmount,
                        Tip = TipAmount,
                        AuthorizedAmount = TotalPaymentAmount,
                        Time = DateTime.Now,
                        Last4Digits = standAloneResult.Last4Digits,
                        PaymentJson = standAloneResult.ExternalInfo
                    };

                    int addResult = await _paymentService.AddPaymentToOrderAsync(Order.Id, payment);

                    if (addResult > 0)
                    {
                        // Print receipt using SalonPrintService
                        try
                        {
                            var printSuccess = await _printService.PrintNonCreditCardPaymentAsync(
                                Order, payment,
                                printerSetting.IpAddress, printerSetting.Port, 5000);

                            if (!printSuccess)
                            {
                                await _dialogService.ShowAlertAsync("Payment success! Error printing receipt", "Printing Error");
                            }
                            else
                            {
                                await _dialogService.ShowToastAsync("Stand alone payment complete!", CommunityToolkit.Maui.Core.ToastDuration.Short);
                            }
                        }
                        catch (TimeoutException)
                        {
                            await _dialogService.ShowAlertAsync("Payment success! Printer connection timeout. Unable to print receipt.", "Printer Timeout");
                        }
                        catch (Exception printEx)
                        {
                            await _dialogService.ShowAlertAsync($"Payment success! Error printing receipt: {printEx.Message}", "Printing Error");
                        }
                        
                        // Refresh order
                        var updatedOrder = await _orderService.GetOrderByIdAsync(Order.Id);
                        if (updatedOrder != null)
                        {
                            Order = updatedOrder;
                            PaymentAmount = Order.BalanceDue;
                        }
                        await HandlePaymentCompletionAsync("Stand alone payment successful!");
                    }
                    else
                    {
                        await _dialogService.ShowAlertAsync("Error processing payment", "Error");
                    }
                }
                catch (Exception ex)
                {
                    await _dialogService.ShowAlertAsync($"Error processing payment: {ex.Message}", "Error");
                }
                finally
                {
                    IsBusy = false;
                    Message = string.Empty;
                }
            }
        }
        catch (Exception ex)
        {
            await _dialogService.ShowAlertAsync($"Error opening stand alone payment dialog: {ex.Message}", "Error");
        }
    }

    /// <summary>
    /// Looks up a gift card by the entered number and redeems from it. When the card cannot cover
    /// the balance, its whole balance is used; otherwise the user chooses an amount, and any excess
    /// over the balance becomes tip. FinalBalanceDue is used, so a pending promo lowers what the
    /// card needs to cover.
    /// </summary>
    [RelayCommand]
    private async Task GiftCardPayment()
    {
        if(Order.BalanceDue <= 0.01m)
        {
            await _dialogService.ShowAlertAsync("No balance due...", "Hit OK to continue");
            await _navigationService.GoBackAsync(true);
            return;
        }

        string? cardNumber = await _dialogService.ShowInputAsync(
            "Enter gift card number", "Gift Card Payment", "", "OK", "Cancel");

        if(string.IsNullOrEmpty(cardNumber))
            return;

        // From here on IsBusy is cleared by hand on every exit, because this method has no finally
        // block.
        IsBusy = true;
        Message = "Checking gift card...";

        GiftCardDto? giftCard;
        try
        {
            giftCard = await _giftCardService.GetByCodeAsync(cardNumber);
        }
        catch (Exception ex)
        {
            IsBusy = false;
            Message = string.Empty;
            await _dialogService.ShowAlertAsync($"Error checking gift card: {ex.Message}", "Error");
            return;
        }
        if (giftCard == null)
        {
            IsBusy = false;
            Message = "Gift Card " + cardNumber + " not found";
            return;
        }

        // After confirmation, a card holding less than the balance is drained in full with no tip.
        // A card with a zero balance is then refused by ProcessGiftCardPaymentAsync.
        if(giftCard.CurrentBalance < FinalBalanceDue)
        {
            IsBusy = false;
            Message = $"Gift card {giftCard.CardNumber} has insufficient balance ({giftCard.CurrentBalance:c})";
            if (!await _dialogService.ShowConfirmationAsync($"Gift card {giftCard.CardNumber} has balance {giftCard.CurrentBalance:c}",
                                                "Do you want to proceed ?", "OK", "Cancel"))
                                                    return;

            // Redeem all gift card balance and make rest by cash or card
            await ProcessGiftCardPaymentAsync(giftCard, giftCard.CurrentBalance, 0);
            // Shown after ProcessGiftCardPaymentAsync returns, so it follows any alert that
            // HandlePaymentCompletionAsync raised during that call.
            await _dialogService.ShowAlertAsync("Partially Paid. Please make additional payment", "Addtional Payment Required");
            return;
        }
        else
        {
            IsBusy = false;
            Message = $"Current Gift Card {giftCard.CardNumber} balance is {giftCard.CurrentBalance:c}";
            // Allow customer to enter amount to be redeemed from the present gift card
            string? amountString = await _dialogService.ShowInputAsync($"Gift card {giftCard.CardNumber} balance is {giftCard.CurrentBalance:c}", "Enter amount to redeem",
                (FinalBalanceDue + TipAmount).ToString(), "OK", "Cancel");
            
            if (string.IsNullOrEmpty(amountString))
                return;
            
            // Parse the entered amount manually
            if (!decimal.TryParse(amountString, out decimal redeemAmount))
            {
                // An unparsable amount ends the command silently, with no alert.
                return;
            }
            
            // Check if the redeem amount exceeds the balance due (less a pending promo discount)
            if (redeemAmount > FinalBalanceDue)
            {
                IsBusy = false;
                // Worked case: a balance of 40.00 and an entry of 45.00 become 40.00 toward the
                // order and 5.00 as tip, once the user confirms.
                decimal paidAmount = FinalBalanceDue;
                decimal tipAmount = redeemAmount - FinalBalanceDue;
                
                Message = $"Amount {redeemAmount:c} is greater than balance due {FinalBalanceDue:c}.\nDo you want to use {paidAmount:c} for balance and {tipAmount:c} for tip?";
                
                if (!await _dialogService.ShowConfirmationAsync(
                    $"Amount {redeemAmount:c} is greater than balance due {FinalBalanceDue:c}.\nDo you want to use {paidAmount:c} for balance and {tipAmount:c} for tip?",
                    "Do you want to proceed ?", "OK", "Cancel"))
                    return;
                
                await ProcessGiftCardPaymentAsync(giftCard, paidAmount, tipAmount);
                return;
            }
            else
            {
                await ProcessGiftCardPaymentAsync(giftCard, redeemAmount, 0);
            }
        }

    }

    /// <summary>
    /// Debits the card first, then records the order payment. If recording fails or throws, the
    /// same transaction object is sent again with a positive amount to put the value back. Worked
    /// case: a 40.00 base and 5.00 tip debit -45.00 and, on failure, credit 45.00.
    /// </summary>
    private async Task ProcessGiftCardPaymentAsync(GiftCardDto giftCard, decimal baseAmount, decimal tipAmount)
    {
        // Zero and negative bases are refused before the card is touched; this is what stops a
        // card that has no balance.
        if (baseAmount <= 0)
        {
            await _dialogService.ShowAlertAsync("Amount must be greater than zero", "Error");
            return;
        }

        try
        {
            IsBusy = true;
            Message = "Processing gift card payment...";

            // Process gift card transaction
            var giftCardTransaction = new GiftCardTransactionDto
            {
                Amount = -(baseAmount + tipAmount), // Negative for redemption
                GiftCardRefType = "Sale",
                GiftCardTransType = "Redeem",
                RefId = Order.Id,
                Ref = Order.OrderNumber,
                Time = DateTime.Now,
                RegisterName = string.Empty,
                CashierId = 0,
                CashierName = string.Empty
            };

            // A false result means the card was not debited, so no payment is attempted.
            var gcTrxResult = await _giftCardService.AddTransactionAsync(giftCard.Id, giftCardTransaction);

            if (!gcTrxResult)
            {
                await _dialogService.ShowAlertAsync("Error processing gift card payment", "Error");
                IsBusy = false;
                Message = string.Empty;
                return;
            }

            PaymentDto payment = new PaymentDto
            {
                PaymentType = "Redeem",
                PaymentMethod = "GiftCard",
                BaseAmount = baseAmount,
                Tip = tipAmount,
                AuthorizedAmount = baseAmount + tipAmount,
                SaleOrderId = Order.Id,
                OrderNumber = Order.OrderNumber,
                GiftCardAccount = giftCard.CardNumber
            };

            int result = 0;
            try
            {
                result = await _paymentService.AddPaymentToOrderAsync(Order.Id, payment);
            }
            finally
            {
                // The amount taken off the card above is put back when no payment was recorded for it.
                if (result <= 0)
                {
                    giftCardTransaction.Amount = baseAmount + tipAmount;
                    await _giftCardService.AddTransactionAsync(giftCard.Id, giftCardTransaction);
                }
            }

            if (result > 0)
            {
                // Print receipt using SalonPrintService
                try
                {
                    var printSuccess = await _printService.PrintNonCreditCardPaymentAsync(
                        Order, payment,
                        printerSetting.IpAddress, printerSetting.Port, 5000);

                    if (!printSuccess)
                    {
                        await _dialogService.ShowAlertAsync("Payment success!. Error printing receipt", "Printing Error");
                    }
                    else
                    {
                        await _dialogService.ShowToastAsync("Payment complete!", CommunityToolkit.Maui.Core.ToastDuration.Short);
                    }
                }
                catch (TimeoutException)
                {
                    await _dialogService.ShowAlertAsync("Payment success! Printer connection timeout. Unable to print receipt.", "Printer Timeout");
                }
                catch (Exception printEx)
                {
                    await _dialogService.ShowAlertAsync($"Payment success! Error printing receipt: {printEx.Message}", "Printing Error");
                }
                
                // Refresh order
                var updatedOrder = await _orderService.GetOrderByIdAsync(Order.Id);
                if (updatedOrder != null)
                {
                    Order = updatedOrder;
                    PaymentAmount = Order.BalanceDue;
                }
                await HandlePaymentCompletionAsync("Gift card payment successful!");
            }
            else
            {
                await _dialogService.ShowAlertAsync("Error processing payment", "Error");
            }
        }
        catch (Exception ex)
        {
            await _dialogService.ShowAlertAsync($"Error processing payment: {ex.Message}", "Error");
        }
        finally
        {
            IsBusy = false;
            Message = string.Empty;
        }
    }

    /// <summary>
    /// Removes a recorded payment after confirmation. The local list entry is dropped only when the
    /// service reports success. The reload that follows then rebuilds the list through
    /// OnOrderChanged.
    /// </summary>
    [RelayCommand]
    private async Task RemovePayment(PaymentDto payment)
    {
        if (await _dialogService.ShowConfirmationAsync("Are you sure you want to remove this payment?", "Confirm Remove", "OK", "Cancel"))
        {
            try
            {
                if (await _paymentService.RemovePaymentAsync(payment.Id))
                {
                    Payments.Remove(payment);
                    // Refresh order
                    var updatedOrder = await _orderService.GetOrderByIdAsync(Order.Id);
                    if (updatedOrder != null)
                    {
                        Order = updatedOrder;
                    }
                }
            }
            catch (Exception ex)
            {
                await _dialogService.ShowAlertAsync($"Error removing payment: {ex.Message}", "Error");
            }
        }
    }

    /// <summary>
    /// Records nothing itself. It packages the order and amounts into a payment request and
    /// navigates to the credit card page, passing the request as a navigation parameter.
    /// </summary>
    [RelayCommand]
    private async Task NavigateToCreditCard()
    {
        if(Order.BalanceDue <= 0.01m)
        {
            await _dialogService.ShowAlertAsync("No balance due", "Hit OK to continue");
            await _navigationService.GoBackAsync(true);
            return;
        }

        // A zero or negative entered amount falls back to the full balance due, for example after
        // the entry is cleared. The tip is passed as entered.
        var paymentRequest = new Models.PaymentRequestDto
        {
            OrderId = Order.Id,
            OrderNumber = Order.OrderNumber,
            ReferenceNumber = Order.OrderNumber ?? "",
            BaseAmount = PaymentAmount > 0 ? PaymentAmount : Order.BalanceDue,
            TipAmount = TipAmount,
            SaleOrderItems = Order.SaleOrderItems
        };
        // Navigate to credit card payment page with the order data
        var parameters = new Dictionary<string, object>
        {
            { "PaymentRequest", paymentRequest }
        };

        // Check current route to determine navigation method
        var currentRoute = _navigationService.GetRoute();
        // The target route depends on the current route. Under the order list or order page paths
        // it is an absolute route rooted at that page; in any other case it is a relative route
        // from the current location.
        string navigationRoute;
        
        // If we're within a tab navigation context (contains "/" in route), use absolute routing
        if (currentRoute.Contains("OrderListPage/PaymentPage"))
        {
            navigationRoute = "///OrderListPage/PaymentPage/CreditCardPaymentPage";
        }
        else if (currentRoute.Contains("OrderPage/PaymentPage"))
        {
            navigationRoute = "///OrderPage/PaymentPage/CreditCardPaymentPage";
        }
        else
        {
            navigationRoute = "CreditCardPaymentPage";
        }
            
        await _navigationService.NavigateToAsync(navigationRoute, parameters);
    }
}
