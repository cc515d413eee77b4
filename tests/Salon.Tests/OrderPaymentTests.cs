using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text;
using CommunityToolkit.Maui.Views;
using Devices;
using MauiHost;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Prinozo.DataModels.Dto;
using Prinozo.POS.Salon.Models;
using Prinozo.POS.Salon.Pages;
using Prinozo.POS.Salon.Services;
using Prinozo.POS.Salon.ViewModels;
using Xunit;

namespace Salon.Tests;

/// <summary>
/// The salon in the host stand-in against a fresh backend stand-in and the device stand-ins (printer, Valor, PAX).
/// </summary>
public sealed class Shop : IDisposable
{
    private readonly WebApplicationFactory<Program> _api;
    public string Printed { get; } = Directory.CreateTempSubdirectory("printed-").FullName;
    public ReceiptPrinter Printer { get; }
    public ValorTerminal Valor { get; } = new ValorTerminal(0).Start();
    public Screen Screen { get; } = new() { Quiet = TimeSpan.FromMilliseconds(150) };
    public HttpClient Backend { get; }

    public Shop(params string[] preferences)
    {
        var address = $"http://127.0.0.1:{FreePort()}/";
        _api = new WebApplicationFactory<Program>().WithWebHostBuilder(web => web.UseSetting("urls", address).ConfigureLogging(l => l.ClearProviders()));
        _api.UseKestrel();
        _api.StartServer();
        Backend = new HttpClient { BaseAddress = new Uri(address) };
        Printer = new ReceiptPrinter(0, Printed).Start();
        Setting("PrinterSetting", new PrinterSetting { IpAddress = "127.0.0.1", Port = Printer.Port, PrinterType = "Epson", Language = "en" });
        PopupExtensions.OpenPopups.Clear();
        Screen.Preferences.Set("ApiBaseUrl", address);
        foreach (var setting in preferences.Select(p => p.Split('=')))
            Screen.Preferences.Set(setting[0], setting[1]);
        Screen.Start(Prinozo.POS.Salon.MauiProgram.CreateMauiApp);
        Screen.Loop.RunUntilQuiet(Screen.Quiet);
        if (Screen.Render().Contains("New Version Available")) Do("tap Cancel"); // the seed's newer version (S18)
    }

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>Stores a setting the way the app saves its own (Setting/Save).</summary>
    public void Setting(string name, object value) =>
        Off(() => Backend.PutAsJsonAsync("api/Setting/Save", new SettingDto { Name = name, Value = System.Text.Json.JsonSerializer.Serialize(value) })).EnsureSuccessStatusCode();

    public void Do(params string[] lines)
    {
        foreach (var line in lines)
            if (line.StartsWith("wait ")) Screen.Loop.RunFor(TimeSpan.FromSeconds(double.Parse(line[5..])));
            else Assert.Null(Screen.Do(line));
    }

    public string Shown => Screen.Render();

    public T Service<T>() where T : notnull => Screen.Services.GetRequiredService<T>();

    /// <summary>Waits for a call made off the app's UI thread (the test thread is that thread).</summary>
    public static T Off<T>(Func<Task<T>> call) => Task.Run(call).GetAwaiter().GetResult();

    public SaleOrderDto Order(int id) => Off(() => Service<IOrderService>().GetOrderByIdAsync(id))!;

    /// <summary>The printed jobs as text (ESC/POS bytes kept as Latin-1).</summary>
    public List<string> Jobs()
    {
        for (var i = 0; i < 20 && Directory.GetFiles(Printed).Length == 0; i++) Thread.Sleep(100);
        Thread.Sleep(300);
        return Directory.GetFiles(Printed).Order().Select(f => Encoding.Latin1.GetString(File.ReadAllBytes(f))).ToList();
    }

    /// <summary>S9's steps: Cora Evans (5552223333) with a haircut (35.00) and a hair colour (80.00), then Save order.</summary>
    public SaleOrderDto NewOrder()
    {
        Do("type Customer phone = 5552223333", "tap Add service", "tap Haircut", "tap Anna Berg", "tap Add service", "tap Hair Colour", "tap Ben Carter", "tap Save order");
        return ((PaymentViewModel)Assert.IsType<PaymentPage>(Screen.CurrentPage).BindingContext).Order!;
    }

    public void Dispose() => Off(async () => { await _api.DisposeAsync(); return 0; }); // not on the app's loop, which no one runs now
}

