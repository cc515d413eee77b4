/*
 * Drives each library through its public API against local endpoints. These are a receipt-printer
 * listener that writes jobs into a temp folder, an in-process backend started once on a free
 * loopback port, a ValorTerminal listener, and raw TcpListener sockets that split their reply or
 * never send one. Backend is lazy and static, so every test that uses it shares one server. Spin
 * builds ISpinService through the library's own DI registration. Success paths check return codes,
 * amounts and written bytes; failure paths check the exception type or error code each library
 * reports.
 */
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Devices;
using events;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Storage;
using MobileSharedExample;
using MongoDB.Bson;
using Prinozo.DataModels.Entity;
using Prinozo.Integration.Printer;
using Prinozo.Integration.SPin.Exceptions;
using Prinozo.Integration.SPin.Extensions;
using Prinozo.Integration.SPin.Services;
using Prinozo.Integration.Valor.Models;
using Prinozo.Integration.Valor.Services;
using Prinozo.Mobile.Shared;
using Xunit;
using Sale = Prinozo.Integration.SPin.Models.Sale;
using Status = Prinozo.Integration.SPin.Models.Status;

namespace Libraries.Tests;

/// <summary>Each library job through its own code against the stand-ins (stubs/Devices, stubs/BackendApi).</summary>
public class JobTests
{
    /// <summary>
    /// Lazy defers starting the server to the first test that needs it and keeps a single instance
    /// for the test run. The "urls" setting plus UseKestrel and StartServer make it listen on a
    /// real socket, so a plain HttpClient can reach it rather than only the factory's in-memory
    /// client.
    /// </summary>
    private static readonly Lazy<Uri> Backend = new(() =>
    {
        var address = $"http://127.0.0.1:{FreePort()}/";
        var factory = new WebApplicationFactory<Program>().WithWebHostBuilder(host => host.UseSetting("urls", address));
        factory.UseKestrel();
        factory.StartServer();
        return new Uri(address);
    });

    /// <summary>
    /// Port 0 lets the operating system pick a free port, and the listener is stopped at once. The
    /// port is therefore known to be unused but not reserved. Tests also use this to get a port
    /// with nothing listening on it.
    /// </summary>
    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static ISpinService Spin(string baseUrl)
    {
        var services = new ServiceCollection().AddLogging();
        services.AddSpinServices(settings => settings.BaseUrl = baseUrl);
        // The service is resolved from a new scope that is never disposed, so it lives for the
        // rest of the test.
        return services.BuildServiceProvider().CreateScope().ServiceProvider.GetRequiredService<ISpinService>();
    }

    [Fact]
    public async Task L1_printer_gets_the_receipt_bytes_and_the_drawer_command()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        // Port 0 again lets the listener choose its own port, which the test reads back from
        // printer.Port.
        var printer = new ReceiptPrinter(0, folder).Start();
        var print = new PrintService();
        print.Initialize("en", PrinterType.Epson);
        var data = new PrintData();
        data.lines.Add(new PrintLine { text = "Total 12.00", align = "right", size = "medium" });
        // The QR line carries 130 characters, and the later assertion expects exactly those
        // characters as ASCII hex after a fixed prefix.
        data.lines.Add(new PrintLine { text = new string('Q', 130), type = "qr", align = "1/3" });

        // Both calls go to the same listener, and each produces its own file in the folder.
        Assert.Equal(2, await print.PrintAsync(data, "127.0.0.1", printer.Port));
        Assert.Equal(1, await print.OpenCashDrawerAsync("127.0.0.1", printer.Port));

        // The lambda re-reads the folder on every call and sorts by name, so the test relies on
        // name order to tell the receipt file from the drawer file.
        var files = () => Directory.GetFiles(folder).Order().ToArray();
        // This polls up to 50 times at 100 ms (about 5 s) because the files may be written after
        // the calls return.
        for (var i = 0; i < 50 && files().Length < 2; i++) await Task.Delay(100);
        var job = await File.ReadAllBytesAsync(files()[0]);
        Assert.Equal(new byte[] { 0x1B, 0x40 }, job[..2]);
        // Convert.ToHexString yields uppercase hex, so the expected substrings are uppercase too.
        // Casting each 'Q' to a byte is exact because it is ASCII.
        var bytes = Convert.ToHexString(job);
        Assert.Contains("1B24AA00", bytes);
        Assert.Contains("1D286B8500315030" + Convert.ToHexString(new string('Q', 130).Select(c => (byte)c).ToArray()), bytes);
        Assert.Equal(new byte[] { 0x1B, 0x70, 0, 50, 50 }, await File.ReadAllBytesAsync(files()[1]));

