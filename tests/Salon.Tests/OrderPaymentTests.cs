/*
 * Hosts the backend in process on a real loopback port, points the app's ApiBaseUrl preference at
 * it, and starts the app from an emptied app data directory. Salon.Do then replays scripted lines
 * and waits for the app's loop to go quiet after each one. OrderPaymentTests adds a receipt
 * printer listener that writes every job it receives to a temp folder, and it stores settings
 * through the backend's Setting/Save endpoint. It drives the order and payment pages, then checks
 * the outcome in four places: orders reread through the app's IOrderService, printed bytes, the
 * backend Store, and the rendered screen. A test that stores settings before calling Start has
 * them in place as the app starts. Other tests store them after Start.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json.Nodes;
using BackendApi;
using Devices;
using MauiHost;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Logging;
using Prinozo.DataModels.Dto;
using Prinozo.POS.Salon.Models;
using Prinozo.POS.Salon.Pages;
using Prinozo.POS.Salon.Services;
using Prinozo.POS.Salon.ViewModels;
using Xunit;

namespace Salon.Tests;

/// <summary>
/// Every salon test's fixture: a fresh backend stand-in on a free loopback port (the app reaches it over HTTP, as when
/// run), without the seed's newer version, so no update offer (S18) covers the pages; Start starts the salon through its
/// own MauiProgram in the host stand-in, with the preferences set on Screen before, on a device with no saved files.
/// </summary>
public sealed class Salon : IDisposable
{
    private readonly WebApplicationFactory<Program> _api;
    /// <summary>
    /// A temp folder handed to the backend as its "downloads" setting.
    /// </summary>
    public string Downloads { get; } = Directory.CreateTempSubdirectory("salon-downloads-").FullName;
    /// <summary>
    /// RunUntilQuiet uses this as the idle span after which the loop counts as settled.
    /// </summary>
    public Screen Screen { get; } = new() { Quiet = TimeSpan.FromMilliseconds(150) };
    public HttpClient Backend { get; }
    /// <summary>
    /// Resolved from the backend's own services. Callers lock the Store object before reading or
    /// changing its collections.
    /// </summary>
    public Store Store => _api.Services.GetRequiredService<Store>();

    public Salon()
    {
        _api = new WebApplicationFactory<Program>().WithWebHostBuilder(web => web.UseSetting("downloads", Downloads).ConfigureLogging(l => l.ClearProviders()));
        // Port 0 lets the OS pick a free port. The server is started before CreateClient, so the
        // client's BaseAddress carries the real port.
        _api.UseKestrel(options => options.Listen(IPAddress.Loopback, 0));
        _api.StartServer();
        Backend = _api.CreateClient();
        // Removing adminAppVersion drops the newer version from the seed.
        lock (Store) Store["adminAppVersion"].Clear();
        // Set before Start, so the app reads the backend's address when it builds.
        Screen.Preferences.Set("ApiBaseUrl", Backend.BaseAddress!.ToString());
    }

    public Salon Start()
    {
        // Removes the whole app data directory recursively, so Saved only finds files exported
        // during this test.
        Directory.Delete(new TempFileSystem().AppDataDirectory, true); // no cached months, no exports
        Screen.Start(Prinozo.POS.Salon.MauiProgram.CreateMauiApp);
        return this;
    }

    /// <summary>Each line as the host runs it ("wait N" too), then the screen shown (a shown section builds its page) and left to settle.</summary>
    public void Do(params string[] lines)
    {
        foreach (var line in lines)
        {
            // "wait 0.1" advances the loop by a tenth of a second. line[5..] strips the "wait "
            // prefix before parsing.
            if (line.StartsWith("wait ")) Screen.Loop.RunFor(TimeSpan.FromSeconds(double.Parse(line[5..])));
            else Assert.Null(Screen.Do(line));
            // The value is discarded. Only the getter's effect matters, and it must run before the
            // loop settles.
            _ = Screen.CurrentPage;
            // Settling after every line means the next line acts on the finished result of the
            // previous one.
            Screen.Loop.RunUntilQuiet(Screen.Quiet);
        }
    }

    public string Shown => Screen.Render();

    public T Service<T>() where T : notnull => Screen.Services.GetRequiredService<T>();

    /// <summary>
    /// Assert.IsType demands the exact type, so a page bound to a different model fails here.
    /// </summary>
    public T Model<T>() => Assert.IsType<T>(Screen.CurrentPage.BindingContext);

    /// <summary>Files the app saved (exports) on this device.</summary>
    public static string[] Saved(string pattern) => Directory.GetFiles(FileSystem.Current.AppDataDirectory, pattern);

    /// <summary>Waits for a call made off the app's UI thread (the test thread is that thread).</summary>
    public static T Off<T>(Func<Task<T>> call) => Task.Run(call).GetAwaiter().GetResult();

    /// <summary>
    /// The dummy 0 exists only so the lambda fits Off's Func&lt;Task&lt;T&gt;&gt; signature. Only
    /// the backend is disposed.
    /// </summary>
    public void Dispose() => Off(async () => { await _api.DisposeAsync(); return 0; }); // not on the app's loop, which no one runs now
}

/// <summary>S9-S12 and S21 against the salon, the receipt printer stand-in and the backend's settings, then the payment rules.</summary>
public sealed class OrderPaymentTests : IDisposable
{
    /// <summary>
    /// Not started here. Each test calls Start itself, so the printer setting stored in the
    /// constructor is already in place when the app starts.
    /// </summary>
    private readonly Salon _shop = new();
    private readonly string _printed = Directory.CreateTempSubdirectory("printed-").FullName;
    private readonly ReceiptPrinter _printer;

    public OrderPaymentTests()
    {
        // Port 0 makes the printer listen on a free port, which it then exposes as Port. Each
        // received job is written as a file into _printed.
        _printer = new ReceiptPrinter(0, _printed).Start();
        Setting("PrinterSetting", new PrinterSetting { IpAddress = "127.0.0.1", Port = _printer.Port, PrinterType = "Epson", Language = "en" });
    }

    public void Dispose() => _shop.Dispose();

    /// <summary>Stores a setting the way the app saves its own (Setting/Save).</summary>
    private void Setting(string name, object value) =>
        Salon.Off(() => _shop.Backend.PutAsJsonAsync("api/Setting/Save", new SettingDto { Name = name, Value = System.Text.Json.JsonSerializer.Serialize(value) })).EnsureSuccessStatusCode();

    /// <summary>
    /// Rereads the order through the app's own service, so the asserts see what the backend stored.
    /// </summary>
    private SaleOrderDto Order(int id) => Salon.Off(() => _shop.Service<IOrderService>().GetOrderByIdAsync(id))!;

    /// <summary>The printed jobs as text (ESC/POS bytes kept as Latin-1).</summary>
    private List<string> Jobs()
    {
        // Polls for at most 20 × 100 ms = 2 s until the first job appears, then waits 300 ms more
        // so that later jobs can land too.
        for (var i = 0; i < 20 && Directory.GetFiles(_printed).Length == 0; i++) Thread.Sleep(100);
        Thread.Sleep(300);
        // Files are ordered by name, and tests index jobs by that order. Latin-1 maps each byte to
        // one char, so control bytes compare as string escapes.
        return Directory.GetFiles(_printed).Order().Select(f => Encoding.Latin1.GetString(File.ReadAllBytes(f))).ToList();
    }

    /// <summary>S9's steps: Cora Evans (5552223333) with a haircut (35.00) and a hair colour (80.00), then Save order.</summary>
    private SaleOrderDto NewOrder()
    {
        // The two services give a balance of 35.00 + 80.00 = 115.00, which the payment tests below
        // start from.
        _shop.Do("type Customer phone = 5552223333", "tap Add service", "tap Haircut", "tap Anna Berg", "tap Add service", "tap Hair Colour", "tap Ben Carter", "tap Save order");
        return _shop.Model<PaymentViewModel>().Order!;
    }

    [Fact]
    public void S9_order_finds_the_customer_lists_items_changes_a_price_and_goes_to_payment()
    {
        _shop.Start();
        // A dashed, one-digit-short number must still find Cora Evans once the first match is
        // picked.
        _shop.Do("type Customer phone = 555-222-333", "pick 1 1");
        Assert.Contains("[Customer name: Cora Evans]", _shop.Shown);
        // The second row's price becomes 25 and the third row is deleted, leaving 35 + 25 = 60.00.
        _shop.Do("tap Add service", "tap Haircut", "tap Anna Berg", "tap Add service", "tap Manicure", "tap Ben Carter",
            "tap Add service", "tap Pedicure", "tap Ben Carter", "tap Change price @2", "type 25", "tap Delete @3");
        Assert.Contains("Total: $60.00", _shop.Shown);

        _shop.Do("tap Save order");

        var order = Order(_shop.Model<PaymentViewModel>().Order!.Id);
        Assert.Equal((3, "Cora Evans", 60m), (order.CustomerId, order.CustomerName, order.BalanceDue));
        Assert.Equal(new[] { "Haircut 35.00 Anna Berg", "Manicure 25.00 Ben Carter" }, order.SaleOrderItems.Select(i => $"{i.ProductName} {i.Price:0.00} {i.TechUserName}"));
    }

    [Fact]
    public void S10_cash_opens_the_drawer_card_is_approved_by_the_terminal_and_the_receipts_print()
    {
        _shop.Start();
        var order = NewOrder();

        // Amounts are typed in cents. Cash takes 20.00 of the 115.00, and the card charges 95.00
        // plus a 5.00 tip, which is approved as $100.00 and clears the balance.
        _shop.Do("type Amount = 2000", "tap Cash", "tap OK", "type Amount = 9500", "type Tip = 500", "tap Credit card", "tap Charge card");
        Assert.Contains("Approved $100.00", _shop.Shown);
        _shop.Do("tap OK");
        Assert.Contains("Would you like to print a customer receipt?", _shop.Shown);   // the card sale completed the order
        _shop.Do("tap Cancel");

        order = Order(order.Id);
        Assert.Equal((0m, 5m, "Paid"), (order.BalanceDue, order.Tips, order.Status));
        // AuthorizedAmount for the card includes the tip, hence 100 rather than 95.
        Assert.Equal(new[] { "Cash 20", "CreditCard 100" }, order.Payments.Select(p => $"{p.PaymentMethod} {p.AuthorizedAmount:0}"));
        var jobs = Jobs();
        // The cash payment prints the drawer kick first, and the receipt follows as the second
        // job.
        Assert.Equal("\x1Bp\0\x32\x32", jobs[0]);                 // cash drawer kick
        Assert.Contains("Total: $100.00", jobs[1]);
    }

    [Fact]
    public void S10_promo_and_card_on_a_valor_terminal_complete_the_order_with_the_customer_receipt()
    {
        _shop.Start();
        var valor = new ValorTerminal(0).Start();
        // Stored after Start, pointing the payment setting at the Valor listener's free port.
        Setting("PaymentSetting", new PaymentSetting { TerminalType = "ValorPay", IpAddress = "127.0.0.1", Port = valor.Port, RegisterId = "V1" });
        var order = NewOrder();

        // FIVEOFF takes 5.00 off, so the card charges 115 - 5 = 110. The terminal's transaction
        // number is 1, and the promo row has none.
        _shop.Do("tap Promo code", "type Enter promo code = FIVEOFF", "tap Apply", "tap Credit card", "tap Charge card", "tap OK", "tap OK");

        // Completing the order returns the app to the order page.
        Assert.IsType<OrderPage>(_shop.Screen.CurrentPage);
        order = Order(order.Id);
        Assert.Equal((0m, "Paid"), (order.BalanceDue, order.Status));
        Assert.Equal(new[] { "CreditCard 110 1", "PromoCode 5 " }, order.Payments.Select(p => $"{p.PaymentMethod} {p.AuthorizedAmount:0} {p.TransNum}"));
        // Validating the same code again fails once it has been redeemed with this order.
        Assert.False(Salon.Off(() => _shop.Service<IPromoCodeService>().ValidatePromoCodeAsync("FIVEOFF", 80)).IsValid);   // redeemed
        // The customer receipt is the last job printed.
        var receipt = Jobs()[^1];
        Assert.Contains("Demo Salon", receipt);
        Assert.Contains("Payment Method: CreditCard", receipt);
        Assert.Contains("Payment Method: PromoCode", receipt);
    }

    [Fact]
    public void S11_printer_scan_saves_the_printer_that_printing_reads()
    {
        _shop.Start();
        _shop.Screen.Preferences.Set("PrinterScanPort", _printer.Port);
        // Storing port 1 first means the port asserted below can only come from the scan's own
        // save.
        Setting("PrinterSetting", new PrinterSetting { IpAddress = "127.0.0.1", Port = 1, PrinterType = "Epson", Language = "en" });

        _shop.Do("go //PrinterScanPage", "tap Start Scan", "tap Yes, Scan", "tap Use This Printer", "tap Print Test Page", "tap OK", "tap Select", "tap Yes", "tap OK");

        var saved = Salon.Off(() => _shop.Service<ISettingService>().GetPrinterSettingsAsync());
        Assert.Equal(("127.0.0.1", _printer.Port, "en"), (saved.IpAddress, saved.Port, saved.Language));
        Assert.StartsWith("\x1B@TEST PAGE", Jobs()[0]);
        // Opening the drawer through the saved address must reach the listener.
        Assert.True(Salon.Off(() => _shop.Service<ISalonPrintService>().OpenCashDrawerAsync(saved.IpAddress, saved.Port)));
    }

    [Fact]
    public void S12_pax_scan_saves_the_chosen_terminal()
    {
        _shop.Start();
        // A PAX listener reporting serial PX7-4711. Its port goes into the preference the scan
        // reads.
        _shop.Screen.Preferences.Set("PaxScanPort", new PaxTerminal(0, "PX7-4711").Start().Port);

        // The one-second wait gives the scan time to find the listener and raise its alert.
        _shop.Do("go //PaxScanPage", "tap Start Scan", "tap Yes, Scan", "wait 1");
        Assert.Contains("--- alert: PAX Terminal Found: 127.0.0.1 ---", _shop.Shown);
        Assert.Contains("127.0.0.1 | S/N PX7-4711", _shop.Shown);
        _shop.Do("tap Use This Terminal", "tap Use", "tap Yes", "tap OK");

        var saved = Salon.Off(() => _shop.Service<ISettingService>().GetPaymentSettingsAsync());
        // The chosen terminal's serial number is stored as RegisterId.
        Assert.Equal(("PAX", "127.0.0.1", "PX7-4711"), (saved.TerminalType, saved.IpAddress, saved.RegisterId));
    }

    [Fact]
    public void S21_shift_payout_and_batch_reports_print()
    {
        _shop.Start();
        var print = _shop.Service<ISalonPrintService>();
        var spin = _shop.Service<PaymentServiceFactory>().Create("Dejavoo")!;
        // An eight-hour shift with one 35.00 haircut and a 5.00 tip. Commission is 0.5 × 35 =
        // 17.50.
        var shift = new ShiftReportDto
        {
            Shift = new ShiftDto { SignInTime = DateTime.UtcNow.AddHours(-8), SignOutTime = DateTime.UtcNow }, User = new UserDto { FullName = "Anna Berg" },
            ShiftDuration = TimeSpan.FromHours(8), Services = { new() { OrderNumber = "SO00001", ServiceName = "Haircut", Price = 35, Quantity = 1, Tip = 5 } },
            TotalServiceRevenue = 35, TotalTips = 5, CommissionRate = 0.5m, TotalCommission = 17.5m
        };
        // TotalRevenue is 17.50 commission + 5.00 tips = 22.50, the earnings figure the first
        // printed job must show.
        var days = new[] { new UserDailyRevenueDto { Date = DateTime.Today, ServiceCount = 1, ServiceRevenue = 35, Tips = 5, Commission = 17.5m, TotalRevenue = 22.5m } };

        Assert.True(Salon.Off(() => print.PrintShiftReportAsync(shift, "127.0.0.1", _printer.Port)));
        Assert.True(Salon.Off(() => print.PrintStaffPayoutReportAsync(new UserRevenueDto { UserName = "Anna Berg", CommissionRate = 0.5 }, days, DateTime.Today, DateTime.Today, "127.0.0.1", _printer.Port)));
        // The batch result comes from the client built for "Dejavoo", which Create is assumed to
        // return.
        var batch = Salon.Off(() => spin.BatchSettleAsync());
        Assert.True(Salon.Off(() => print.PrintBatchSettlementReportAsync(batch, "127.0.0.1", _printer.Port)));

        // Jobs arrive in print order: shift report, then staff payout, then batch settlement.
        var jobs = Jobs();
        Assert.Contains("TOTAL EARNINGS: $22.50", jobs[0]);
        Assert.Contains("Staff: Anna Berg", jobs[1]);
        Assert.Contains(": Batch closed", jobs[2]);
    }

    [Fact]
    public void Reward_points_pay_a_dollar_per_hundred_points_in_steps_of_500()
    {
        _shop.Start();
        var order = NewOrder();
        // Polls up to 50 × 0.1 s = 5 s until the payment page has loaded the customer's points.
        for (var i = 0; i < 50 && !_shop.Model<PaymentViewModel>().IsRewardPointsAvailable; i++) _shop.Do("wait 0.1"); // the page looks the points up as it opens

        // 700 is not a multiple of 500, so the entry is refused.
        _shop.Do("tap Reward points", "type 700");
        Assert.Contains("Points must be in multiples of 500", _shop.Shown);
        _shop.Do("tap OK", "tap Reward points");
        Assert.Contains("[answer: 1,000]", _shop.Shown);   // 1,250 points: the most in steps of 500
        _shop.Do("tap OK", "tap OK");

        // 1,000 points are worth 10.00, so 115 - 10 = 105 is still due and 1,250 - 1,000 = 250
        // points are left.
        Assert.Equal(105m, Order(order.Id).BalanceDue);
        Assert.Equal(250m, Salon.Off(() => _shop.Service<ICustomerService>().GetCustomerByIdAsync(3))!.CurrentRewardPoints);
    }

    [Fact]
    public void Points_above_the_balance_pay_only_the_value_of_the_points_taken()
    {
        _shop.Start();
        var order = NewOrder();
        for (var i = 0; i < 50 && !_shop.Model<PaymentViewModel>().IsRewardPointsAvailable; i++) _shop.Do("wait 0.1");

        _shop.Do("type Amount = 10766", "tap Cash", "tap OK", "tap Reward points", "type 1000");   // 7.34 left; 1,000 points are worth 10.00
        Assert.Contains("Only $5.00 worth of points will be used.", _shop.Shown);
        _shop.Do("tap OK", "tap OK");

        // Only whole steps of 500 count, so 7.34 - 5.00 = 2.34 stays due and 1,250 - 500 = 750
        // points remain.
        Assert.Equal(2.34m, Order(order.Id).BalanceDue);   // 500 points taken, worth 5.00
        Assert.Equal(750m, Salon.Off(() => _shop.Service<ICustomerService>().GetCustomerByIdAsync(3))!.CurrentRewardPoints);
    }

    [Fact]
    public void Discount_needs_the_manager_passcode_when_one_is_set()
    {
        _shop.Start();
        // Stored after Start. It sets 2468 as the Manager passcode.
        Setting("PermissionSetting", new PermissionSetting { PassCodes = { ["Manager"] = "2468" } });
        var order = NewOrder();

        // A 15.00 discount with the wrong code 1111 must be refused and record no payment.
        _shop.Do("type Amount = 1500", "tap Discount", "type 1111");
        Assert.Contains("Invalid authorization code", _shop.Shown);
        _shop.Do("tap OK");
        Assert.Empty(Order(order.Id).Payments);

        _shop.Do("tap Discount", "type 2468", "tap OK");
        // With the right code, the 15.00 discount is applied: 115 - 15 = 100.
        Assert.Equal(100m, Order(order.Id).BalanceDue);
    }

    [Fact]
    public void Promo_discount_is_recorded_with_the_payment_that_completes_the_order()
    {
        _shop.Start();
        var order = NewOrder();

        _shop.Do("tap Promo code", "type Enter promo code = SAVE10", "tap Apply");
        // SAVE10 removes 11.50, which is 10% of 115.00, leaving 103.50.
        Assert.Contains("Balance due: $103.50", _shop.Shown);
        // With no amount typed, cash pays the shown balance. Cancel dismisses the next prompt.
        _shop.Do("tap Cash", "tap Cancel");

        Assert.Equal(new[] { "Cash 103.50", "PromoCode 11.50" }, Order(order.Id).Payments.Select(p => $"{p.PaymentMethod} {p.BaseAmount:0.00}"));
    }

    [Fact]
    public void Gift_card_pays_the_balance_left_after_the_promo_discount()
    {
        _shop.Start();
        var order = NewOrder();

        // Cash 62.00 leaves 53.00, and FIVEOFF takes that down to 48.00.
        _shop.Do("type Amount = 6200", "tap Cash", "tap OK", "tap Promo code", "type Enter promo code = FIVEOFF", "tap Apply");
        Assert.Contains("Balance due: $48.00", _shop.Shown);
        _shop.Do("tap Gift card", "type GC1001", "tap OK", "tap Cancel");   // card GC1001 holds 50.00; the amount offered is taken

        order = Order(order.Id);
        // The payments show the card paying only the 48.00 still due, not its whole 50.00, which
        // clears the balance.
        Assert.Equal(new[] { "Cash 62.00", "GiftCard 48.00", "PromoCode 5.00" }, order.Payments.Select(p => $"{p.PaymentMethod} {p.BaseAmount:0.00}"));
        Assert.Equal(0m, order.BalanceDue);
    }

    [Fact]
    public void A_gift_card_debit_goes_back_on_the_card_when_the_order_takes_no_payment()
    {
        _shop.Start();
        NewOrder();
        lock (_shop.Store) _shop.Store["orders"].Clear();   // closed at another till meanwhile: Payment/Add answers 404

        // Without a change, the card would be debited 50.00 toward the 115.00 due.
        _shop.Do("tap Gift card", "type GC1001", "tap OK", "tap OK");   // card GC1001 holds 50.00 of the 115.00 due

        // A balance of 50.00 shows that the debit was put back when the payment could not be added
        // to the order.
        lock (_shop.Store) Assert.Equal(50m, (decimal)_shop.Store["orderGiftCards"].OfType<JsonObject>().Single(g => (string?)g["cardNumber"] == "GC1001")["currentBalance"]!);
    }

    [Fact]
    public void Terminal_declines_leave_the_order_unpaid()
    {
        _shop.Start();
        // A PAX terminal type with no address stored. The charge is declined with the message
        // checked below, and no payment is added.
        Setting("PaymentSetting", new PaymentSetting { TerminalType = "PAX" });
        var order = NewOrder();

        _shop.Do("tap Credit card", "tap Charge card", "tap OK");

        Assert.Contains("Declined: No PAX payment client in this app", _shop.Shown);
        Assert.Empty(Order(order.Id).Payments);
    }
}