public class OrderPaymentTests
{
    [Fact]
    public void S9_order_finds_the_customer_lists_items_changes_a_price_and_goes_to_payment()
    {
        using var shop = new Shop();
        shop.Do("type Customer phone = 555-222-333", "pick 1 1");
        Assert.Contains("[Customer name: Cora Evans]", shop.Shown);
        shop.Do("tap Add service", "tap Haircut", "tap Anna Berg", "tap Add service", "tap Manicure", "tap Ben Carter",
            "tap Add service", "tap Pedicure", "tap Ben Carter", "tap Change price @2", "type 25", "tap Delete @3");
        Assert.Contains("Total: $60.00", shop.Shown);

        shop.Do("tap Save order");

        var order = shop.Order(((PaymentViewModel)Assert.IsType<PaymentPage>(shop.Screen.CurrentPage).BindingContext).Order!.Id);
        Assert.Equal((3, "Cora Evans", 60m), (order.CustomerId, order.CustomerName, order.BalanceDue));
        Assert.Equal(new[] { "Haircut 35.00 Anna Berg", "Manicure 25.00 Ben Carter" }, order.SaleOrderItems.Select(i => $"{i.ProductName} {i.Price:0.00} {i.TechUserName}"));
    }

    [Fact]
    public void S10_cash_opens_the_drawer_card_is_approved_by_the_terminal_and_the_receipts_print()
    {
        using var shop = new Shop();
        var order = shop.NewOrder();

        shop.Do("type Amount = 2000", "tap Cash", "tap OK", "type Amount = 9500", "type Tip = 500", "tap Credit card", "tap Charge card");
        Assert.Contains("Approved $100.00 (VISA 1111", shop.Shown);
        shop.Do("tap OK");
        Assert.Contains("Would you like to print a customer receipt?", shop.Shown);   // the card sale completed the order
        shop.Do("tap Cancel");

        order = shop.Order(order.Id);
        Assert.Equal((0m, 5m, "Paid"), (order.BalanceDue, order.Tips, order.Status));
        Assert.Equal(new[] { "Cash 20", "CreditCard 100" }, order.Payments.Select(p => $"{p.PaymentMethod} {p.AuthorizedAmount:0}"));
        var jobs = shop.Jobs();
        Assert.Equal("\x1Bp\0\x32\x32", jobs[0]);                 // cash drawer kick
        Assert.Contains("Card: VISA **** 1111", jobs[1]);
        Assert.Contains("Total: $100.00", jobs[1]);
    }

    [Fact]
    public void S10_promo_and_card_on_a_valor_terminal_complete_the_order_with_the_customer_receipt()
    {
        using var shop = new Shop();
        shop.Setting("PaymentSetting", new PaymentSetting { TerminalType = "ValorPay", IpAddress = "127.0.0.1", Port = shop.Valor.Port, RegisterId = "V1" });
        var order = shop.NewOrder();

        shop.Do("tap Promo code", "type Enter promo code = FIVEOFF", "tap Apply", "tap Credit card", "tap Charge card", "tap OK", "tap OK");

        Assert.IsType<OrderPage>(shop.Screen.CurrentPage);
        order = shop.Order(order.Id);
        Assert.Equal((0m, "Paid"), (order.BalanceDue, order.Status));
        Assert.Equal(new[] { "CreditCard 110 1", "PromoCode 5 " }, order.Payments.Select(p => $"{p.PaymentMethod} {p.AuthorizedAmount:0} {p.TransNum}"));
        Assert.False(Shop.Off(() => shop.Service<IPromoCodeService>().ValidatePromoCodeAsync("FIVEOFF", 80)).IsValid);   // redeemed
        var receipt = shop.Jobs()[^1];
        Assert.Contains("Demo Salon", receipt);
        Assert.Contains("Payment Method: CreditCard", receipt);
        Assert.Contains("Payment Method: PromoCode", receipt);
    }