        // A non-Epson printer's barcode: the height, width and HRI set-up, then GS k, the length and the data.
        print.Initialize("en", PrinterType.Star);
        // The same PrintService is re-initialised for the other printer type, and its output
        // becomes the third file, files()[2].
        var barcode = new PrintData();
        barcode.lines.Add(new PrintLine { text = "CLONE-42", type = "barcode" });
        Assert.Equal(1, await print.PrintAsync(barcode, "127.0.0.1", printer.Port));
        for (var i = 0; i < 50 && files().Length < 3; i++) await Task.Delay(100);
        Assert.Contains("1D68281D77021D48021D6B4908" + Convert.ToHexString("CLONE-42"u8), Convert.ToHexString(await File.ReadAllBytesAsync(files()[2])));
    }

    [Fact]
    public async Task L1_a_printer_that_does_not_answer_fails_the_job()
    {
        var data = new PrintData();
        data.lines.Add(new PrintLine { text = "x" });
        // FreePort leaves nothing listening, so the connection is refused. ThrowsAnyAsync accepts
        // any exception type, and only the message is checked.
        var error = await Assert.ThrowsAnyAsync<Exception>(() => new PrintService().PrintAsync(data, "127.0.0.1", FreePort(), 1000));
        Assert.Contains("Error connecting to printer", error.Message);
    }

    [Fact]
    public async Task L2_spin_sale_tip_adjust_void_and_settle()
    {
        // Backend.Value already ends with "/", so the relative path is appended directly.
        var spin = Spin(Backend.Value + "api/spin");
        var sale = await spin.SaleAsync(new Sale.request("key", "1", "T-1", 25.00m, 3.00m));
        // The tuple compares five fields at once: an amount of 25.00 plus a tip of 3.00 gives
        // 28.00 for both the total and the authorised amount.
        Assert.Equal((0, 25.00m, 3.00m, 28.00m, 28.00m), (sale.ResultCode, sale.Amount, sale.Tip, sale.TotalAmt, sale.AuthAmt));
        var tip = await spin.AdjustTipAsync(new Prinozo.Integration.SPin.Models.TipAdjust.request("key", "1", sale.TransNum, sale.RefId, 25.00m, 5.00m, "1111"));
        // The new tip replaces the old one rather than adding to it: 25.00 + 5.00 = 30.00.
        Assert.Equal(30.00m, tip.TotalAmt);
        // The void passes sale.RefId in the slot where the sale passed its own reference.
        var voided = await spin.VoidTransactionAsync(new Sale.request("key", "1", sale.RefId, 25.00m, transType: "Void"));
        Assert.True(voided.Voided);
        var input = await spin.DisplayUserInputAsync(new Status.request("key", "1") { UserChoice = "Cash,Card" });
        Assert.Equal((0, "Cash"), (input.ResultCode, input.UserChoice));
        Assert.Equal(0, (await spin.PrintTextAsync(new Status.request("key", "1", "Thank you"))).ResultCode);
        var settle = await spin.SettleBatchAsync(new Status.request("key", "1", "Settle", "Close"));
        Assert.Equal(0, settle.ResultCode);
        // ParseTransReportData must run before VoidAmt is read. The expected 25.00 is the sale's
        // base amount, without the tip.
        settle.ParseTransReportData();
        Assert.Equal(25.00m, settle.VoidAmt);
    }

    [Fact]
    public async Task L2_spin_amounts_keep_their_value_where_the_culture_writes_a_decimal_comma()
    {
        var spin = Spin(Backend.Value + "api/spin");
        var culture = CultureInfo.CurrentCulture;
        // The decimal-comma culture is set only around these calls and restored in finally, so
        // later code on this thread formats as before.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            var sale = await spin.SaleAsync(new Sale.request("key", "1", "T-3", 25.50m, 3.00m));
            // 25.50 + 3.00 = 28.50, which shows the fractional part survives the round trip.
            Assert.Equal((25.50m, 28.50m), (sale.Amount, sale.TotalAmt));
            var tip = await spin.AdjustTipAsync(new Prinozo.Integration.SPin.Models.TipAdjust.request("key", "1", sale.TransNum, sale.RefId, 25.50m, 4.50m, "1111"));
            // 25.50 + 4.50 = 30.00.
            Assert.Equal(30.00m, tip.TotalAmt);
            var report = await spin.BatchSummaryAsync(new Status.request("key", "1", "Report", "Summary"));
            report.ParseTransReportData();
            Assert.Equal(30.00m, report.SaleAmt);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public async Task L2_an_unreachable_spin_endpoint_throws_SpinApiException()
    {
        // ThrowsAsync requires exactly SpinApiException, not a derived or wrapped type.
        await Assert.ThrowsAsync<SpinApiException>(() =>
            Spin($"http://127.0.0.1:{FreePort()}/api/spin").SaleAsync(new Sale.request("key", "1", "T-2", 1m)));
    }

    [Fact]
    public async Task L3_valor_sale_tip_adjust_void_return_and_settle()
    {
        var terminal = new ValorTerminal(0).Start();
        IValorService valor = new ValorService();
        // Request amounts are decimal units and the reply reports integer hundredths: 12.34
        // becomes 1234, and adding the 1.00 tip gives 1334. TRAN_MODE is read from the request
        // object after the call.
        var request = new SaleRequest(12.34m, 1.00m, "INV-1", "SN-1");
        var sale = await valor.SaleAsync(request, "127.0.0.1", terminal.Port);
        Assert.Equal(("1", 0, 1234, 1334), (request.TRAN_MODE, sale.STATE, sale.AMOUNT, sale.TOTAL_AMOUNT));
        // A 2.50 tip is reported as 250.
        Assert.Equal(250, (await valor.AdjustTipAsync(new TipAdjustRequest(2.50m, sale.TRAN_NO), "127.0.0.1", terminal.Port)).TIP_AMOUNT);
        Assert.Equal(0, (await valor.VoidTransactionAsync(new VoidRequest(sale.TRAN_NO), "127.0.0.1", terminal.Port)).STATE);
        Assert.Equal(500, (await valor.RefundTransactionAsync(new ReturnRequest(5.00m), "127.0.0.1", terminal.Port)).AMOUNT);
        var settle = await valor.SettleBatchAsync(new SettlementRequest(), "127.0.0.1", terminal.Port);
        // After the sale is voided and a 5.00 return is made, the batch holds one transaction
        // totalling -500.
        Assert.Equal((0, 1, -500), (settle.STATE, settle.TOTAL_TRAN_COUNT, settle.TOTAL_AMOUNT));
        // Voiding the same sale again after settlement comes back with STATE 1 instead of
        // throwing.
        Assert.Equal(1, (await valor.VoidTransactionAsync(new VoidRequest(sale.TRAN_NO), "127.0.0.1", terminal.Port)).STATE);
    }

    [Fact]
    public async Task L3_a_valor_reply_that_arrives_in_two_segments_is_read_whole()
    {
        // A raw listener is used so the reply can be written in two parts 200 ms apart. The first
        // part is not valid JSON on its own, so the service only passes if it keeps reading until
        // the object is complete.
        var terminal = new TcpListener(IPAddress.Loopback, 0);
        terminal.Start();
        _ = Task.Run(async () =>
        {
            using var client = await terminal.AcceptTcpClientAsync();
            var stream = client.GetStream();
            // The request is read once and ignored; only the reply's timing matters here.
            await stream.ReadAsync(new byte[1024]);
            await stream.WriteAsync("{\"STATE\":0,"u8.ToArray());
            await Task.Delay(200);
            await stream.WriteAsync("\"MSG\":\"BATCH SETTLED\",\"TOTAL_TRAN_COUNT\":0}"u8.ToArray());
        });
        var settle = await new ValorService().SettleBatchAsync(new SettlementRequest(), "127.0.0.1", ((IPEndPoint)terminal.LocalEndpoint).Port);
        Assert.Equal((0, "BATCH SETTLED"), (settle.STATE, settle.MSG));
    }

    [Fact]
    public async Task L3_a_silent_or_absent_valor_terminal_comes_back_as_timeout_or_exception()
    {
        var silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        // The connection is accepted and then closed without a reply. The service returns STATE 1
        // with "TIMEOUT" here and "EXCEPTION" for a port with no listener, rather than throwing in
        // either case.
        _ = silent.AcceptTcpClientAsync().ContinueWith(client => client.Result.Close());
        var valor = new ValorService();
        var timedOut = await valor.SettleBatchAsync(new SettlementRequest(), "127.0.0.1", ((IPEndPoint)silent.LocalEndpoint).Port);
        Assert.Equal((1, "TIMEOUT"), (timedOut.STATE, timedOut.ERROR_CODE));
        var absent = await valor.SettleBatchAsync(new SettlementRequest(), "127.0.0.1", FreePort());
        Assert.Equal((1, "EXCEPTION"), (absent.STATE, absent.ERROR_CODE));
    }

    [Fact]
    public async Task L4_login_profile_refresh_and_the_auth_state_shows_the_user()
    {
        var storage = new MemoryStorage();
        // Reflection calls the non-public static SecureStorage.SetDefault so that calls through
        // the static SecureStorage reach the same in-memory storage passed to AuthService.
        typeof(SecureStorage).GetMethod("SetDefault", BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, [storage]);
        var auth = new AuthService(new HttpClient { BaseAddress = Backend.Value }, storage, storage);
        var services = new ServiceCollection();
        // The named client is registered under SharedConstants.HttpClientName and points at the
        // same backend as AuthService.
        services.AddHttpClient(SharedConstants.HttpClientName, client => client.BaseAddress = Backend.Value);
        var authState = new PrinozoAuthStateProvider(services.BuildServiceProvider().GetRequiredService<IHttpClientFactory>());

        // LoginAsync returns a success flag and a message, and the message is empty on success.
        Assert.Equal((true, ""), await auth.LoginAsync("admin", "admin123"));
        Assert.Equal("Ada", (await auth.GetUserProfileAsync())!.FirstName);
        Assert.Equal("admin", (await authState.GetAuthenticationStateAsync()).User.FindFirst("name")!.Value);
        var token = await auth.GetTokenAsync();
        Assert.True(await auth.RefreshTokenAsync());
        // A refresh must store a token different from the one read before it.
        Assert.NotEqual(token, await auth.GetTokenAsync());
        await auth.ClearTokensOnlyAsync();
        // Auto-login is expected to succeed even after ClearTokensOnlyAsync.
        Assert.True(await auth.TryAutoLoginAsync());
        await auth.LogoutAsync();
        Assert.False((await authState.GetAuthenticationStateAsync()).User.Identity!.IsAuthenticated);
    }

    [Fact]
    public async Task L4_a_refused_login_reports_the_server_message_and_stores_nothing()
    {
        var storage = new MemoryStorage();
        var auth = new AuthService(new HttpClient { BaseAddress = Backend.Value }, storage, storage);
        // On a refused login the server's message is passed through, the token reads back as an
        // empty string, the profile as null, and TokenService over the same storage reports no
        // valid tokens.
        Assert.Equal((false, "The username or password is incorrect"), await auth.LoginAsync("admin", "wrong"));
        Assert.Equal("", await auth.GetTokenAsync());
        Assert.Null(await auth.GetUserProfileAsync());
        Assert.False(await new TokenService(storage, auth).HasValidTokens());
    }

    [Fact]
    public void L5_order_item_keeps_money_exact_and_stores_its_totals_in_bson()
    {
        var item = new MdbOrderItem { Id = ObjectId.GenerateNewId().ToString(), ItemPrice = 4.50m, ItemQuantity = 3, ItemTax = 1.08m, ItemTips = 2.00m };
        var document = item.ToBsonDocument();
        // 4.50 × 3 = 13.50, plus 1.08 tax and 2.00 tips gives 16.58. Decimal128 keeps that exact,
        // and the total appears in the document under "itemTotal".
        Assert.Equal(new Decimal128(16.58m), document["itemTotal"].AsDecimal128);
        // The string Id is stored as a BSON ObjectId, not as a string.
        Assert.Equal(BsonType.ObjectId, document["_id"].BsonType);
    }

    [Fact]
    public void R7_event_listener_prints_a_line_per_event()
    {
        var output = new StringWriter();
        var console = Console.Out;
        // Console.Out is redirected to capture the listener's output and restored in finally even
        // if a handler throws.
        Console.SetOut(output);
        try
        {
            var listener = new RfidEventListenerImpl();
            listener.handleData("E200-0001", 1, 30, "host");
            listener.handleReaderEvent(2);
            listener.handleWriteStatus(true);
        }
        finally
        {
            Console.SetOut(console);
        }
        // Splitting on Environment.NewLine lets Contains match whole lines rather than substrings.
        var lines = output.ToString().Split(Environment.NewLine);
        Assert.Contains("Read Tag:E200-0001", lines);
        Assert.Contains("Reader Event:2", lines);
        Assert.Contains("Write status:True", lines);
    }
}