    [Fact]
    public void S11_printer_scan_saves_the_printer_that_printing_reads()
    {
        using var shop = new Shop("PrinterScanHosts=127.0.0.1");
        shop.Screen.Preferences.Set("PrinterScanPort", shop.Printer.Port);
        shop.Setting("PrinterSetting", new PrinterSetting { IpAddress = "127.0.0.1", Port = 1, PrinterType = "Epson", Language = "en" });

        shop.Do("go //PrinterScanPage", "tap Start Scan", "tap Yes, Scan", "tap Use This Printer", "tap Print Test Page", "tap OK", "tap Select", "tap Yes", "tap OK");

        var saved = Shop.Off(() => shop.Service<ISettingService>().GetPrinterSettingsAsync());
        Assert.Equal(("127.0.0.1", shop.Printer.Port, "en"), (saved.IpAddress, saved.Port, saved.Language));
        Assert.StartsWith("\x1B@TEST PAGE", shop.Jobs()[0]);
        Assert.True(Shop.Off(() => shop.Service<ISalonPrintService>().OpenCashDrawerAsync(saved.IpAddress, saved.Port)));
    }

    [Fact]
    public void S12_pax_scan_saves_the_chosen_terminal()
    {
        var port = Shop.FreePort();
        new PaxTerminal(port, "PX7-4711").Start();
        using var shop = new Shop("PaxScanHosts=127.0.0.1", $"PaxScanPort={port}");

        shop.Do("go //PaxScanPage", "tap Start Scan", "tap Yes, Scan", "wait 1");
        Assert.Contains("--- alert: PAX Terminal Found: 127.0.0.1 ---", shop.Shown);
        Assert.Contains("127.0.0.1 | S/N PX7-4711", shop.Shown);
        shop.Do("tap Use This Terminal", "tap Use", "tap Yes", "tap OK");

        var saved = Shop.Off(() => shop.Service<ISettingService>().GetPaymentSettingsAsync());
        Assert.Equal(("PAX", "127.0.0.1", "PX7-4711"), (saved.TerminalType, saved.IpAddress, saved.RegisterId));
    }

    [Fact]
    public void S21_shift_payout_and_batch_reports_print()
    {
        using var shop = new Shop();
        var print = shop.Service<ISalonPrintService>();
        var spin = shop.Service<PaymentServiceFactory>().Create("Dejavoo")!;
        var shift = new ShiftReportDto
        {
            Shift = new ShiftDto { SignInTime = DateTime.UtcNow.AddHours(-8), SignOutTime = DateTime.UtcNow }, User = new UserDto { FullName = "Anna Berg" },
            ShiftDuration = TimeSpan.FromHours(8), Services = { new() { OrderNumber = "SO00001", ServiceName = "Haircut", Price = 35, Quantity = 1, Tip = 5 } },
            TotalServiceRevenue = 35, TotalTips = 5, CommissionRate = 0.5m, TotalCommission = 17.5m
        };
        var days = new[] { new UserDailyRevenueDto { Date = DateTime.Today, ServiceCount = 1, ServiceRevenue = 35, Tips = 5, Commission = 17.5m, TotalRevenue = 22.5m } };

        Assert.True(Shop.Off(() => print.PrintShiftReportAsync(shift, "127.0.0.1", shop.Printer.Port)));
        Assert.True(Shop.Off(() => print.PrintStaffPayoutReportAsync(new UserRevenueDto { UserName = "Anna Berg", CommissionRate = 0.5 }, days, DateTime.Today, DateTime.Today, "127.0.0.1", shop.Printer.Port)));
        var batch = Shop.Off(() => spin.BatchSettleAsync());
        Assert.True(Shop.Off(() => print.PrintBatchSettlementReportAsync(batch, "127.0.0.1", shop.Printer.Port)));

        var jobs = shop.Jobs();
        Assert.Contains("TOTAL EARNINGS: $22.50", jobs[0]);
        Assert.Contains("Staff: Anna Berg", jobs[1]);
        Assert.Contains(": Batch closed", jobs[2]);
    }

    [Fact]
    public void Balance_due_follows_each_payment_and_its_removal()
    {
        using var shop = new Shop();
        var order = shop.NewOrder();
        var payments = shop.Service<PaymentServiceFactory>().Create("PAX")!;

        var cash = Shop.Off(() => payments.AddPaymentToOrderAsync(order.Id, new PaymentDto { PaymentMethod = "Cash", BaseAmount = 100, Tip = 3 }));
        Assert.Equal((15m, 3m, false), (shop.Order(order.Id).BalanceDue, shop.Order(order.Id).Tips, shop.Order(order.Id).Paid));
        Shop.Off(() => payments.AddPaymentToOrderAsync(order.Id, new PaymentDto { PaymentMethod = "Discount", BaseAmount = 15 }));
        Assert.True(shop.Order(order.Id).Paid);
        Assert.True(Shop.Off(() => payments.RemovePaymentAsync(cash)));
        Assert.Equal((100m, "Open"), (shop.Order(order.Id).BalanceDue, shop.Order(order.Id).Status));
    }

    [Fact]
    public void Reward_points_pay_a_dollar_per_hundred_points_in_steps_of_500()
    {
        using var shop = new Shop();
        var order = shop.NewOrder();

        shop.Do("tap Reward points", "type 700");
        Assert.Contains("Points must be in multiples of 500", shop.Shown);
        shop.Do("tap OK", "tap Reward points");
        Assert.Contains("[answer: 1,000]", shop.Shown);   // 1,250 points: the most in steps of 500
        shop.Do("tap OK", "tap OK");

        Assert.Equal(105m, shop.Order(order.Id).BalanceDue);
        Assert.Equal(250m, Shop.Off(() => shop.Service<ICustomerService>().GetCustomerByIdAsync(3))!.CurrentRewardPoints);
    }

    [Fact]
    public void Discount_needs_the_manager_passcode_when_one_is_set()
    {
        using var shop = new Shop();
        shop.Setting("PermissionSetting", new PermissionSetting { PassCodes = { ["Manager"] = "2468" } });
        var order = shop.NewOrder();

        shop.Do("type Amount = 1500", "tap Discount", "type 1111");
        Assert.Contains("Invalid authorization code", shop.Shown);
        shop.Do("tap OK");
        Assert.Empty(shop.Order(order.Id).Payments);

        shop.Do("tap Discount", "type 2468", "tap OK");
        Assert.Equal(100m, shop.Order(order.Id).BalanceDue);
    }

    [Fact]
    public void Promo_codes_are_checked_for_existence_expiry_minimum_and_single_use()
    {
        using var shop = new Shop();
        var promo = shop.Service<IPromoCodeService>();
        string Check(string code, decimal amount) => Shop.Off(() => promo.ValidatePromoCodeAsync(code, amount)) is var r && r.IsValid ? $"{r.DiscountAmount:0.00}" : r.Message;

        Assert.Equal("Promo code not found", Check("NOPE", 80));
        Assert.Equal("Promo code has expired", Check("SPRING", 80));
        Assert.Equal("Order must be at least 20.00", Check("FIVEOFF", 15));
        Assert.Equal("5.00", Check("FIVEOFF", 80));
        Assert.Equal("8.00", Check("SAVE10", 80));
        Shop.Off(() => promo.RedeemPromoCodeAsync("SAVE10", 1, 80));
        Assert.Equal("Promo code has already been used", Check("SAVE10", 80));
    }

    [Fact]
    public void Promo_discount_is_recorded_with_the_payment_that_completes_the_order()
    {
        using var shop = new Shop();
        var order = shop.NewOrder();

        shop.Do("tap Promo code", "type Enter promo code = SAVE10", "tap Apply");
        Assert.Contains("Balance due: $103.50", shop.Shown);
        shop.Do("tap Cash", "tap Cancel");

        Assert.Equal(new[] { "Cash 103.50", "PromoCode 11.50" }, shop.Order(order.Id).Payments.Select(p => $"{p.PaymentMethod} {p.BaseAmount:0.00}"));
    }

    [Fact]
    public void Terminal_declines_leave_the_order_unpaid()
    {
        using var shop = new Shop();
        shop.Setting("PaymentSetting", new PaymentSetting { TerminalType = "ValorPay", IpAddress = "127.0.0.1", Port = shop.Valor.Port });
        var order = shop.NewOrder();
        var valor = shop.Service<PaymentServiceFactory>().Create("ValorPay")!;
        var pax = shop.Service<PaymentServiceFactory>().Create("PAX")!;

        var tip = Shop.Off(() => valor.TipAdjustAsync(new PaymentDto { TransNum = "99" }, 5));
        var sale = Shop.Off(() => pax.ProcessCreditCardPaymentAsync(new PaymentRequestDto { OrderId = order.Id, BaseAmount = 115, ReferenceNumber = order.OrderNumber }));

        Assert.Equal((1, "Transaction 99 not found"), (tip.ResultCode, tip.Message));
        Assert.Equal((1, "No PAX payment client in this app"), (sale.ResultCode, sale.Message));
        Assert.Empty(shop.Order(order.Id).Payments);
    }
}
